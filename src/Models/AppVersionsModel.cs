/*
 * Plain data holder with string fields for the minimum and current app versions on Android and
 * iOS, plus the last-changed author, revision and date for each platform.
 */
namespace QUARENEX.Mobiles.Models
{
	public class AppVersionsModel
	{
		public string MinimumAndroidVersion { get; set; }

		public string MinimumIOSVersion { get; set; }

		public string CurrentAndroidVersion { get; set; }

		public string CurrentIOSVersion { get; set; }

		public string AndroidSvnLastChangedAuthor { get; set; }

		public string AndroidSvnLastChangedRevision { get; set; }

		public string AndroidSvnLastChangedDate { get; set; }

		public string IOSSvnLastChangedAuthor { get; set; }

		public string IOSSvnLastChangedRevision { get; set; }

		public string IOSSvnLastChangedDate { get; set; }
	}
}
