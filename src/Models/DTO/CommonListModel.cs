/*
 * Holds a list of compact product records together with an Id and a Type for the list.
 * ProductsList matches CircularProductModel member for member and adds StcQ.
 */
using System;
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
		public class CircularProductListModel
		{
			/// <summary>
			/// No constructor creates productsList, so it is null until assigned.
			/// </summary>
			public List<ProductsList> productsList { get; set; }
			public int Id { get; set; }
			public int Type { get; set; }
		}
		public class ProductsList
		{
			public Int32 Id { get; set; }
			public Int32 SPId { get; set; }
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
			public string CN { get; set; }
			public int? CC { get; set; }
			/// <summary>
			/// StcQ is a plain int, so it reads 0 when not set, unlike the nullable counts above.
			/// </summary>
			public int StcQ { get; set; }
		}
}
