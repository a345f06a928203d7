/*
 * Describes one AJAX filter criterion as a numeric type code with up to two integer values and an
 * optional category, and collects criteria in a list that serialises itself to JSON or to a
 * semicolon-joined string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace QUARENEX.Mobiles.Models
{
	public class AjaxFilterParameterModel
	{
		public int FilterType { get; set; }
		public int Value1 { get; set; }
		public int? Value2 { get; set; }
		public int? categoryId { get; set; }

		/// <summary>
		/// Typed view over FilterType; both properties read and write the same int, so setting
		/// either one changes the other.
		/// </summary>
		public AjaxFilterParameterType Type
		{
			get { return (AjaxFilterParameterType)this.FilterType; }
			set { this.FilterType = (int)value; }
		}

        public override string ToString()
        {
			return $"{{Type:{Type}, category:{categoryId}, Value1:{Value1}, Value2:{Value2}}}";
        }
    }

	public class AjaxFilterParameters : List<AjaxFilterParameterModel>
	{
		public AjaxFilterParameters()
		{
		}

		public AjaxFilterParameters(IEnumerable<AjaxFilterParameterModel> parameters)
		{
			this.AddRange(parameters);
		}

		public string Json => Helpers.JsonHelper.Serialize(this.ToList());

		public void Add(params AjaxFilterParameterModel[] parameters)
		{
			this.AddRange(parameters);
		}

		public void RemoveAfter(int fromIndex)
		{
			int range = this.Count - fromIndex;
			this.RemoveRange(fromIndex, range);
		}

        public AjaxFilterParameterModel[] ToArray()
        {
            return base.ToArray();
        }

        public override string ToString()
        {
			// Each element is formatted by its own ToString, for example {Type:Product,
			// category:0, Value1:5, Value2:} when Value2 is null.
			return string.Join(";", this);
        }
    }
}
