using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models
{
    /// <summary>
    /// Product detail as the screens use it; the cart members are kept on the client and are not
    /// mapped from the server.
    /// </summary>
    public class ProductDetailsViewModel
    {
        /// <summary>
        /// How the page is drawn: with attributes to choose, by the case, or with quantity and price.
        /// </summary>
        public ProductTemplate ProductTemplate { get; set; }
        public bool InCart { get; set; }
        public ProductBreadcrumbModel Breadcrumb { get; set; }
        public IList<ProductVariantModel> ProductVariantModels { get; set; }

        public class ProductBreadcrumbModel
        {
        }

        public class ProductVariantModel
        {
            public decimal EstimatedInCart { get; set; }
            public AddToCartModel AddToCart { get; set; }
            public IList<ProductVariantAttributeModel> ProductVariantAttributes { get; set; }

            public class AddToCartModel
            {
                public int CartQuantity { get; set; }
                public int CartQuantityCase { get; set; }
            }

            public class ProductVariantPriceModel
            {
                public int CartQuantity { get; set; }
                public int CartQuantityCase { get; set; }
            }

            public class ProductVariantAttributeModel
            {
                public string Name { get; set; }
                public IList<ProductVariantAttributeValueModel> Values { get; set; }
                public HashSet<int> SelectedIndexes { get; set; } = new HashSet<int>();
            }

            public class ProductVariantAttributeValueModel
            {
                public string Name { get; set; }
                public decimal PriceAdjustmentValue { get; set; }
            }

            public class TierPriceModel
            {
            }
        }
    }
}
