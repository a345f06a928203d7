/*
 * Product detail data arranged as variants, each with an add-to-cart part and a list of attributes
 * whose values carry a name and a price adjustment.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Product detail as the server sends it; mapped onto ProductDetailsViewModel.
    /// </summary>
    public class ProductDetailsModel
    {
        public ProductTemplate ProductTemplate { get; set; }
        public ProductBreadcrumbModel Breadcrumb { get; set; }
        public IList<ProductVariantModel> ProductVariantModels { get; set; }

        public class ProductBreadcrumbModel
        {
        }

        public class ProductVariantModel
        {
            public AddToCartModel AddToCart { get; set; }
            /// <summary>
            /// To reach an attribute's values, go through ProductVariantAttributes and then each
            /// attribute's Values.
            /// </summary>
            public IList<ProductVariantAttributeModel> ProductVariantAttributes { get; set; }

            public class AddToCartModel
            {
            }

            public class ProductVariantPriceModel
            {
            }

            public class ProductVariantAttributeModel
            {
                public string Name { get; set; }
                public IList<ProductVariantAttributeValueModel> Values { get; set; }
            }

            public class ProductVariantAttributeValueModel
            {
                public string Name { get; set; }
                /// <summary>
                /// A decimal amount tied to choosing this value; nothing in these classes applies
                /// it to a price.
                /// </summary>
                public decimal PriceAdjustmentValue { get; set; }
            }

            public class TierPriceModel
            {
            }
        }
    }

    public class CategoryModel
    {
    }

    public class PictureModel
    {
    }

    public class MeasureWeight
    {
    }
}
