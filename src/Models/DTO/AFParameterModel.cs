/*
 * Describes one filter parameter: a numeric filter kind, a required value, an optional second
 * value and an optional category.
 */
using System;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class AFParameterModel
	{
		public int FilterType { get; set; }
		public int Value1 { get; set; }
		public int? Value2 { get; set; }
		public int? categoryId { get; set; }

		/// <summary>
		/// Casts keep Type and FilterType in sync, so any integer round-trips even without a named
		/// enum member.
		/// </summary>
		public EAFParameterType Type
		{
			get { return (EAFParameterType)this.FilterType; }
			set { this.FilterType = (int)value; }
		}
	}
}
