/*
 * Bundles a deli menu, its sections, two image and link strings, and a closed-state message.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models.DTO
{
	public class DeliMenuViewModel
	{
		public DeliMenuModel Menu { get; set; }
		public List<DeliMenuSectionModel> Sections { get; set; }
		public string TImgUrl { get; set; }
		public string TUrl { get; set; }
		public string CloseMessage { get; set; }
	}
}
