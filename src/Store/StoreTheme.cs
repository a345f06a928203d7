namespace QUARENEX.Mobiles.Store
{
    /// <summary>
    /// Per-brand build constants: the default server, its backend port and the SDK ids.
    /// </summary>
    public static class StoreTheme
    {
        public static string ServerUrl = "http://shopserver.example:";
        public static string DefaultBackendPort { get; set; } = "8080";
        public static string AppCenterId = "00000000-0000-0000-0000-000000000000";
        public static string FacebookId = "000000000000000";
    }
}
