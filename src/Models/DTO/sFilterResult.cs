/*
 * Defines compact serialized shapes for filtered listings. sFilterResult carries the parent
 * category, its subcategories, a page of products both as objects and as a JSON string, paging,
 * sort order, search text, mode, templates, cart items, and stock and cutoff fields. The file also
 * declares the short-named record types for its categories, products, paging and templates, plus
 * sRM.
 */
using System;
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class sFilterResult
	{
		public sCM parentCategory { get; set; }
		public bool childMultiselect { get; set; }
		public bool hasChild { get; set; }
		public List<sCM> subCategories { get; set; }
		public List<sPM> productsList { get; set; }
		/// <summary>
		/// Nothing here keeps productsJson in step with productsList; code that reads both must
		/// fill both.
		/// </summary>
		public string productsJson { get; set; }

		public string TImgUrl { get; set; }
		public string TUrl { get; set; }

		public sPagingModel pager { get; set; }
		public int orderby { get; set; }

		public string search { get; set; }

		public string mode { get; set; }

		public sTemplateModel template { get; set; }
		/// <summary>
		/// Cart lines reuse ClientShoppingCartItem, whose constructor reads the work context for
		/// its weight unit.
		/// </summary>
		public List<ClientShoppingCartItem> CCI { get; set; }
		public bool isOutOfStock { get; set; }
		public int CurrentCutoffTime { get; set; }
		public bool DeliveryOnSet { get; set; }
		public bool CutoffTimeEnough { get; set; }
		public string MaxAvailableTime { get; set; }
	}

	/* - sCM = Serialized Category Model
	 * For support categories slider and categories support multiselect 
	 */
	public class sCM
	{
		public int Id { get; set; }
		public int pId { get; set; }
		public string N { get; set; }
		public string tI { get; set; }
		public string aT { get; set; }
		public string D { get; set; }
		public string nU { get; set; }
		public string iU { get; set; }
		public int iS { get; set; }
		public bool cM { get; set; }
	}

	/* - sPagingModel = Serialized PagingModel
	 * For support paggination
	 */
	public class sPagingModel
	{
		/// <summary>
		/// Plain values only; nothing here checks PageNumber or LastIndex against PageSize.
		/// </summary>
		public int PageSize { get; set; }
		public int PageNumber { get; set; }
		public int LastIndex { get; set; }
	}

	/* - sPM = Serialized Product Model
	 */
	public class sPM
	{
		public int Id { get; set; }
		public int SPId { get; set; }
		public string N { get; set; }
		public string D { get; set; }
		public string nU { get; set; }
		public string iU { get; set; }
		public string riU { get; set; }
		public string riD { get; set; }
		public int? iS { get; set; }
		public string P { get; set; }
		public string O { get; set; }
		public int? R { get; set; }
		public bool iW { get; set; }
		public int? PQ { get; set; }
		public int? PN { get; set; }
		public bool SP { get; set; }
		public int? CQ { get; set; }
		public bool iCS { get; set; }
		public bool hPO { get; set; }
		public int SPR { get; set; }
		public string SPRDN { get; set; }
		public decimal P_v { get; set; }
		public decimal? O_v { get; set; }
		public string CN { get; set; }
		public int? CC { get; set; }
		public int StcQ { get; set; }
		public int? COTM { get; set; }
		public bool Active { get; set; }
	}

    /* - sRM = Serialized Related Model
     */
    public class sRM
    {
        /// <summary>
        /// Id is a long here, unlike the int ids of sCM and sPM.
        /// </summary>
        public long Id { get; set; }
        public string N { get; set; }
        public int sR { get; set; }
        /// <summary>
        /// DateTime as int
        /// </summary>
        public int cTM { get; set; }
        public int Popularity { get; set; }
        public string iU { get; set; }
        public string Dr { get; set; }
    }

	/// <summary>
	/// Each property holds template text; none has a default, so unset templates are null.
	/// </summary>
	public class sTemplateModel
	{
		public string listHolder { get; set; }
		public string categoryItem { get; set; }
		public string productsItem { get; set; }
		public string productsItemByW { get; set; }
		public string productsItemPQ { get; set; }
		public string productsItemWO { get; set; }
		public string pager { get; set; }
		public string orderby { get; set; }
		public string popup { get; set; }
	}
}
