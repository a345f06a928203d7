/*
 * Lists the available stores in a grid and saves the one the user picks. The adapter receives this
 * activity as its ISelectStoreListener and calls OnSelectedStore with the chosen id. That method
 * saves the store and refreshes the list, then either opens ContactUsWithWebActivity, when the
 * IsFromZipCodeTool extra was set, or returns Ok to the caller and finishes. It then clears store
 * caches, preloads banners and, for authenticated users, refreshes cart and delivery data. Back
 * returns Canceled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(
        Theme = "@style/AppTheme.MainGF",
        Label = "",
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait,
        ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SelectStoreActivity : BaseActivity, ISelectStoreListener
    {
        #region Properties

        /// <summary>
        /// Public field, set from the intent extra at the end of OnCreate and reset to false by the
        /// back button.
        /// </summary>
        public bool IsFromZipCodeTool;

        ImageButton btnBack;
        ExpandableGridView lstStores;

        #endregion Properties

        #region Ctor, OnCreate

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.select_store_activity);

            initControls();
            syncData();

            // Read after the list is built; this order is harmless because the flag is only used
            // once a store is selected.
            IsFromZipCodeTool = Intent.GetBooleanExtra("IsFromZipCodeTool", false);
        }

        private void initControls()
        {
            // Assigns the inherited overlay view that ShowLoadingOverlay and HideLoadingOverlay
            // toggle.
            LoadingOverlay = FindViewById(Resource.Id.loadingOverlay);

            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;

            lstStores = FindViewById<ExpandableGridView>(Resource.Id.lstStores);
        }
        #endregion

        #region OnClick
        private void BtnBack_Click(object sender, EventArgs e)
        {
            IsFromZipCodeTool = false;

            Intent intent = new Intent(this, typeof(MainActivity));
            // Canceled tells the caller no store was chosen; the intent carries no extras.
            SetResult(Result.Canceled, intent);
            Finish();
        }
        #endregion OnClick

        #region Methods

        private void syncData()
        {
            try
            {
                List<StoreDTO> stores = WorkContext.Instance.GetAvailableStores();

                // When no stores are returned, the grid gets no adapter and stays empty.
                if (stores != null)
                {
                    SelectStoreAdapter adapter = new SelectStoreAdapter(this, Resource.Layout.select_store_item, stores, this);
                    lstStores.Adapter = adapter;
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "SelectStoreActivity.syncData");
            }
        }
        /// <summary>
        /// Finish runs before the cache and cart awaits below, so that work continues while the
        /// activity is finishing.
        /// </summary>
        public async Task OnSelectedStore(int storeId)
        {
            ShowLoadingOverlay();

            await WorkContext.Instance.SaveSelectedStore(storeId);
            ((SelectStoreAdapter)lstStores.Adapter).NotifyDataSetChanged();

            if (IsFromZipCodeTool)
            {
                // This path does not finish this activity or set a result.
                Intent intent = new Intent(this, typeof(ContactUsWithWebActivity));
                StartActivity(intent);
            }
            else
            {
                Intent intent = new Intent(this, typeof(MainActivity));
                SetResult(Result.Ok, intent);
                Finish();
            }
            // Caches are cleared and banners reloaded only after the new store has been saved.
            StoreClient.Instance.CleanFullCache();
            BestSellerViewModel.Instance.ClearCache();
            await BannerViewModel.Instance.PreloadBannersListAsync(CustomThemes.Instance.Banners.BannersGroup);
            
            // Guests skip the cart and delivery refresh.
            if (WorkContext.Instance.IsAuthenticated)
            {
                await ClientShoppingCartViewModel.Instance.UpdateData();
                await DeliveryViewModel.Instance.GetDeliverySettings();
                DeliveryViewModel.Instance.DeliveryChange();
            }

            HideLoadingOverlay();
        }
        #endregion Methods
    }
}
