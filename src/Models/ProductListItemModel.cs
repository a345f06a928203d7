/*
 * A plain data holder for one catalog product, with settable properties and no logic.
 */
namespace QUARENEX.Mobiles.Models
{
    /// <summary>
    /// A product tile of the catalog, mapped from the server's short-named sPM; IsBusy,
    /// ShowAddToCart and ShowSelect are screen state.
    /// </summary>
    public class ProductListItemModel
    {
        public int Id { get; set; }
        public int StoreProductId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string RibbonImageUrl { get; set; }
        public string RibbonImageStyle { get; set; }
        /// <summary>
        /// Price is text, and PriceValue is the matching decimal to use where a number is needed.
        /// </summary>
        public string Price { get; set; }
        public decimal PriceValue { get; set; }
        public string OldPrice { get; set; }
        /// <summary>
        /// Nullable, so a product with no old price can hold null instead of zero; Rating,
        /// PriceQuantity, PageNumber, CartQuantity, CaseQty and CurrentCutoffTime are nullable in
        /// the same way.
        /// </summary>
        public decimal? OldPriceValue { get; set; }
        public int? Rating { get; set; }
        public bool IsByWeight { get; set; }
        public int? PriceQuantity { get; set; }
        public int? PageNumber { get; set; }
        public bool HasSpecialPrice { get; set; }
        public int? CartQuantity { get; set; }
        public bool IsCaseSpecial { get; set; }
        public bool HasProductOptions { get; set; }
        public int SpecialRibbonType { get; set; }
        public string SpecialRibbonDayName { get; set; }
        public string CategoryName { get; set; }
        public int? CaseQty { get; set; }
        /// <summary>
        /// Unlike CaseQty, this is not nullable, so a missing value reads as 0.
        /// </summary>
        public int StockQty { get; set; }
        public int? CurrentCutoffTime { get; set; }
        public bool ActiveForCutoff { get; set; }
        public bool IsBusy { get; set; }
        public bool ShowAddToCart { get; set; }
        public bool ShowSelect { get; set; }
    }
}
