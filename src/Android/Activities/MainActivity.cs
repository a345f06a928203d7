/*
 * Hosts the catalog and left-menu fragments and wires every control of the main screen to them and
 * to the shared view-model singletons. Most user actions first close the overlay panels (leavePage
 * or hidePanels) and then call into _catalogFragment or a view model. Results come back through
 * view-model and fragment events, which may fire off the UI thread, so their handlers go through
 * RunOnUiThread. The visibility of the left menu, user menu, deli menu, search bar and details
 * panel is the shared state that OnBackPressed reads to decide what the back key closes.
 * initControls has to run after SetContentView, and the three singleton or static subscriptions it
 * makes are removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Fragments;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services.Contexts;
using ZXing.Mobile;

namespace QUARENEX.Mobiles.Android.Activities
{
    /// <summary>
    /// The main screen: the catalog, the left category menu, the search bar, the user menu, the
    /// product and recipe details, and the bottom buttons.
    /// </summary>
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : BaseActivity
    {
        /// <summary>
        /// Request codes passed to StartActivityForResult and matched again in OnActivityResult, so
        /// each screen's answer reaches its own handler; their values have to stay distinct.
        /// </summary>
        public const int FILTER_REQUEST_CODE = 101;
        public const int SELECTSTORE_REQUEST_CODE = 102;
        public const int DELIVERON_REQUEST_CODE = 103;
        public const int MYACCOUNT_REQUEST_CODE = 104;

        /// <summary>
        /// Found by id in the inflated layout. Most navigation is delegated to it, so nearly every
        /// handler below depends on the lookup having succeeded.
        /// </summary>
        public CatalogFragment _catalogFragment;
        private LeftMenuFragment _leftMenuFragment;

        /// <summary>
        /// The overlay panels. OnBackPressed reads their visibility to decide what the back key
        /// closes first.
        /// </summary>
        private View leftMenuLayout, searchLayout, detailsLayout;
        private ImageButton btnMenu, btnSearch, btnScan, btnUserMenu;
        private Button btnSeeAll, btnCart, btnHome, btnBack, btnSpecials, btnFavorites, btnRecipes, btnPrevDetail, btnNextDetail;
        private EditText etSearch;
        private ListView lstSearchResult, lstUserMenu, lstDeliMenu;

        /// <summary>
        /// The fragment currently placed in detailsContainer, replaced by each showDetails call. It
        /// is null until the first product or recipe is opened, which is why callers use ?. on it.
        /// </summary>
        private DetailsFragment detailsFragment;
        /// <summary>
        /// The product list behind the suggestions on screen. A suggestion tap passes it, with the
        /// row position, to OpenProductDetail so the details page can step through the same list.
        /// </summary>
        private ObservableCollection<ProductItemHolder> searchProducts;
        /// <summary>
        /// Rebuilt each time the user menu opens. LstUserMenu_ItemClick maps a tapped row back to
        /// its item by indexing this list, so it must be the same list the adapter shows.
        /// </summary>
        private List<UserMenuType> userMenuItems;

        /// <summary>
        /// Set while a catalog tap is being handled, so a second tap is ignored until it is done.
        /// </summary>
        public bool IsBusy { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The layout is set before initControls because FindViewById and FindFragmentById only
            // find views once they are inflated. The scanner is initialised here, before
            // BtnScan_Click uses it.
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_main);
            MobileBarcodeScanner.Initialize(Application);

            initControls();
        }

        private void initControls()
        {
            // Any failure while wiring shows an error dialog instead of ending the activity, but
            // the controls after the failing line are left unwired.
            try
            {
                _catalogFragment = SupportFragmentManager.FindFragmentById(Resource.Id.catalogFragment) as CatalogFragment;
                _leftMenuFragment = SupportFragmentManager.FindFragmentById(Resource.Id.leftMenuFragment) as LeftMenuFragment;

                // The catalog raises these off the UI thread; the menu is drawn on it.
                _catalogFragment.OnFilterMenuUpdated += (sender, menu) => RunOnUiThread(() => _leftMenuFragment.RenderMenu(menu));
                _catalogFragment.OnRecipeMenuUpdated += (sender, recipes) => RunOnUiThread(() => _leftMenuFragment.RenderRecipeMenu(recipes));
                // Search results delivered through the catalog open the search bar and fill the
                // suggestion list.
                _catalogFragment.OnSearchUpdated += (sender, catalog) => RunOnUiThread(() =>
                {
                    searchLayout.Visibility = ViewStates.Visible;
                    showSearchResults(catalog.Products);
                });

                leftMenuLayout = FindViewById<View>(Resource.Id.leftMenuLayout);
                searchLayout = FindViewById<View>(Resource.Id.searchLayout);
                detailsLayout = FindViewById<View>(Resource.Id.detailsLayout);

                btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
                btnMenu.Click += (sender, e) => toggle(leftMenuLayout);

                btnSearch = FindViewById<ImageButton>(Resource.Id.btnSearch);
                btnSearch.Click += BtnSearch_Click;

                etSearch = FindViewById<EditText>(Resource.Id.etSearch);
                etSearch.ImeOptions = ImeAction.Search;
                etSearch.TextChanged += EtSearch_TextChanged;
                etSearch.EditorAction += EtSearch_EditorAction;
                btnScan = FindViewById<ImageButton>(Resource.Id.btnScan);
                btnScan.Click += BtnScan_Click;

                lstSearchResult = FindViewById<ListView>(Resource.Id.lstSearchResult);
                lstSearchResult.ItemClick += (sender, e) => OpenProductDetail(searchProducts, e.Position);
                // SearchResultViewModel and DeliCatalogViewModel are singletons that outlive this
                // screen, so their handlers are removed again in OnDestroy.
                SearchResultViewModel.Instance.OnSearchResultUpdated += SearchResultViewModel_OnSearchResultUpdated;
                btnSeeAll = FindViewById<Button>(Resource.Id.btnSeeAll);
                // The view model's SeeAllQuery takes precedence, and the typed text is used only
                // when it is null; searchAll then trims the query and drops it if it is empty.
                btnSeeAll.Click += (sender, e) => searchAll(SearchResultViewModel.Instance.SeeAllQuery ?? etSearch.Text);

                btnUserMenu = FindViewById<ImageButton>(Resource.Id.btnUserMenu);
                btnUserMenu.Click += BtnUserMenu_Click;
                lstUserMenu = FindViewById<ListView>(Resource.Id.lstUserMenu);
                lstUserMenu.ItemClick += LstUserMenu_ItemClick;

                lstDeliMenu = FindViewById<ListView>(Resource.Id.lstDeliMenu);
                lstDeliMenu.ItemClick += (sender, e) =>
                {
                    leavePage();
                    // The menu replaces the open trail, as when it is picked from the Home tile.
                    ProductCatalogViewModel.Instance.ClearSpecialsAndFavoritesParams();
                    // The tapped row position indexes Items directly, so the list's adapter and
                    // Items have to be in the same order.
                    _catalogFragment.AddParameter(DeliCatalogViewModel.Instance.Items[e.Position]);
                };
                DeliCatalogViewModel.Instance.OnDeliCatalogUpdated += DeliCatalogViewModel_OnDeliCatalogUpdated;

                btnCart = FindViewById<Button>(Resource.Id.btnCart);
                btnCart.Click += (sender, e) => StartActivity(new Intent(this, typeof(CartActivity)));

                btnPrevDetail = FindViewById<Button>(Resource.Id.btnPrevDetail);
                // false steps to the previous product and true to the next one. Both buttons do
                // nothing until a details fragment exists.
                btnPrevDetail.Click += (sender, e) => detailsFragment?.ShowProductDetail(false);
                btnNextDetail = FindViewById<Button>(Resource.Id.btnNextDetail);
                btnNextDetail.Click += (sender, e) => detailsFragment?.ShowProductDetail(true);

                btnHome = FindViewById<Button>(Resource.Id.btnHome);
                btnHome.Click += (sender, e) => goHome();
                btnBack = FindViewById<Button>(Resource.Id.btnBack);
                btnBack.Click += (sender, e) =>
                {
                    // The details page is closed before the catalog goes back a level, so the
                    // level shown next is not hidden behind it.
                    leavePage();
                    _catalogFragment.GoBack();
                };
                btnSpecials = FindViewById<Button>(Resource.Id.btnSpecials);
                btnSpecials.Click += (sender, e) =>
                {
                    leavePage();
                    // State 0 shows the Back button before the specials load.
                    UpdateBottomButtons(0);
                    _catalogFragment.GetSpecials();
                };
                btnFavorites = FindViewById<Button>(Resource.Id.btnFavorites);
                btnFavorites.Click += BtnFavorites_Click;
                btnRecipes = FindViewById<Button>(Resource.Id.btnRecipes);
                btnRecipes.Click += (sender, e) =>
                {
                    leavePage();
                    _catalogFragment.GetRecipes();
                };

                // The event is static, so it is unsubscribed in OnDestroy; otherwise a destroyed
                // activity would still be reached by it.
                LoginActivity.OnLoginSuccess += LoginActivity_OnLoginSuccess;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "MainActivity.initControls");
            }
        }

        /// <summary>
        /// Back from the cart screen, the tiles and the open product show the cart as it is now.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            // The refresh waits until the cart has been loaded, so the tiles are not updated from
            // a cart with no contents yet.
            if (ClientShoppingCartViewModel.Instance.IsLoaded)
            {
                UpdateWithCart();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            LoginActivity.OnLoginSuccess -= LoginActivity_OnLoginSuccess;
            SearchResultViewModel.Instance.OnSearchResultUpdated -= SearchResultViewModel_OnSearchResultUpdated;
            DeliCatalogViewModel.Instance.OnDeliCatalogUpdated -= DeliCatalogViewModel_OnDeliCatalogUpdated;
        }

        /// <summary>
        /// Reached through ClearTop | SingleTop, e.g. from a cart row: the catalog update already
        /// requested opens the product, so only the panels over the catalog are closed.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // The new intent replaces the stored one, so later reads of Intent see the current
            // request.
            Intent = intent;
            HideSearchBar(false);
            hidePanels();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            try
            {
                // Cancelled or failed results are dropped here, before data, which may then be
                // null, is used.
                if (resultCode != Result.Ok)
                {
                    return;
                }

                switch (requestCode)
                {
                    case FILTER_REQUEST_CODE:
                        applyFilter(data);
                        break;
                    case SELECTSTORE_REQUEST_CODE:
                    case MYACCOUNT_REQUEST_CODE:
                        // After a store change or an account screen, the catalog is cleared and
                        // the search text is emptied.
                        goHome();
                        break;
                    case DELIVERON_REQUEST_CODE:
                        // The catalog data is reloaded after the delivery screen returns Ok.
                        ProductCatalogViewModel.Instance.UpdateData(true, true);
                        break;
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "MainActivity.OnActivityResult");
            }
        }

        /// <summary>
        /// The back key closes the topmost panel first, then moves the catalog up one level, and
        /// leaves the app only from the home page.
        /// </summary>
        public override void OnBackPressed()
        {
            // The checks run from the topmost layer down: the menus, then the details, then the
            // search bar, then a catalog level. Only on the home page does the key reach the base
            // class.
            if (lstUserMenu.Visibility == ViewStates.Visible || leftMenuLayout.Visibility == ViewStates.Visible
                || lstDeliMenu.Visibility == ViewStates.Visible)
            {
                hidePanels();
            }
            else if (detailsLayout.Visibility == ViewStates.Visible)
            {
                detailsLayout.Visibility = ViewStates.Gone;
            }
            else if (searchLayout.Visibility == ViewStates.Visible)
            {
                HideSearchBar(true);
            }
            else if (!_catalogFragment.CheckIsHomePage())
            {
                _catalogFragment.GoBack();
            }
            else
            {
                base.OnBackPressed();
            }
        }

        #region Called by the fragments
        public void OpenFilter()
        {
            StartActivityForResult(new Intent(this, typeof(FilterActivity)), FILTER_REQUEST_CODE);
        }

        public void OpenLogin()
        {
            StartActivity(new Intent(this, typeof(LoginActivity)));
        }

        public void OpenDeliverOn()
        {
            StartActivityForResult(new Intent(this, typeof(DeliverOnActivity)), DELIVERON_REQUEST_CODE);
        }

        public void OpenProductDetail(ObservableCollection<ProductItemHolder> products, int position)
        {
            // With a null or empty list there is nothing to page through, so no details page
            // opens.
            if (products == null || products.Count == 0)
            {
                return;
            }

            // The fragment is given the whole list and the start position, which is what the
            // previous and next buttons step through.
            showDetails(new DetailsFragment
            {
                _ocProductItemHolder = products,
                _productDetailType = ProductDetailType.Catalog,
                _currentHolderPosition = position
            });
        }

        public void OpenRecipeDetail(RecipeCatalogViewModel recipeCatalogViewModel, int position)
        {
            if (recipeCatalogViewModel == null)
            {
                return;
            }

            showDetails(new DetailsFragment
            {
                _recipeCatalogViewModel = recipeCatalogViewModel,
                _productDetailType = ProductDetailType.Recipe,
                _currentHolderPosition = position
            });
        }

        /// <summary>
        /// A recipe's ingredient: its products in the catalog, under the recipe's and the
        /// ingredient's breadcrumbs.
        /// </summary>
        public void ShowIngredient(RecipeProductItemHolder recipe, RecipeIngredientItemHolder ingredient)
        {
            // The recipe and the ingredient are added together in one call, so the catalog shows
            // the ingredient's products under both breadcrumbs. The loading overlay is shown
            // before the view model is asked.
            leavePage();
            _catalogFragment.ShowLoadingOverlay();
            ProductCatalogViewModel.Instance.AddParameters(new List<AjaxFilterItemHolder> { recipe, ingredient });
        }

        /// <summary>
        /// Shows the store's deli menus; the list arrives from the server.
        /// </summary>
        public void OpenDeliMenu(AjaxFilterItemHolder holder)
        {
            // The other panels close first so that only the deli list is visible. Its contents are
            // set later in DeliCatalogViewModel_OnDeliCatalogUpdated.
            hidePanels();
            lstDeliMenu.Visibility = ViewStates.Visible;
            DeliCatalogViewModel.Instance.GetDeliMenuList();
        }

        /// <summary>
        /// Clears the search results and hides the search bar; the typed text is kept unless
        /// clearText is set.
        /// </summary>
        public void HideSearchBar(bool clearText)
        {
            if (clearText)
            {
                // Without clearText, the typed query stays and reappears the next time the bar
                // opens.
                etSearch.Text = string.Empty;
            }
            lstSearchResult.Visibility = ViewStates.Gone;
            btnSeeAll.Visibility = ViewStates.Gone;
            searchLayout.Visibility = ViewStates.Gone;
            // The keyboard is dismissed through etSearch's window token.
            dismissKeyboard();
        }

        /// <summary>
        /// State 1 is the catalog's home page, where there is no level to go back to; 0 is any
        /// level below it.
        /// </summary>
        public void UpdateBottomButtons(int state)
        {
            // The catalog can report before this activity has found its views.
            if (btnBack != null)
            {
                // For example, state 1 hides Back and state 0 (or any other value) shows it.
                btnBack.Visibility = state == 1 ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// The cart has changed: the listed products' quantities in it onto their tiles, and the
        /// open product page's.
        /// </summary>
        public void UpdateWithCart()
        {
            // Each listed product's cart quantity is copied onto its item. A quantity of 0 becomes
            // null, so the tile shows no count; for example, 3 in the cart gives 3, and none gives
            // null.
            foreach (var holder in ProductCatalogViewModel.Instance.Catalog.Products)
            {
                int inCart = ClientShoppingCartViewModel.Instance.QuantityInCart(holder.Item.Catalog.StoreProductId);
                holder.Item.Catalog.CartQuantity = inCart > 0 ? inCart : (int?)null;
            }
            _catalogFragment.UpdateProductListWithCart();
            // The details page is refreshed only if one has been opened.
            detailsFragment?.UpdateProductDetailWithCart();
        }

        public void BreadCrumbMenuClicked(AjaxFilterParameterModel parameter)
        {
            leavePage();
            // Only a Category parameter carries a category id in Value1. Any other breadcrumb type
            // calls GotoCategory with 0.
            _catalogFragment.GotoCategory(parameter.Type == AjaxFilterParameterType.Category ? parameter.Value1 : 0);
        }

        public void ParentCategoryClicked(int parentCategoryId)
        {
            leavePage();
            _catalogFragment.GotoCategory(parentCategoryId);
        }

        public void MenuClicked(NavigationMenuCategoryItemHolder item)
        {
            leavePage();
            _catalogFragment.AddParameter(item);
        }

        public void RecipeMenuClicked(RecipeNavigationMenuCategoryItemHolder item)
        {
            leavePage();
            _catalogFragment.GotoRecipeCategory(item);
        }
        #endregion

        #region Search
        private void BtnSearch_Click(object sender, EventArgs e)
        {
            // The search button toggles the bar. Opening it closes the other panels and focuses
            // the text field.
            if (searchLayout.Visibility == ViewStates.Visible)
            {
                HideSearchBar(false);
            }
            else
            {
                hidePanels();
                searchLayout.Visibility = ViewStates.Visible;
                etSearch.RequestFocus();
            }
        }

        /// <summary>
        /// Suggestions are asked for from the third character on.
        /// </summary>
        private void EtSearch_TextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            string term = etSearch.Text;
            // The length is checked after trimming, and the trimmed term is sent. For example, "
            // ab " trims to "ab" (length 2), which hides the list, while " milk " requests
            // suggestions for "milk".
            if (!string.IsNullOrEmpty(term) && term.Trim().Length >= 3)
            {
                SearchResultViewModel.Instance.UpdateSearchResult(term.Trim());
            }
            else
            {
                lstSearchResult.Visibility = ViewStates.Gone;
                btnSeeAll.Visibility = ViewStates.Gone;
            }
        }

        private void EtSearch_EditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            // Every editor action on the field submits the search, not only the Search key.
            searchAll(etSearch.Text);
        }

        /// <summary>
        /// Submitting the query, or "see all" under the suggestions, shows all its results in the
        /// catalog.
        /// </summary>
        private void searchAll(string query)
        {
            // A null query, or one made only of whitespace, does nothing.
            query = query?.Trim();
            if (string.IsNullOrEmpty(query))
            {
                return;
            }

            HideSearchBar(false);
            detailsLayout.Visibility = ViewStates.Gone;
            // IsSeeAll is set before the search call, so the catalog request is made with it on.
            ProductCatalogViewModel.Instance.IsSeeAll = true;
            _catalogFragment.SearchWithQuery(query, false);
        }

        /// <summary>
        /// The camera reads a product's barcode, which the catalog looks up as a scan: one product
        /// opens its page, none tells "not found" or "out of stock".
        /// </summary>
        private async void BtnScan_Click(object sender, EventArgs e)
        {
            try
            {
                // The scan is awaited. A null result or empty text means nothing was read, and the
                // screen is left unchanged.
                var result = await new MobileBarcodeScanner().Scan();
                if (result == null || string.IsNullOrEmpty(result.Text))
                {
                    return;
                }

                HideSearchBar(true);
                leavePage();
                // The second argument is true, so the catalog treats the text as a scanned code
                // rather than a typed query.
                _catalogFragment.SearchWithQuery(result.Text, true);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "MainActivity.BtnScan_Click");
            }
        }

        private void SearchResultViewModel_OnSearchResultUpdated(SearchResultViewModel searchResult)
        {
            RunOnUiThread(() =>
            {
                // A late answer after the bar was closed is not shown.
                if (searchLayout.Visibility == ViewStates.Visible)
                {
                    showSearchResults(searchResult.Products);
                    // The "see all" button is shown only when there are products and the view
                    // model supplies a label for it.
                    btnSeeAll.Text = searchResult.SeeAllText;
                    btnSeeAll.Visibility = searchResult.ProductsCount > 0 && !string.IsNullOrEmpty(searchResult.SeeAllText) ? ViewStates.Visible : ViewStates.Gone;
                }
            });
        }

        private void showSearchResults(ObservableCollection<ProductItemHolder> products)
        {
            // A null list is replaced by an empty one, so the adapter and the Count check below
            // always have a list. An empty result hides the list.
            searchProducts = products ?? new ObservableCollection<ProductItemHolder>();
            lstSearchResult.Adapter = new SearchResultAdapter(this, Resource.Layout.search_result_item, searchProducts);
            lstSearchResult.Visibility = searchProducts.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
        }
        #endregion

        #region User menu
        private void BtnUserMenu_Click(object sender, EventArgs e)
        {
            // A second tap on the user button just closes the menu without rebuilding it.
            if (lstUserMenu.Visibility == ViewStates.Visible)
            {
                lstUserMenu.Visibility = ViewStates.Gone;
                return;
            }

            hidePanels();
            HideSearchBar(false);

            var workContext = WorkContext.Instance;
            // The rows are appended in display order. For example, a signed-in driver with two
            // stores and every Show flag off gets MyAccount, DeliveryMan, DeliverOn, SelectStore,
            // ContactUs, DeliveryInformation and Settings.
            userMenuItems = new List<UserMenuType>();
            if (workContext.IsAuthenticated)
            {
                userMenuItems.Add(UserMenuType.MyAccount);
                // The role test matches "driver" anywhere in a role name, ignoring case, so
                // "Driver" and "DeliveryDriver" both qualify. A null role list adds nothing.
                if (workContext.UserRoles != null && workContext.UserRoles.Any(role => role.IndexOf("driver", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    userMenuItems.Add(UserMenuType.DeliveryMan);
                }
            }
            else
            {
                userMenuItems.Add(UserMenuType.LogIn);
                userMenuItems.Add(UserMenuType.Register);
            }
            userMenuItems.Add(UserMenuType.DeliverOn);
            // The store picker appears only when there is more than one store to choose from.
            if (workContext.Stores != null && workContext.Stores.Count > 1)
            {
                userMenuItems.Add(UserMenuType.SelectStore);
            }
            if (workContext.ShowDeliMenu)
            {
                userMenuItems.Add(UserMenuType.DeliMenu);
            }
            if (workContext.ShowAboutUs)
            {
                userMenuItems.Add(UserMenuType.AboutUs);
            }
            userMenuItems.Add(UserMenuType.ContactUs);
            userMenuItems.Add(UserMenuType.DeliveryInformation);
            if (workContext.ShowKashrus)
            {
                userMenuItems.Add(UserMenuType.Kashrus);
            }
            if (workContext.ShowFaq)
            {
                userMenuItems.Add(UserMenuType.FAQ);
            }
            userMenuItems.Add(UserMenuType.Settings);

            lstUserMenu.Adapter = new UserMenuAdapter(this, Resource.Layout.user_menu_item, userMenuItems);
            lstUserMenu.Visibility = ViewStates.Visible;
        }

        private void LstUserMenu_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // The menu is hidden before the chosen screen opens. The row position is mapped
                // back through userMenuItems.
                lstUserMenu.Visibility = ViewStates.Gone;
                switch (userMenuItems[e.Position])
                {
                    case UserMenuType.LogIn:
                        OpenLogin();
                        break;
                    case UserMenuType.Register:
                        startScreen(typeof(RegisterWithWebActivity));
                        break;
                    case UserMenuType.DeliveryMan:
                        startScreen(typeof(DeliveryManOrdersActivity));
                        break;
                    case UserMenuType.MyAccount:
                        openMyAccount(Enums.AccountInformationType.CustomerInformation);
                        break;
                    case UserMenuType.DeliverOn:
                        OpenDeliverOn();
                        break;
                    case UserMenuType.SelectStore:
                        StartActivityForResult(new Intent(this, typeof(SelectStoreActivity)), SELECTSTORE_REQUEST_CODE);
                        break;
                    case UserMenuType.DeliMenu:
                        OpenDeliMenu(null);
                        break;
                    case UserMenuType.AboutUs:
                        startScreen(typeof(AboutUsActivity));
                        break;
                    case UserMenuType.ContactUs:
                        startScreen(typeof(ContactUsActivity));
                        break;
                    case UserMenuType.DeliveryInformation:
                        startScreen(typeof(DeliveryInformationActivity));
                        break;
                    case UserMenuType.Kashrus:
                        startScreen(typeof(KashrusActivity));
                        break;
                    case UserMenuType.FAQ:
                        startScreen(typeof(FaqActivity));
                        break;
                    case UserMenuType.Settings:
                        startScreen(typeof(SettingsActivity));
                        break;
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "MainActivity.LstUserMenu_ItemClick");
            }
        }

        private void openMyAccount(Enums.AccountInformationType type)
        {
            var intent = new Intent(this, typeof(MyAccountActivity));
            // MyAccountActivity receives the section to show as the int extra "Type".
            intent.PutExtra("Type", (int)type);
            StartActivityForResult(intent, MYACCOUNT_REQUEST_CODE);
        }

        private void startScreen(Type activityType)
        {
            StartActivity(new Intent(this, activityType));
        }
        #endregion

        private void BtnFavorites_Click(object sender, EventArgs e)
        {
            leavePage();
            // Anonymous users are sent to login, and the catalog is left as it was.
            if (!WorkContext.Instance.IsAuthenticated)
            {
                OpenLogin();
                return;
            }
            // The catalog leaves the bottom buttons to these two pages' own buttons.
            UpdateBottomButtons(0);
            _catalogFragment.GetFavorites();
        }

        private void goHome()
        {
            leavePage();
            HideSearchBar(true);
            // The panels and search are cleared first, and then the catalog data is cleared.
            _catalogFragment.ClearData();
        }

        /// <summary>
        /// FilterActivity returns the tapped filter as JSON with its kind: 1 brand, 2 special
        /// attribute, 3 chef (a recipe filter).
        /// </summary>
        private void applyFilter(Intent data)
        {
            // Without data or a "Holder" extra there is nothing to apply.
            string json = data?.GetStringExtra("Holder");
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            // A missing "Type" reads as 0, which matches no case, so nothing is applied.
            switch (data.GetIntExtra("Type", 0))
            {
                case 1:
                    _catalogFragment.AddParameter(JsonHelper.Deserialize<BrandItemHolder>(json));
                    break;
                case 2:
                    _catalogFragment.AddParameter(JsonHelper.Deserialize<SpecialAttributeItemHolder>(json));
                    break;
                case 3:
                    ChefItemHolder chef = JsonHelper.Deserialize<ChefItemHolder>(json);
                    _catalogFragment.ShowLoadingOverlay();
                    // The chef id is set before UpdateData, so the reload is made with it.
                    RecipeProductCatalogViewModel.Instance.ChefId = chef.Parameter.Value1;
                    RecipeProductCatalogViewModel.Instance.UpdateData();
                    break;
            }
        }

        private void showDetails(DetailsFragment fragment)
        {
            // The panels and search bar close, and the fragment is stored before the transaction
            // commits, so the previous and next buttons reach the new page.
            hidePanels();
            HideSearchBar(false);
            detailsFragment = fragment;
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.detailsContainer, fragment).Commit();
            detailsLayout.Visibility = ViewStates.Visible;
        }

        private void DeliCatalogViewModel_OnDeliCatalogUpdated(object sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                // The adapter is rebuilt on the UI thread from the view model's current
                // DeliMenuList.
                lstDeliMenu.Adapter = new DeliMenuCategoryAdapter(this, Resource.Layout.deli_menu_category_item, DeliCatalogViewModel.Instance.DeliMenuList);
            });
        }

        private void LoginActivity_OnLoginSuccess(object sender, EventArgs e)
        {
            // Prices, favorites and delivery slots depend on the customer, so the current page
            // is reloaded for them.
            RunOnUiThread(() => ProductCatalogViewModel.Instance.UpdateData(true));
        }

        private void toggle(View panel)
        {
            // The target state is read before hidePanels hides the panel. For example, a visible
            // panel gives show = false and stays hidden, while a hidden one gives true and opens.
            bool show = panel.Visibility != ViewStates.Visible;
            hidePanels();
            panel.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
        }

        private void hidePanels()
        {
            // The search bar and the details panel are left as they are; leavePage also closes the
            // details.
            leftMenuLayout.Visibility = ViewStates.Gone;
            lstUserMenu.Visibility = ViewStates.Gone;
            lstDeliMenu.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// The catalog goes elsewhere: the panels over it close, the product or recipe page too.
        /// </summary>
        private void leavePage()
        {
            hidePanels();
            detailsLayout.Visibility = ViewStates.Gone;
        }

        private void dismissKeyboard()
        {
            var inputManager = (InputMethodManager)GetSystemService(InputMethodService);
            inputManager.HideSoftInputFromWindow(etSearch.WindowToken, HideSoftInputFlags.None);
        }
    }
}
