using System;
using System.Linq;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Services.PriceCalculation
{
    /// <summary>
    /// Prices the cart on the device from the prices the server sent, so quantity changes show at
    /// once, before the server confirms them.
    /// </summary>
    public class PriceCalculationService
    {
        readonly ClientShoppingCartRenderModel _renderModel;

        public PriceCalculationService(ClientShoppingCartRenderModel renderModel)
        {
            _renderModel = renderModel;
        }

        /// <summary>
        /// True when the order may go on: the minimum subtotal is ignored or reached, and the
        /// non-special items reach their own minimum.
        /// </summary>
        public bool HasMinSubtotal
        {
            get
            {
                if (_renderModel == null || _renderModel.IgnoreMinSubtotal)
                {
                    return true;
                }

                var summary = Calculate();
                return summary.CartSubtotal >= summary.MinSubtotal && !summary.isMoreSpecialsRequired;
            }
        }

        /// <summary>
        /// Recalculates every item's itemCalculationModel and returns the cart totals.
        /// </summary>
        public SummaryCalculationModel Calculate()
        {
            var summary = new SummaryCalculationModel();
            var cart = _renderModel?.cart;
            if (cart == null || cart.cartItems == null)
            {
                return summary;
            }

            foreach (var item in cart.cartItems)
            {
                item.itemCalculationModel = CalculateItem(item);
            }

            var nonSpecialsSubtotal = cart.cartItems.Where(x => !x.itemCalculationModel.IsSpecialPriceApplied).Sum(x => x.itemCalculationModel.Subtotal);
            var hasAppliedSpecials = cart.cartItems.Any(x => x.itemCalculationModel.IsSpecialPriceApplied);

            summary.CartSubtotal = cart.cartItems.Sum(x => x.itemCalculationModel.Subtotal);
            summary.MinSubtotal = cart.MinSubtotal;
            summary.isMoreSpecialsRequired = hasAppliedSpecials && cart.MinNonSpecialsAmount > nonSpecialsSubtotal;
            summary.MoreSpecialsRequired = summary.isMoreSpecialsRequired ? cart.MinNonSpecialsAmount - nonSpecialsSubtotal : 0;
            return summary;
        }

        /// <summary>
        /// The special price covers whole packages of specialPackageSize units (every unit when
        /// the size is 0 or 1), up to specialsPriceLimit units when that is set; the other units
        /// cost the regular price. E.g. 5 units, packages of 2, regular 3, special 2.5 give
        /// 4 * 2.5 + 1 * 3 = 13.
        /// </summary>
        static ItemCalculationModel CalculateItem(ClientShoppingCartItem item)
        {
            var model = new ItemCalculationModel
            {
                RegularPrice = item.unitReguliarPrice,
                SpecialPrice = item.unitSpecialPrice ?? 0,
                HasSpecialPrice = item.unitSpecialPrice.HasValue && item.unitSpecialPrice.Value > 0
            };

            var specialQty = 0;
            if (model.HasSpecialPrice)
            {
                specialQty = item.specialPackageSize > 1 ? item.quantity - item.quantity % item.specialPackageSize : item.quantity;
                if (item.specialsPriceLimit > 0)
                {
                    specialQty = Math.Min(specialQty, item.specialsPriceLimit);
                }
            }

            model.IsSpecialPriceApplied = specialQty > 0;
            model.Subtotal = Math.Round(specialQty * model.SpecialPrice + (item.quantity - specialQty) * model.RegularPrice, 2);

            if (item.byWeight)
            {
                model.WeightPrice = model.IsSpecialPriceApplied && item.weightSpecialsPrice.HasValue ? item.weightSpecialsPrice.Value : item.weightReguliarPrice;
            }

            return model;
        }
    }
}
