/*
 * Fetches the customer's store-account data from StoreClient and keeps it in a shared instance,
 * along with whether store accounts are allowed.
 */
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;
using System;
using System.Threading.Tasks;

namespace QUARENEX.Mobiles.Models
{
    public class StoreAccountViewModel
    {
        private static StoreAccountViewModel _instance;
        private readonly StoreClient _storeClient;

        public static StoreAccountViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new StoreAccountViewModel();
                return _instance;
            }
        }

        public StoreAccountData StoreAccountData { get; set; }
        public bool AllowStoreAccount { get; set; }

        public StoreAccountViewModel()
        {
            _storeClient = StoreClient.Instance;
        }

        /// <summary>
        /// Each call fetches again and overwrites the cached data; a null response sets
        /// AllowStoreAccount to false and returns null.
        /// </summary>
        public async Task<StoreAccountData> GetStoreAccountData()
        {
            StoreAccountData = await _storeClient.GetStoreAccountData();
            if (StoreAccountData != null)
            {
                AllowStoreAccount = StoreAccountData.AllowStoreAccount;
            }
            else
            {
                AllowStoreAccount = false;
            }
            return StoreAccountData;
        }
    }
}
