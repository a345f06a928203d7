namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// Result of saving store settings.
    /// </summary>
    public class SaveStoreSettingsResult
    {
        /// <summary>
        /// Store Id.
        /// </summary>
        public int StoreId { get; set; }

        /// <summary>
        /// Url to be redirected to.
        /// </summary>
        public string RedirectUrl { get; set; }
    }
}
