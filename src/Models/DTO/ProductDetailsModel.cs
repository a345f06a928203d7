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
            public ProductVariantPriceModel ProductVariantPrice { get; set; }
            public IList<ProductVariantAttributeModel> ProductVariantAttributes { get; set; }
            public IList<TierPriceModel> TierPrices { get; set; }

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
                public decimal PriceAdjustmentValue { get; set; }
            }

            public class TierPriceModel
            {
            }
        }
    }

    public class CategoryModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public string SeName { get; set; }
        public string CategoryBrowserTitle { get; set; }
    }

    public class PictureModel
    {
        public string ImageUrl { get; set; }
        public string FullSizeImageUrl { get; set; }
        public string Title { get; set; }
        public string AlternateText { get; set; }
    }

    public class MeasureWeight
    {
    }
}
