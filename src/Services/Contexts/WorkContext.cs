using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Authorization;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Services.Contexts
{
    /// <summary>
    /// The session as the server describes it: the selected store, the customer and the store's
    /// feature switches, loaded from MobileApplication/GetWorkContext. Until the first load every
    /// value reads as empty, zero or false, and the customer is a guest.
    /// </summary>
    public class WorkContext : BaseContext
    {
        #region Fields

        static WorkContext _instance;
        Models.WorkContextModel _model;
        readonly Models.CustomerModel _guest = new Models.CustomerModel { IsGuest = true };

        #endregion

        #region Props

        public static WorkContext Instance => _instance ?? (_instance = new WorkContext());

        public Models.CustomerModel Customer => _model?.Customer ?? _guest;

        public bool IsAuthenticated => Customer != null && !Customer.IsGuest;

        public int StoreId => _model?.SelectedStoreId ?? 0;

        public List<StoreDTO> Stores => _model?.Stores;

        /// <summary>
        /// The store with the selected id, or the first store when none has it.
        /// </summary>
        StoreDTO SelectedStore => Stores == null ? null : Stores.FirstOrDefault(x => x.Id == StoreId) ?? Stores.FirstOrDefault();

        public string StoreName => SelectedStore?.StoreName;
        public string StorePhone => SelectedStore?.StorePhone;
        public string SeoLocation => SelectedStore?.SeoLocation;
        public string DeliveryButtonText => SelectedStore?.DeliveryButtonText;
        public string PickupButtonText => SelectedStore?.PickupButtonText;
        public bool StoreIsAllowedDelivery => SelectedStore?.IsAllowedDelivery ?? false;
        public bool StoreIsAllowedPickup => SelectedStore?.IsAllowedPickup ?? false;
        public bool StoreIsShowDiscountBox => SelectedStore?.IsShowDiscountBox ?? false;
        public bool IsStoreClosed => SelectedStore?.IsClosed ?? false;

        public bool IsSiteLock => _model?.IsSiteLock ?? false;
        public string LockMessage => _model?.LockMessage;
        public bool ShowPassover => _model?.ShowPassover ?? false;
        public bool ShowSlider => _model?.ShowSlider ?? false;
        public bool ShowBestSeller => _model?.ShowBestSeller ?? false;
        public bool ShowShoppableRecipes => _model?.ShowShoppableRecipes ?? false;
        public bool ShowDeliMenu => _model?.ShowDeliMenu ?? false;
        public bool ShowAboutUs => _model?.ShowAboutUs ?? false;
        public bool ShowKashrus => _model?.ShowKashrus ?? false;
        public bool ShowFaq => _model?.ShowFaq ?? false;
        public bool IsMetric => _model?.IsMetric ?? false;
        public bool DisplayStockQtyLeft => _model?.DisplayStockQtyLeft ?? false;
        public string ImageCdnUrl => _model?.ImageCdnUrl;
        public string PopupInformation => _model?.PopupInformation;
        public string CancelllationPolicyMessage => _model?.CancelllationPolicyMessage;
        public string CarouselHomeLocations => _model?.CarouselHomeLocations;
        public string CarouselCategoriesListLocations => _model?.CarouselCategoriesListLocations;
        public string CarouselProductsListLocations => _model?.CarouselProductsListLocations;
        public Models.PaymentConfig PaymentConfig => _model?.PaymentConfig;
        public List<string> UserRoles => _model?.UserRoles;

        /// <summary>
        /// Server clock minus device clock at the last load, so UtcNow plus this gives the
        /// server's UTC time.
        /// </summary>
        public TimeSpan TimeDifference { get; private set; }

        #endregion

        #region Constructor

        WorkContext()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reports initialized once the load has finished, also when it failed, so start-up goes
        /// on with empty values; the failure itself reaches the user through StoreClient.OnError.
        /// </summary>
        public override async void Initialize()
        {
            await LoadWorkContextAsync();
            this.IsInitialized = true;
        }

        /// <summary>
        /// A failed load keeps the values of the previous one.
        /// </summary>
        public async Task LoadWorkContextAsync()
        {
            if (!StoreClient.HasInstance())
            {
                return;
            }

            var model = await StoreClient.Instance.GetWorkContext();
            if (model != null)
            {
                _model = model;
                if (model.ServerUtc != default(DateTime))
                {
                    var serverUtc = model.ServerUtc.Kind == DateTimeKind.Local ? model.ServerUtc.ToUniversalTime() : model.ServerUtc;
                    TimeDifference = serverUtc - DateTime.UtcNow;
                }
            }
        }

        public List<StoreDTO> GetAvailableStores()
        {
            return Stores?.Where(x => x.IsEnabledForCurrentCustomer).ToList();
        }

        /// <summary>
        /// After the server accepts the store the context is loaded again, since the feature
        /// switches and store texts belong to the store.
        /// </summary>
        public async Task SaveSelectedStore(int storeId)
        {
            var savedStoreId = await StoreClient.Instance.SaveSelectedStore(storeId);
            if (savedStoreId > 0)
            {
                if (_model != null)
                {
                    _model.SelectedStoreId = savedStoreId;
                }
                await LoadWorkContextAsync();
            }
        }

        /// <summary>
        /// The server the customer signed in to answers for the new customer by the sign-in
        /// token, so the context is simply loaded again.
        /// </summary>
        public async Task UpdateCustomer(Account account)
        {
            await LoadWorkContextAsync();
        }

        /// <summary>
        /// Forgets the session after the server was switched: the loaded context, the sign-in
        /// header and the cached product lists. The next start loads everything from the new
        /// server.
        /// </summary>
        public void Reset()
        {
            _model = null;
            TimeDifference = TimeSpan.Zero;
            this.IsInitialized = false;
            ApplicationContext.Instance.IsInitialized = false;

            if (StoreClient.HasInstance())
            {
                StoreClient.Instance.SignOut();
            }
        }

        #endregion
    }
}
