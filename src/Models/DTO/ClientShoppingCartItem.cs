/*
 * Represents one shopping cart line sent to the client, with regular and special unit and weight
 * prices, quantity, limits, stock, links and category paths. The constructor fills three defaults,
 * so a new item is usable before its other fields are set.
 */
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class ClientShoppingCartItem
	{
		public int cartId { get; set; }
		public int storeProductId { get; set; }
		public string categoryName { get; set; }
		public string defaultProductName { get; set; }
		public string productName { get; set; }
		public decimal unitReguliarPrice { get; set; }
		public decimal limitPerOrder { get; set; }

		public int specialsPriceLimit { get; set; }

		public int specialPackageSize { get; set; }

		/// <summary>
		/// Nullable special prices keep a missing special distinct from a price of zero.
		/// </summary>
		public decimal? unitSpecialPrice { get; set; }

		public bool IsDiscount { get; set; }
		public int quantity { get; set; }

		public string weightUnit { get; set; }
		public bool byWeight { get; set; }
		public decimal weightReguliarPrice { get; set; }
		public decimal? weightSpecialsPrice { get; set; }

		public string BMP { get; set; }
		public bool isCaseMode { get; set; }
		public int caseQty { get; set; }
		public string PictureUrl { get; set; }
		public string Link { get; set; }
		public string Attr { get; set; }
		public string customerNote { get; set; }
		public string CategoriesPath { get; set; }
		public string CategoriesNamePath { get; set; }
		public int ProductId { get; set; }
		public int? stockQty { get; set; }

		public ItemCalculationModel itemCalculationModel { get; set; }
		public bool IsUpdated { get; set; }
		public bool AvailableByCutoff { get; set; }

		public ClientShoppingCartItem()
		{
			// Read once from the shared work context when the item is built: metric gives "kg",
			// otherwise "lb". A later change to that setting does not update items that already
			// exist.
			this.weightUnit = WorkContext.Instance.IsMetric ? "kg" : "lb";
			this.BMP = "B";
			// Created here so itemCalculationModel is never null on a freshly built item.
			this.itemCalculationModel = new ItemCalculationModel();
		}
	}
}
