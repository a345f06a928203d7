/*
 * Keeps the server selection (server type, custom URL and backend port) in a persisted key-value
 * group and exposes it through one shared instance. Each property reads through a storage handle
 * that is opened on first use. Values read from storage are cached, and storage errors are
 * swallowed so callers still get a value. Setting the server type first clears the client's full
 * cache.
 */
using PerpetualEngine.Storage;

namespace QUARENEX.Mobiles.Store
{
    public class LocalStorage
    {
        /// <summary>
        /// Stays null if opening the group failed; the SimpleStorage property then tries again on
        /// the next access.
        /// </summary>
        SimpleStorage _simpleStorage;
        readonly string SERVER_URL_KEY = "ServerUrl";
        readonly string CUSTOM_SERVER_URL_KEY = "CustomServerUrl";
        readonly string SERVER_BACKEND_PORT_KEY = "ServerBackendPort";

        private static LocalStorage _instance;

        private ServerType _serverType;
        private string _customServerUrl;
        private string _serverBackendPort;

        /// <summary>
        /// Created on the first read and reused afterwards; the constructor is private, so this is
        /// the only way to obtain an instance.
        /// </summary>
        public static LocalStorage Instance
        {
            get
            {
                if (_instance == null)
                    return _instance = new LocalStorage();
                return _instance;
            }
        }

        private LocalStorage()
        {
        }

        SimpleStorage SimpleStorage
        {
            get
            {
                if (_simpleStorage == null)
                {
                    try
                    {
                        // Opened on first use; later accesses reuse the same handle while it is
                        // non-null.
                        _simpleStorage = SimpleStorage.EditGroup("MobileStore");
                    }
                    catch (System.Exception)
                    {
                        // On failure the type falls back to Prod, so BaseUrl builds from the theme
                        // server instead of an empty custom URL.
                        _serverType = ServerType.Prod;
                        _simpleStorage = null;
                    }
                }
                return _simpleStorage;
            }
        }

        public ServerType ServerType
        {
            get
            {
                try
                {
                    // When the key exists, the stored value replaces the cached field on every
                    // read. The field is only a fallback, starting at the enum's default value.
                    if (SimpleStorage != null && SimpleStorage.HasKey(SERVER_URL_KEY))
                    {
                        _serverType = SimpleStorage.Get<ServerType>(SERVER_URL_KEY);
                    }
                }
                catch (System.Exception)
                {

                }

                return _serverType;
            }
            set
            {
                try
                {
                    // The cache is cleared before the type changes. If clearing throws, the new
                    // type is neither kept nor stored.
                    StoreClient.Instance.CleanFullCache();
                    _serverType = value;
                    SimpleStorage?.Put<ServerType>(SERVER_URL_KEY, _serverType);
                }
                catch (System.Exception)
                {

                }
            }
        }

        public string CustomServerUrl
        {
            get
            {
                try
                {
                    // Storage is consulted only while the cached value is null or empty, so an
                    // empty setting is looked up again on each read.
                    if (string.IsNullOrEmpty(_customServerUrl) && SimpleStorage != null && SimpleStorage.HasKey(CUSTOM_SERVER_URL_KEY))
                    {
                        _customServerUrl = SimpleStorage.Get(CUSTOM_SERVER_URL_KEY);
                    }
                }
                catch (System.Exception)
                {
                    _customServerUrl = null;
                }

                // Never returns null; a missing or failed value comes back as ''.
                return _customServerUrl ?? "";
            }
            set
            {
                try
                {
                    _customServerUrl = value;
                    SimpleStorage?.Put(CUSTOM_SERVER_URL_KEY, _customServerUrl);
                }
                catch (System.Exception)
                {
                    // Resetting the cache on failure makes the next read go back to storage.
                    _customServerUrl = null;
                }
            }
        }

        public string ServerBackendPort
        {
            get
            {
                try
                {
                    // Same read-through rule as CustomServerUrl: an empty cached port triggers
                    // another storage lookup.
                    if (string.IsNullOrEmpty(_serverBackendPort) && SimpleStorage != null && SimpleStorage.HasKey(SERVER_BACKEND_PORT_KEY))
                    {
                        _serverBackendPort = SimpleStorage.Get(SERVER_BACKEND_PORT_KEY);
                    }
                }
                catch (System.Exception)
                {
                    _serverBackendPort = null;
                }

                // Returns '' when no port is known, which BaseUrl treats as "use the theme
                // default".
                return _serverBackendPort ?? "";
            }
            set
            {
                try
                {
                    _serverBackendPort = value;
                    SimpleStorage?.Put(SERVER_BACKEND_PORT_KEY, _serverBackendPort);
                }
                catch (System.Exception)
                {
                    // A failed save leaves the cache null, so the next read returns whatever
                    // storage still holds.
                    _serverBackendPort = null;
                }
            }
        }
    }
}
