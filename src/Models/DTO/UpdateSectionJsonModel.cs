/*
 * Names a page section and carries its HTML, payment info JSON text and an untyped model object.
 */
using Newtonsoft.Json.Linq;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class UpdateSectionJsonModel
	{
		public string name { get; set; }
		public string html { get; set; }
		public string paymentInfoJSON { get; set; }
		public object model { get; set; }
	}
}
