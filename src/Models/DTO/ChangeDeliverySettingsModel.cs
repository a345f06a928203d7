/*
 * Carries a redefine-delivery flag and popup text with its default visibility.
 */
namespace QUARENEX.Mobiles.Models.DTO
{
	public class ChangeDeliverySettingsModel
	{
		public bool isNeedRedefine { get; set; }
		public string PopupInformation { get; set; }
		public bool ShowPopupByDefault { get; set; }
	}
}
