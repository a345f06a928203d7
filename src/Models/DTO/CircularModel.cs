/*
 * Describes a circular as a list of pages, each a picture with URL, size and offers. It also
 * defines a compact product record and paging values.
 */
using System;
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class CircularModel
	{
		public bool IsClose { get; set; }
		/// <summary>
		/// CircularPages has no default and stays null until assigned.
		/// </summary>
		public List<CircularPageViewModel> CircularPages { get; set; }
		public int ImageWidth { get; set; }
	}
	public class CircularPageViewModel
	{
		public int PageNumber { get; set; }
		public int PictureId { get; set; }
		public string PictureUrl { get; set; }
		public int PictureWidth { get; set; }
		public int PictureHeight { get; set; }
		/// <summary>
		/// Offers is likewise null until assigned.
		/// </summary>
		public List<CircularOfferViewModel> Offers { get; set; }
	}
	
	/// <summary>
	/// Has the same members as ProductsList except StcQ. The two are separate types, so one cannot
	/// be used where the other is expected without copying.
	/// </summary>
	public class CircularProductModel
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
	}
	public class CircularPagerModel
	{
		public int PageSize { get; set; }
		public int PageNumber { get; set; }
		/// <summary>
		/// LastIndex is set independently of PageSize and PageNumber, and nothing here derives it
		/// from them.
		/// </summary>
		public int LastIndex { get; set; }
	}
	/// <summary>
	/// Declares no members.
	/// </summary>
	public class PagerViewModel
	{
	}
}
