/*
 * Runs the shopping catalog screen: a grid of tiles with a header (passover toggle, slider, best
 * sellers) and a footer (bottom best sellers, recipe carousel, banner), a row of selected path
 * items, and a filter button. User actions call the shared ProductCatalogViewModel and
 * RecipeProductCatalogViewModel singletons, which answer through events. The handlers move to the
 * UI thread, choose which sections to show, swap the grid adapter between products, categories,
 * recipe products and recipe categories, and hide the loading overlay. syncData must run after
 * initControls because the handlers touch the views that initControls finds, and OnDestroyView
 * detaches the same handlers. The host is cast to MainActivity to open screens, and its IsBusy
 * flag guards grid taps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Icu.Text;
using Android.OS;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services.Contexts;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// Implements ProductItemListener so that ProductAdapter, which is given this instance, can
    /// call OnShowDetail, OnOpenLogin and OnOpenDeliveryOn back.
    /// </summary>
    public class CatalogFragment : BaseFragment, ProductItemListener
    {
        /// <summary>
        /// Set in syncData to the shared ProductCatalogViewModel instance, so any member that uses
        /// it needs syncData to have run first.
        /// </summary>
        private ProductCatalogViewModel _productCatalogViewModel;
        /// <summary>
        /// Last catalog result shown in the grid. Only the general branch of OnCatalogUpdated
        /// replaces it, so a single-product result that opens a detail directly leaves the previous
        /// result here, and grid taps and OnShowDetail index into this value.
        /// </summary>
        private CatalogViewModel _catalogViewModel;
        /// <summary>
        /// Snapshot of the view model's SelectedItems, taken by renderSelectedFilter.
        /// SelectedFilter_ItemClick indexes it by the tapped position, and the cutoff notice reads
        /// the Text of its last entry.
        /// </summary>
        private SelectedCategoryList _selectedItems;
        /// <summary>
        /// Set in syncData to the shared recipe view model, the same way as the product model
        /// above.
        /// </summary>
        public RecipeProductCatalogViewModel _recipeProductCatalogViewModel;
        /// <summary>
        /// Last recipe result from OnRecipesUpdated. Recipe grid taps read it, and it is passed
        /// back when a recipe detail is reopened.
        /// </summary>
        private RecipeCatalogViewModel _recipeCatalogViewModel;

        /// <summary>
        /// Container of the horizontal selected-items row. It is hidden whenever
        /// renderSelectedFilter finds no selected items.
        /// </summary>
        private RelativeLayout selectedLayout;
        private AndroidX.RecyclerView.Widget.RecyclerView recSelected;
        private AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager lmSelected;
        /// <summary>
        /// Grid with header and footer. Its adapter is replaced per result type, and its column
        /// count feeds both tile adapters and banner height.
        /// </summary>
        private GridViewWithHeaderAndFooter gridCatalog;
        private TextView txtSiteMessage, txtNoProducts;
        /// <summary>
        /// Read through CheckIsHomePage. It becomes true only after a catalog update whose
        /// parameters are a single Store entry with no search query, and it is reset whenever
        /// products, deeper categories or recipes take over the grid.
        /// </summary>
        private bool isHomePage = false;
        /// <summary>
        /// Selects which model grid taps, GoBack and SearchWithQuery work with. It is set true
        /// after a recipe update and false once a catalog result is rendered in the grid.
        /// </summary>
        private bool isShowingRecipes = false;
        private ImageButton btnFilter;
        /// <summary>
        /// These three flags record whether the last brand, price-range and special-attribute
        /// updates reported any filters. FilterBlockVisible shows the filter button when any one of
        /// them is set.
        /// </summary>
        private bool isBrandsFilterAdded;
        private bool isPriceRangeFilterAdded;
        private bool isSpecialAttributeFilterAdded;
        /// <summary>
        /// recipePosition and recipeHolders are captured when a recipe product opens its detail:
        /// the tapped index and a snapshot of the parameter holders at that moment. GoBack and
        /// SelectedFilter_ItemClick restore that snapshot and reopen the same detail, but only when
        /// it holds more than one holder.
        /// </summary>
        private int recipePosition;
        private List<AjaxFilterItemHolder> recipeHolders;

        /// <summary>
        /// The header holds the slider and best-seller sections; the footer holds the bottom best
        /// sellers, the recipe carousel and the banner. OnCatalogUpdated and OnRecipesUpdated
        /// toggle their visibility for each result.
        /// </summary>
        private View sliderFragment,
            sellerFragment,
            bottomSellerFragment,
            recipeFragment,
            bannerFragment;
        /// <summary>
        /// Slider pager found inside the slider section. ClearData gives it a fresh adapter, and
        /// CheckBannersScrolling tests touches against it.
        /// </summary>
        private AndroidX.ViewPager.Widget.ViewPager vpSlider;
        private AndroidX.RecyclerView.Widget.RecyclerView recBestSeller,
            bottomRecBestSeller,
            recShoppableRecipe;
        /// <summary>
        /// Taken from the RecyclerViews in initControls. Either may be null, and every best-seller
        /// refresh skips a null one.
        /// </summary>
        private BestSellerAdapter sellerAdapter, bottomSellerAdapter;
        /// <summary>
        /// Reused across product results so that only its data changes. It is set to null whenever
        /// a category or recipe adapter replaces it, so the next product result builds a fresh one
        /// with the column count current at that time.
        /// </summary>
        private ProductAdapter productAdapter;
        /// <summary>
        /// Row with the Passover and Regular buttons. Its visibility follows
        /// WorkContext.ShowPassover, and recipe results hide it.
        /// </summary>
        private LinearLayout layoutPassover;
        private TextView txtShopByDepartment;
        private Button btnPassover, btnRegular;

        /// <summary>
        /// All three events are raised with a null sender. OnFilterMenuUpdated relays the view
        /// model's event, OnRecipeMenuUpdated fires after a recipe update, and OnSearchUpdated
        /// fires for a typed search whose result is not rendered into the grid here.
        /// </summary>
        public event EventHandler<FilterMenuViewModel> OnFilterMenuUpdated;
        public event EventHandler<RecipeCatalogViewModel> OnRecipeMenuUpdated;
        public event EventHandler<CatalogViewModel> OnSearchUpdated;
        /// <summary>
        /// Write-only pass-through to the view model. OnCatalogUpdated sets it to false on each
        /// non-null result. Setting it before syncData has assigned the view model throws a
        /// NullReferenceException.
        /// </summary>
        public bool IsCatalogSearch
        {
            set
            {
                _productCatalogViewModel.IsCatalogSearch = value;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates the layout, wires the controls, and then subscribes and requests data. syncData
        /// comes second because its handlers write to the views that initControls looks up.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_catalog, container, false);

            initControls(view, inflater);

            syncData();

            return view;
        }

        /// <summary>
        /// No work of its own. Data is loaded once per view in OnCreateView, not on each resume.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnDestroyView()
        {
            // The view models are shared singletons, so the handlers syncData attached go with
            // this view.
            _productCatalogViewModel.OnCatalogUpdated -= _productCatalogViewModel_OnCatalogUpdated;
            _productCatalogViewModel.OnFilterMenuUpdated -= _productCatalogViewModel_OnFilterMenuUpdated;
            _productCatalogViewModel.OnBrandFilterUpdated -= _productCatalogViewModel_OnBrandFilterUpdated;
            _productCatalogViewModel.OnPriceRangeFilterUpdated -= _productCatalogViewModel_OnPriceRangeFilterUpdated;
            _productCatalogViewModel.OnSpecialAttributeFilterUpdated -= _productCatalogViewModel_OnSpecialAttributeFilterUpdated;
            _recipeProductCatalogViewModel.OnRecipesUpdated -= _recipeProductCatalogViewModel_OnRecipesUpdated;
            _recipeProductCatalogViewModel.OnRecipeChefFilterUpdated -= _recipeProductCatalogViewModel_OnRecipeChefFilterUpdated;
            base.OnDestroyView();
        }

        /// <summary>
        /// Both are inflated without a parent and added to the grid as its header and footer, so
        /// they scroll with the tiles and fill whole rows.
        /// </summary>
        View headerView, footerView;

        /// <summary>
        /// Looks up every view, applies the WorkContext switches for the optional sections, and
        /// attaches the header and footer. If any step throws, an error dialog appears and the
        /// views after that step stay unassigned, which later null checks such as the one on
        /// btnFilter rely on.
        /// </summary>
        private void initControls(View view, LayoutInflater layoutInflater)
        {
            try
            {
                // LoadingOverlay and BtnMoveTop are members of the base fragment.
                // ShowLoadingOverlay and HideLoadingOverlay act on the overlay, so it must be
                // found before any load starts.
                LoadingOverlay = view.FindViewById<View>(Resource.Id.layoutLoadingOverlay);

                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btnMoveTop);

                // Taps on tiles go to GridCatalog_ItemClick, which subtracts the header row from
                // the reported position.
                gridCatalog = view.FindViewById<GridViewWithHeaderAndFooter>(Resource.Id.gridCatalog);
                gridCatalog.ItemClick += GridCatalog_ItemClick;

                headerView = layoutInflater.Inflate(Resource.Layout.partial_catalog_header, null);
                layoutPassover = headerView.FindViewById<LinearLayout>(Resource.Id.LayoutPassover);
                btnPassover = headerView.FindViewById<Button>(Resource.Id.BtnPassover);
                btnRegular = headerView.FindViewById<Button>(Resource.Id.BtnRegular);
                txtShopByDepartment = headerView.FindViewById<TextView>(Resource.Id.txtShopByDepartment);

                AppCustomStyles.SetCatalogFragmentTitleStyle(ParentActivity, txtShopByDepartment, GetString(Resource.String.shop_by_department));

                // A null result from GetShopByDepartmentVisible leaves the title's visibility as
                // the layout set it.
                ViewStates? shopByDepartmentVisible = AppCustomStyles.GetShopByDepartmentVisible();
                if (shopByDepartmentVisible != null)
                {
                    txtShopByDepartment.Visibility = (ViewStates)shopByDepartmentVisible;
                }

                // Both buttons share one handler, which compares the sender to tell them apart.
                btnPassover.Click += LayoutPassover_Click;
                btnRegular.Click += LayoutPassover_Click;

                // Each optional header section starts shown or hidden per its WorkContext switch.
                // ClearData and the home branch of OnCatalogUpdated reapply the same switches.
                if (WorkContext.Instance.ShowPassover)
                {
                    layoutPassover.Visibility = ViewStates.Visible;
                }
                else
                {
                    layoutPassover.Visibility = ViewStates.Gone;
                }

                sliderFragment = headerView.FindViewById<View>(Resource.Id.bootstrapCarouselFragment);
                if (WorkContext.Instance.ShowSlider)
                {
                    sliderFragment.Visibility = ViewStates.Visible;
                }
                else
                {
                    sliderFragment.Visibility = ViewStates.Gone;
                }
                // The pager is looked up inside the slider section, so it is found even when the
                // section is hidden.
                vpSlider = sliderFragment.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.carousel);

                sellerFragment = headerView.FindViewById<View>(Resource.Id.bestSellerFragment);
                if (WorkContext.Instance.ShowBestSeller)
                {
                    sellerFragment.Visibility = ViewStates.Visible;
                }
                else
                {
                    sellerFragment.Visibility = ViewStates.Gone;
                }        
                recBestSeller = sellerFragment.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recBestSeller);
                // GetAdapter returns whatever adapter the section's RecyclerView already has. With
                // none, sellerAdapter stays null and every best-seller refresh skips this list.
                if (recBestSeller != null)
                {
                    sellerAdapter = (BestSellerAdapter)recBestSeller.GetAdapter();
                }

                // Styles the title of the top best-seller section only; the footer copy keeps its
                // layout style.
                var txtTitle = sellerFragment.FindViewById<TextView>(Resource.Id.txtTitle);
                AppCustomStyles.SetCatalogSpecialTitle(txtTitle);

                // The header is added here, before the update handlers set any adapter on the
                // grid.
                gridCatalog.AddHeaderView(headerView);

                footerView = layoutInflater.Inflate(Resource.Layout.partial_catalog_footer, null);
                bottomSellerFragment = footerView.FindViewById<View>(Resource.Id.bottomSellerFragment);
                // The bottom best-seller list starts hidden. OnCatalogUpdated shows it below
                // product results, below deeper category levels, and in one empty-favorites case.
                bottomSellerFragment.Visibility = ViewStates.Gone;
                bottomRecBestSeller = bottomSellerFragment.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recBestSeller);
                if (bottomRecBestSeller != null)
                {
                    bottomSellerAdapter = (BestSellerAdapter)bottomRecBestSeller.GetAdapter();
                }

                recipeFragment = footerView.FindViewById<View>(Resource.Id.recipeCarouselFragment);
                if (WorkContext.Instance.ShowShoppableRecipes)
                {
                    recipeFragment.Visibility = ViewStates.Visible;
                }
                else
                {
                    recipeFragment.Visibility = ViewStates.Gone;
                }
                // The recipe carousel list is kept only for touch tests in CheckBannersScrolling.
                recShoppableRecipe = recipeFragment.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recShoppableRecipe);

                bannerFragment = footerView.FindViewById<View>(Resource.Id.bannerFragment);
                // The banner starts hidden. It is shown later only when the catalog path has a
                // non-Store parameter, or when the recipe breadcrumbs go past the first item.
                bannerFragment.Visibility = ViewStates.Gone;                   
                gridCatalog.AddFooterView(footerView);

                recSelected = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recSelected);
                // Horizontal, non-reversed layout for the selected path row that
                // renderSelectedFilter fills.
                lmSelected = new AndroidX.RecyclerView.Widget.LinearLayoutManager(ParentActivity, AndroidX.RecyclerView.Widget.LinearLayoutManager.Horizontal, false);
                recSelected.SetLayoutManager(lmSelected);
                recSelected.HasFixedSize = true;

                selectedLayout = view.FindViewById<RelativeLayout>(Resource.Id.selectedLayout);
                // The row background comes from the theme's selected-parameters color, resolved
                // against the host activity.
                selectedLayout.SetBackgroundColor(GraphicsHelper.GetThemeColor(ParentActivity, CustomThemes.Instance.Header.SelectedParametersColor));

                txtSiteMessage = view.FindViewById<TextView>(Resource.Id.txtSiteMessage);
                txtNoProducts = view.FindViewById<TextView>(Resource.Id.txtNoProducts);

                btnFilter = view.FindViewById<ImageButton>(Resource.Id.btnFilter);
                // The host must be MainActivity, as everywhere else in this class; the cast throws
                // otherwise.
                btnFilter.Click += delegate
                {
                    ((MainActivity)ParentActivity).OpenFilter();
                };

            }
            catch (Exception ex)
            {
                // The error dialog is labeled with the method name; the fragment carries on with
                // whatever views were assigned before the failure.
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.initControls");
            }
        }

        /// <summary>
        /// Shared handler for the Passover and Regular buttons. A tap on the button of the active
        /// mode returns early. Otherwise the mode flips, the view model reloads and, if best
        /// sellers are enabled, they refetch for the last stored location.
        /// </summary>
        private void LayoutPassover_Click(object sender, EventArgs e)
        {
            // The button of the mode already shown changes nothing.
            if ((sender == btnPassover) == ProductCatalogViewModel.Instance.IsPassover)
            {
                return;
            }

            // Example: in regular mode IsPassover is false. Tapping Regular compares false with
            // false and returns; tapping Passover compares true with false, so execution reaches
            // this line and the flag becomes true.
            updatePassoverButtons();

            // Reloads the shared view model's data after the mode switch; the handlers subscribed
            // in syncData then receive the change.
            ProductCatalogViewModel.Instance.UpdateData(true);

            if (WorkContext.Instance.ShowBestSeller)
            {
                // Forces a fresh best-seller fetch and then refills both lists for _location, the
                // location last given to updateBestSellers. _location is null if no refresh has
                // run yet.
                BestSellerViewModel.Instance.ForeceUpdate();
                updateBestSellers(_location);
            }
        }

        /// <summary>
        /// Flips IsPassover on the shared view model and recolors the buttons: the active mode's
        /// button gets the theme accent and the other turns white. It does not reload data; callers
        /// decide whether to.
        /// </summary>
        private void updatePassoverButtons()
        {
            ProductCatalogViewModel.Instance.IsPassover = !ProductCatalogViewModel.Instance.IsPassover;

            global::Android.Graphics.Color accentColor = GraphicsHelper.GetThemeColor(ParentActivity, Resource.Color.colorAccent);

            if (ProductCatalogViewModel.Instance.IsPassover)
            {
                btnPassover.SetBackgroundColor(accentColor);
                btnRegular.SetBackgroundResource(Resource.Color.white);
            }
            else
            {
                btnPassover.SetBackgroundResource(Resource.Color.white);
                btnRegular.SetBackgroundColor(accentColor);
            }
        }

        /// <summary>
        /// Picks the grid column count from orientation and smallest screen width. Landscape uses
        /// 5, 4 or 3 columns and portrait 4, 3 or 2, for widths of at least 780, at least 590, or
        /// less. Example: a 600dp device gets 4 columns in landscape and 3 in portrait. An existing
        /// ProductAdapter keeps the count it was built with.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            try
            {
                base.OnConfigurationChanged(newConfig);

                if (newConfig.Orientation == global::Android.Content.Res.Orientation.Landscape)
                {
                    if (newConfig.SmallestScreenWidthDp >= 780)
                    {
                        gridCatalog.NumColumns = 5;
                    }
                    else if (newConfig.SmallestScreenWidthDp >= 590)
                    {
                        gridCatalog.NumColumns = 4;
                    }
                    else
                    {
                        gridCatalog.NumColumns = 3;
                    }
                }
                else
                {
                    if (newConfig.SmallestScreenWidthDp >= 780)
                    {
                        gridCatalog.NumColumns = 4;
                    }
                    else if (newConfig.SmallestScreenWidthDp >= 590)
                    {
                        gridCatalog.NumColumns = 3;
                    }
                    else
                    {
                        gridCatalog.NumColumns = 2;
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure is shown in a dialog, and the grid keeps its previous column count.
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.OnConfigurationChanged");
            }
        }

        /// <summary>
        /// Shows the overlay, subscribes to both singleton view models, and starts the first
        /// catalog load with UpdateData(false, false). The overlay is hidden by the update handlers
        /// or by an error path. The recipe model is fetched only after that call returns, and if it
        /// throws, the recipe handlers are never attached.
        /// </summary>
        private void syncData()
        {
            try
            {
                ShowLoadingOverlay();

                _productCatalogViewModel = ProductCatalogViewModel.Instance;
                _productCatalogViewModel.OnCatalogUpdated += _productCatalogViewModel_OnCatalogUpdated;
                _productCatalogViewModel.OnFilterMenuUpdated += _productCatalogViewModel_OnFilterMenuUpdated;
                _productCatalogViewModel.OnBrandFilterUpdated += _productCatalogViewModel_OnBrandFilterUpdated;
                _productCatalogViewModel.OnPriceRangeFilterUpdated += _productCatalogViewModel_OnPriceRangeFilterUpdated;
                _productCatalogViewModel.OnSpecialAttributeFilterUpdated += _productCatalogViewModel_OnSpecialAttributeFilterUpdated;
                // The view models are shared singletons. Handlers are attached on each view
                // creation, and OnDestroyView removes them.
                _productCatalogViewModel.UpdateData(false, false);

                _recipeProductCatalogViewModel = RecipeProductCatalogViewModel.Instance;
                _recipeProductCatalogViewModel.OnRecipesUpdated += _recipeProductCatalogViewModel_OnRecipesUpdated;
                _recipeProductCatalogViewModel.OnRecipeChefFilterUpdated += _recipeProductCatalogViewModel_OnRecipeChefFilterUpdated;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.syncData");
            }
        }

        /// <summary>
        /// Shows the filter button when the chef filter reports at least one entry. It sets
        /// btnFilter directly without touching the three product filter flags, so a later
        /// FilterBlockVisible call can override it.
        /// </summary>
        private void _recipeProductCatalogViewModel_OnRecipeChefFilterUpdated(object sender, int filterCount)
        {
            ParentActivity.RunOnUiThread(() =>
            {
                if (filterCount > 0)
                {
                    btnFilter.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnFilter.Visibility = ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Resets the header to its starting state. The passover row and best sellers follow
        /// WorkContext. The slider gets a new SliderAdapter built from the current sliders, or it
        /// is hidden when the switch is off or the pager was not found. The product view model is
        /// then cleared and the recipe search text dropped.
        /// </summary>
        public void ClearData()
        {
            if (WorkContext.Instance.ShowPassover)
            {
                layoutPassover.Visibility = ViewStates.Visible;
            }
            else
            {
                layoutPassover.Visibility = ViewStates.Gone;
            }

            if (vpSlider != null && WorkContext.Instance.ShowSlider)
            {
                sliderFragment.Visibility = ViewStates.Visible;
                vpSlider.Adapter = new SliderAdapter(ParentActivity, SliderViewModel.Instance.GetSliders());
            }
            else
            {
                sliderFragment.Visibility = ViewStates.Gone;
            }

            if (WorkContext.Instance.ShowBestSeller)
            {
                sellerFragment.Visibility = ViewStates.Visible;
            }
            else
            {
                sellerFragment.Visibility = ViewStates.Gone;
            }

            _productCatalogViewModel.Clear();
            _recipeProductCatalogViewModel.RecipeSearchQuery = null;
        }

        /// <summary>
        /// Each action from here on shows the overlay and asks the view model for a change. The
        /// update handler that follows hides the overlay again; if the call throws, it is hidden
        /// here instead.
        /// </summary>
        public void RemoveParameter(AjaxFilterParameterModel Parameter)
        {
            try
            {
                ShowLoadingOverlay();
                _productCatalogViewModel.RemoveFrom(Parameter);
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.RemoveParameter");
            }
        }

        public void AddParameter(AjaxFilterItemHolder holder)
        {
            try
            {
                ShowLoadingOverlay();
                _productCatalogViewModel.AddParameter(holder);
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.AddParameter");
            }
        }

        /// <summary>
        /// Unlike AddParameter, this renders the selected row right away, so the new recipe level
        /// appears before any recipes arrive.
        /// </summary>
        public void AddRecipeParameter(AjaxFilterItemHolder holder)
        {
            try
            {
                ShowLoadingOverlay();
                _productCatalogViewModel.AddRecipeParameter(holder);
                renderSelectedFilter();
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.AddRecipeParameter");
            }
        }

        /// <summary>
        /// Steps back one level. When recipes are not shown, or only the recipe root parameter
        /// remains, it either restores the saved recipe holders and reopens that recipe detail
        /// (this needs more than one holder) or moves the product catalog up a level. Otherwise it
        /// drops the last parameter and moves the recipe model up a level.
        /// </summary>
        public void GoBack()
        {
            try
            {
                if (!isShowingRecipes || (_productCatalogViewModel.Parameters.Count == 1 && _productCatalogViewModel.Parameters[0].Type == AjaxFilterParameterType.RecipeCatalog))
                {
                    if (_productCatalogViewModel.IsRecipe
                            && recipeHolders != null
                            && recipeHolders.Count > 1)
                    {
                        try
                        {
                            _productCatalogViewModel.AddParameters(recipeHolders);
                            _recipeProductCatalogViewModel.RecipesUpdating();
                            ((MainActivity)ParentActivity).OpenRecipeDetail(_recipeCatalogViewModel, recipePosition);
                        }
                        catch(Exception firstBlockEx)
                        {
                            // The prefix tells the error dialog that the restore path failed
                            // rather than a step-back.
                            throw new Exception("First block: " + firstBlockEx.Message, firstBlockEx);
                        }
                    }
                    else
                    {
                        _productCatalogViewModel.GoBackOneLevel();
                    }
                }
                else
                {
                    // In a deeper recipe level, both models are stepped back together so the
                    // product path and the recipe level stay in step.
                    _productCatalogViewModel.RemoveLastParam();
                    _recipeProductCatalogViewModel.GoBackOneLevel();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.GoBack");
            }
        }

        /// <summary>
        /// GoToCategoryLevel returns whether the move went ahead. On false the overlay is hidden
        /// here straight away; on true the catalog update hides it later.
        /// </summary>
        public void GotoCategory(int parentCategoryId)
        {
            try
            {
                ShowLoadingOverlay();
                var isGone = _productCatalogViewModel.GoToCategoryLevel(parentCategoryId);
                if (!isGone)
                {
                    HideLoadingOverlay();
                }
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.GotoCategory");
            }
        }


        /// <summary>
        /// Best-seller click counts are checked before searching. For products, a false return from
        /// SearchWithQuery hides the overlay at once; for recipes, a true return from
        /// SearchWithQueryRecipe does. Otherwise the overlay stays up until an update handler hides
        /// it.
        /// </summary>
        public void SearchWithQuery(string query, bool isScan)
        {
            try
            {
                updateBestSellerClicks();

                ShowLoadingOverlay();

                if (!isShowingRecipes)
                {
                    if (!_productCatalogViewModel.SearchWithQuery(query, isScan))
                    {
                        HideLoadingOverlay();
                    }
                }
                else
                {
                    if (_productCatalogViewModel.SearchWithQueryRecipe(query))
                    {
                        HideLoadingOverlay();
                    }
                }
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.SearchWithQuery");
            }
        }

        /// <summary>
        /// Both search queries are cleared first so that OnCatalogUpdated, which branches on
        /// SearchQuery, does not treat the specials result as a search.
        /// </summary>
        public void GetSpecials()
        {
            try
            {
                ShowLoadingOverlay();
                _productCatalogViewModel.SearchQuery = null;
                _recipeProductCatalogViewModel.RecipeSearchQuery = null;
                _productCatalogViewModel.GetSpecials();
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.GetSpecials");
            }
        }

        /// <summary>
        /// Same sequence as GetSpecials, for favorites. An empty favorites result is handled in
        /// OnCatalogUpdated by restoring the saved parameters.
        /// </summary>
        public void GetFavorites()
        {
            try
            {
                ShowLoadingOverlay();
                _productCatalogViewModel.SearchQuery = null;
                _recipeProductCatalogViewModel.RecipeSearchQuery = null;
                _productCatalogViewModel.GetFavorites();
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.GetFavorites");
            }
        }

        /// <summary>
        /// Enters the recipe area. It hides the department title, clears both searches, and pushes
        /// a root RecipeCatalog parameter (Value1 1, categoryId 0, label Recipes) through
        /// AddRecipeParameter. It then loads recipes, and OnRecipesUpdated fills the grid. GoBack
        /// and OnRecipesUpdated treat a single RecipeCatalog parameter as this root.
        /// </summary>
        public void GetRecipes()
        {
            try
            {
                ShowLoadingOverlay();
                isHomePage = false;
                txtShopByDepartment.Visibility = ViewStates.Gone;
                _productCatalogViewModel.SearchQuery = null;
                _recipeProductCatalogViewModel.RecipeSearchQuery = null;
                AddRecipeParameter(new AjaxFilterItemHolder(new AjaxFilterParameterModel
                {
                    Type = AjaxFilterParameterType.RecipeCatalog,
                    Value1 = 1,
                    categoryId = 0
                }, new SelectedCategoryItem
                {
                    Text = "Recipes",
                    Value = "1"
                }));
                _recipeProductCatalogViewModel.LoadRecipes();
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.GetRecipes");
            }
        }

        /// <summary>
        /// Same as GetRecipes, but for a chosen recipe category: the holder becomes the next
        /// selected level and is passed to LoadRecipes.
        /// </summary>
        public void GotoRecipeCategory(AjaxFilterItemHolder holder)
        {
            try
            {
                ShowLoadingOverlay();
                isHomePage = false;
                txtShopByDepartment.Visibility = ViewStates.Gone;
                AddRecipeParameter(holder);
                _recipeProductCatalogViewModel.LoadRecipes(holder);
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.GotoRecipeCategory");
            }
        }

        /// <summary>
        /// Redraws the existing product tiles on the UI thread, but only while the grid holds a
        /// non-empty ProductAdapter over a result with products. Any exception is ignored.
        /// </summary>
        public void UpdateProductListWithCart()
        {
            try
            {
                ParentActivity.RunOnUiThread(() =>
                {
                    if (_catalogViewModel != null && _catalogViewModel.HasProducts && gridCatalog != null && productAdapter != null && productAdapter.IsEmpty == false)
                    {
                        productAdapter.NotifyDataSetChanged();
                    }
                });
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Copies the view model's selected items into _selectedItems and rebuilds the row with a
        /// new adapter each time. With no selected items and no parameters, it tells MainActivity
        /// to use bottom button state 1, the same value the home branch sends. An empty list hides
        /// the row.
        /// </summary>
        private void renderSelectedFilter()
        {
            try
            {
                _selectedItems = _productCatalogViewModel.SelectedItems;

                if (_selectedItems.Count == 0 && _productCatalogViewModel.Parameters.Count == 0)
                {
                    ((MainActivity)ParentActivity).UpdateBottomButtons(1);
                }

                if (_selectedItems.Count == 0)
                {
                    selectedLayout.Visibility = ViewStates.Gone;                    
                }
                else
                {
                    selectedLayout.Visibility = ViewStates.Visible;

                    // A fresh adapter on each render means the click handler is attached once per
                    // adapter and never piles up on an old one.
                    var adapter = new SelectedItemAdapter(ParentActivity, Resource.Layout.cell_selected                        
                        , _selectedItems);
                    adapter.ItemClick += SelectedFilter_ItemClick;
                    recSelected.SetAdapter(adapter);
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.renderSelectedFilter");
            }
        }

        /// <summary>
        /// Asks the best-seller model whether click counts call for a refresh and, if so, reloads
        /// each list from BestSellerProducts. CountClicks is called once for each non-null adapter.
        /// </summary>
        private void updateBestSellerClicks()
        {
            if (sellerAdapter != null)
            {
                if (BestSellerViewModel.Instance.CountClicks())
                {
                    sellerAdapter.SetHolders(BestSellerViewModel.Instance.BestSellerProducts);
                    sellerAdapter.NotifyDataSetChanged();
                }
            }

            if (bottomSellerAdapter != null)
            {
                if (BestSellerViewModel.Instance.CountClicks())
                {
                    bottomSellerAdapter.SetHolders(BestSellerViewModel.Instance.BestSellerProducts);
                    bottomSellerAdapter.NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// Last location given to updateBestSellers while an adapter existed; the passover switch
        /// reuses it.
        /// </summary>
        private string _location;

        /// <summary>
        /// Loads best sellers for one location into both lists and skips null adapters. Callers
        /// pass the WorkContext location that matches what the grid shows: products, categories or
        /// home.
        /// </summary>
        private void updateBestSellers(string location)
        {
            if(sellerAdapter != null)
            {
                _location = location;
                sellerAdapter.SetHolders(BestSellerViewModel.Instance.GetBestSellers(location));
                sellerAdapter.NotifyDataSetChanged();
            }

            if(bottomSellerAdapter != null)
            {
                _location = location;
                bottomSellerAdapter.SetHolders(BestSellerViewModel.Instance.GetBestSellers(location));
                bottomSellerAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Handles a tap on the grid. MainActivity.IsBusy blocks re-entry and is cleared in
        /// finally. A product opens its detail, a category becomes a new parameter (deli-menu ones
        /// open their own screen), a recipe product opens the recipe detail, and a recipe category
        /// loads the next recipe level.
        /// </summary>
        private void GridCatalog_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (((MainActivity)ParentActivity).IsBusy)
            {
                return;
            }
            ((MainActivity)ParentActivity).IsBusy = true;

            // The header row takes NumColumns positions before the first tile, so they are
            // subtracted. Example: with 2 columns, a tap at position 5 is item 3, and a tap on the
            // header gives a negative index, which the check below ignores.
            int position = e.Position - gridCatalog.NumColumns;
            // Banners are refreshed on every tap, before the position is checked.
            BannerViewModel.Instance.UpdateBanners(CustomThemes.Instance.Banners.BannersGroup);

            updateBestSellerClicks();

            try
            {
                if (position >= 0)
                {
                    if (!isShowingRecipes)
                    {
                        ((MainActivity)base.Activity).HideSearchBar(false);

                        AjaxFilterItemHolder AjaxFilterItemHolder = null;

                        #region products
                        // Products take priority; categories are used only when the result has no
                        // products.
                        if (_catalogViewModel.HasProducts)
                        {
                            try
                            {
                                // An index past the end is clamped to the last item rather than
                                // rejected, and the detail opens at that clamped index.
                                if (position < _catalogViewModel.Products.Count)
                                {
                                    AjaxFilterItemHolder = _catalogViewModel.Products[position];
                                }
                                else
                                {
                                    position = _catalogViewModel.Products.Count - 1;
                                    AjaxFilterItemHolder = _catalogViewModel.Products[position];
                                }
                            }
                            catch (Exception productIndexEx)
                            {
                                // The rethrown message records the index and the count, and the
                                // outer catch shows it.
                                throw new Exception(string.Format("Products index incorect. Index {0}. Items count {1}. {2}"
                                    , position
                                    , _catalogViewModel.Products.Count
                                    , productIndexEx.Message), productIndexEx);
                            }
                        }
                        #endregion
                        #region categories
                        else if (_catalogViewModel.Categories != null && _catalogViewModel.Categories.Count > 0)
                        {
                            try
                            {
                                if (position < _catalogViewModel.Categories.Count)
                                {
                                    AjaxFilterItemHolder = _catalogViewModel.Categories[position];
                                }
                                else
                                {
                                    // As with products, a position past the end selects the last
                                    // category.
                                    AjaxFilterItemHolder = _catalogViewModel.Categories[_catalogViewModel.Categories.Count - 1];
                                }
                            }
                            catch (Exception categoriesIndexEx)
                            {
                                throw new Exception(string.Format("Categories index incorect. Index {0}. Items count {1}. {2}"
                                    , position
                                    , _catalogViewModel.Categories.Count
                                    , categoriesIndexEx.Message), categoriesIndexEx);
                            }
                        }
                        #endregion

                        if (AjaxFilterItemHolder != null)
                        {
                            // A product holder opens the detail with the full product list and its
                            // index; the clamped index is used when the tap landed past the end.
                            if (AjaxFilterItemHolder.Parameter.Type == AjaxFilterParameterType.Product)
                            {
                                ((MainActivity)ParentActivity).OpenProductDetail(_catalogViewModel.Products, position);

                                // AnalyticsHelper - track details clicks
                                if(AjaxFilterItemHolder is ProductItemHolder productHolder)
                                {
                                    AnalyticsHelper.Instance.TrackProductDetailsView(productHolder.Item.Catalog.Name);
                                }
                            }
                            else
                            {
                                // AnalyticsHelper - track category click
                                var categoryHolder = AjaxFilterItemHolder as CategoryItemHolder;
                                if (categoryHolder != null)
                                {
                                    AnalyticsHelper.Instance.TrackCategoryClick(categoryHolder.Item.N);

                                    // A category whose nU value contains deli-menu opens the deli
                                    // menu instead of filtering the catalog. The return skips the
                                    // overlay, and finally still clears IsBusy.
                                    if (!string.IsNullOrEmpty(categoryHolder.Item.nU)
                                        && categoryHolder.Item.nU.Contains("deli-menu"))
                                    {
                                        ((MainActivity)ParentActivity).OpenDeliMenu(AjaxFilterItemHolder);
                                        return;
                                    }
                                }

                                // Any other holder is pushed as a parameter, and the catalog
                                // update that follows hides the overlay.
                                ShowLoadingOverlay();
                                _productCatalogViewModel.AddParameter(AjaxFilterItemHolder);
                            }
                        }
                    }
                    else
                    {
                        try
                        {
                            // A recipe product opens the recipe detail. Out-of-range positions are
                            // ignored here, unlike in the product branch.
                            if (_recipeCatalogViewModel.HasRecipeProducts)
                            {
                                if (position < _recipeCatalogViewModel.RecipeProducts.Count)
                                {
                                    recipePosition = position;
                                    // Saves the current parameter holders and the index, so that
                                    // GoBack and the selected row can rebuild this level and
                                    // reopen this detail.
                                    recipeHolders = _productCatalogViewModel.GetAjaxFilterItemHolderList();
                                    ((MainActivity)ParentActivity).OpenRecipeDetail(_recipeCatalogViewModel, recipePosition);

                                    // AnalyticsHelper - track recipe details click    
                                    var recipeItem = _recipeCatalogViewModel.RecipeProducts.ElementAtOrDefault(recipePosition);
                                    if (recipeItem != null)
                                    {
                                        AnalyticsHelper.Instance.TrackRecipeDetailsClick(recipeItem.Item.Catalog.Title);
                                    }
                                }
                            }
                            else
                            {
                                // Without recipe products, the grid shows recipe categories taken
                                // from Items. A tap adds that category as a level and loads its
                                // recipes.
                                if (position < _recipeCatalogViewModel.Items.Count)
                                {
                                    ShowLoadingOverlay();
                                    AddRecipeParameter(_recipeCatalogViewModel.Items[position]);
                                    _recipeProductCatalogViewModel.LoadRecipes(_recipeCatalogViewModel.Items[position]);

                                    // AnalyticsHelper - track recipe category click
                                    var recipeCategoryItem = _recipeCatalogViewModel.Items[position];
                                    if (recipeCategoryItem != null)
                                    {
                                        AnalyticsHelper.Instance.TrackRecipeCategoryClick(recipeCategoryItem.Item.Title);
                                    }
                                }
                            }
                        }
                        catch(Exception recipesEx)
                        {
                            // The prefix marks recipe failures, and the outer catch hides the
                            // overlay and shows them.
                            throw new Exception("Recipies block has error. " + recipesEx.Message, recipesEx);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, 
                    "CatalogFragment.GridCatalog_ItemClick");
            }
            finally
            {
                ((MainActivity)ParentActivity).IsBusy = false;
            }
        }

        // selected items filter changed
        private void SelectedFilter_ItemClick(object sender, int position)
        {
            // Handles a tap on an item of the selected row; positions count from 0 at the first
            // item. In a recipe detail with saved holders, the holders are restored and a tap at
            // position 1 reopens the detail. In a recipe list, the path is cut at the tapped item
            // and reloaded. In recipe mode without holders, it starts again at the recipes root.
            // Anything else calls RemoveFrom with the tapped item.
            try
            {
                ShowLoadingOverlay();
                if (_productCatalogViewModel.IsRecipe
                        && recipeHolders != null
                        && recipeHolders.Count > 1)
                {
                    try
                    {
                        _productCatalogViewModel.AddParameters(recipeHolders);
                        _recipeProductCatalogViewModel.RecipesUpdating();
                        // Position 1 reopens the saved detail; other positions only restore the
                        // holders and mark recipes as updating.
                        if (position == 1)
                        {
                            // open recipe item
                            ((MainActivity)ParentActivity).OpenRecipeDetail(_recipeCatalogViewModel, recipePosition);
                        }
                    }
                    catch(Exception firstBlockEx)
                    {
                        throw new Exception("First block: " + firstBlockEx.Message, firstBlockEx);
                    }
                }
                else if (_productCatalogViewModel.IsRecipes && position > 0)
                {
                    try
                    {
                        #region recipes
                        if (_selectedItems != null
                            && _selectedItems.Count > position)
                        {
                            // An item with an empty Value clears the recipe search text before
                            // RemoveFrom runs.
                            if (string.IsNullOrEmpty(_selectedItems[position].Value))
                            {
                                _recipeProductCatalogViewModel.RecipeSearchQuery = null;
                            }

                            _productCatalogViewModel.RemoveFrom(_selectedItems[position]);
                        }

                        AjaxFilterItemHolder categoryHolder = null;
                        if (position > 1)// begin from 2nd level
                        {
                            _recipeProductCatalogViewModel.ChefId = -1; // reset Chef Id
                            categoryHolder = _recipeProductCatalogViewModel.CategoryHolder;
                        }
                        // At position 1 the holder stays null, so LoadRecipes is called with null.
                        // Deeper positions reset the chef to -1 and load with the model's current
                        // CategoryHolder. Example: a tap at position 1 loads with null; a tap at
                        // position 2 loads with CategoryHolder.
                        _recipeProductCatalogViewModel.LoadRecipes(categoryHolder);
                        #endregion
                    }
                    catch(Exception secondBlockEx)
                    {
                        throw new Exception("Second block: " + secondBlockEx.Message, secondBlockEx);
                    }
                }
                else if(_productCatalogViewModel.IsRecipe)
                {
                    // Clears the product model and rebuilds the recipes root through GetRecipes,
                    // which shows the overlay again itself.
                    _productCatalogViewModel.Clear();
                    GetRecipes();
                }
                else
                {
                    try
                    {
                        // The bounds check keeps a stale position from indexing past the snapshot;
                        // a failed check leaves the overlay shown.
                        if (_selectedItems != null
                            && _selectedItems.Count > position
                            && position >= 0)
                        {
                            _productCatalogViewModel.RemoveFrom(_selectedItems[position]);
                        }
                    }
                    catch(Exception thirdBlockEx)
                    {
                        throw new Exception("Third block: " + thirdBlockEx.Message, thirdBlockEx);
                    }
                }
            }
            catch (Exception ex)
            {
                HideLoadingOverlay();
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment.SelectedFilter_ItemClick");                
            }
        }

        /// <summary>
        /// Relays the filter menu to the host, then re-renders the selected row if it is hidden
        /// while the model now has selected items.
        /// </summary>
        private void _productCatalogViewModel_OnFilterMenuUpdated(object sender, FilterMenuViewModel filterMenuViewModel)
        {
            OnFilterMenuUpdated?.Invoke(null, filterMenuViewModel);

            ParentActivity.RunOnUiThread(() =>
            {
                if (selectedLayout.Visibility == ViewStates.Gone && _productCatalogViewModel.SelectedItems.Count > 0)
                {
                    renderSelectedFilter();
                }
            });
        }

        /// <summary>
        /// Main catalog handler, run on the UI thread. In order, it restores home sections, handles
        /// search and scan outcomes, handles empty favorites, specials and recipe-ingredient
        /// results, opens a single product directly, and otherwise renders products or categories
        /// with the cutoff notice and banner. finally clears IsBusy and hides the overlay on every
        /// path, early returns included.
        /// </summary>
        private void _productCatalogViewModel_OnCatalogUpdated(object sender, CatalogViewModel catalogViewModel)
        {
            ParentActivity.RunOnUiThread(() =>
            {
                try
                {
                    if (catalogViewModel != null)
                    {
                        // Each result ends catalog-search mode and hides the department title
                        // until a branch below sets it again.
                        IsCatalogSearch = false;
                        txtShopByDepartment.Visibility = ViewStates.Gone;

                        // Home is exactly one Store parameter with no search query. The header
                        // sections come back per WorkContext, the title follows the home
                        // visibility rule, and the bottom buttons go to state 1.
                        if (_productCatalogViewModel.Parameters != null && _productCatalogViewModel.Parameters.Count == 1 &&
                            _productCatalogViewModel.Parameters[0].Type == AjaxFilterParameterType.Store
                             && string.IsNullOrEmpty(_productCatalogViewModel.SearchQuery))
                        {
                            isHomePage = true;

                            if (WorkContext.Instance.ShowPassover)
                            {
                                layoutPassover.Visibility = ViewStates.Visible;
                            }

                            if (WorkContext.Instance.ShowSlider)
                            {
                                sliderFragment.Visibility = ViewStates.Visible;
                            }

                            if (WorkContext.Instance.ShowBestSeller)
                            {
                                sellerFragment.Visibility = ViewStates.Visible;
                                bottomSellerFragment.Visibility = ViewStates.Gone;
                            }

                            if (WorkContext.Instance.ShowShoppableRecipes)
                            {
                                bottomSellerFragment.Visibility = ViewStates.Gone;
                                recipeFragment.Visibility = ViewStates.Visible;
                            }

                            txtShopByDepartment.Visibility = AppCustomStyles.GetShopByDepartmentHomeVisible(isHomePage);

                            ((MainActivity)ParentActivity).UpdateBottomButtons(1);

                        }
                        else if (!_productCatalogViewModel.IsFavorites && !_productCatalogViewModel.IsSpecials)
                        {
                            // Any other result that is not favorites or specials keeps the current
                            // isHomePage for the title and sets the bottom buttons to state 0.
                            txtShopByDepartment.Visibility = AppCustomStyles.GetShopByDepartmentHomeVisible(isHomePage);

                            ((MainActivity)ParentActivity).UpdateBottomButtons(0);
                        }

                        // Re-evaluates the filter button from the current filter flags.
                        FilterBlockVisible();

                        // AnalyticsHelper - track search result
                        if (!string.IsNullOrEmpty(_productCatalogViewModel.SearchQuery))
                        {
                            // An empty search result. For a scan, a dialog reports out of stock or
                            // not found. In passover mode, dismissing the not-found dialog flips
                            // the mode back through updatePassoverButtons, without a reload. The
                            // query is cleared at the root, the scan state is reset, and the
                            // handler returns.
                            if (!catalogViewModel.HasProducts)
                            {
                                if (_productCatalogViewModel.IsScan)
                                {
                                    if (catalogViewModel.IsOutOfStock)
                                    {
                                        DialogHelper.ShowAnimationDialog(ParentActivity, ParentActivity, "Product is out of stock");
                                        AnalyticsHelper.Instance.TrackProductSearch(_productCatalogViewModel.SearchQuery, "Out of stock");
                                    }
                                    else
                                    {
                                        AnalyticsHelper.Instance.TrackProductSearch(_productCatalogViewModel.SearchQuery, "No Results");

                                        if (WorkContext.Instance.ShowPassover && ProductCatalogViewModel.Instance.IsPassover)
                                        {
                                            DialogHelper.OnDismissListener listener = new DialogHelper.OnDismissListener(() =>
                                            {
                                                updatePassoverButtons();
                                            });
                                            DialogHelper.ShowAnimationDialog(ParentActivity, ParentActivity, "Product not found", listener);
                                        }
                                        else
                                        {
                                            DialogHelper.ShowAnimationDialog(ParentActivity, ParentActivity, "Product not found");
                                        }
                                    }

                                    // Clears the query when no parameters exist or only the Store
                                    // root remains. && binds tighter than ||, so this reads Count
                                    // == 0, or Count == 1 with a Store first parameter.
                                    if (_productCatalogViewModel.Parameters == null ||
                                        (_productCatalogViewModel.Parameters.Count == 0
                                         || _productCatalogViewModel.Parameters.Count == 1
                                         && _productCatalogViewModel.Parameters[0].Type == AjaxFilterParameterType.Store))
                                    {
                                        _productCatalogViewModel.SearchQuery = null;
                                    }

                                    if (_productCatalogViewModel.IsScan)
                                    {
                                        _productCatalogViewModel.SearchQuery = null;
                                        _recipeProductCatalogViewModel.RecipeSearchQuery = null;
                                        _productCatalogViewModel.IsScan = false;
                                    }

                                    HideLoadingOverlay();

                                    return;
                                }

                                // A typed search with no results becomes a search parameter in
                                // see-all mode; otherwise the host is told through OnSearchUpdated
                                // and the handler stops.
                                if (_productCatalogViewModel.IsSeeAll)
                                {
                                    _productCatalogViewModel.AddSearchParam();
                                }
                                else
                                {
                                    OnSearchUpdated?.Invoke(null, catalogViewModel);
                                    HideLoadingOverlay();
                                    return;
                                }
                            }
                            else
                            {
                                AnalyticsHelper.Instance.TrackProductSearch(_productCatalogViewModel.SearchQuery, "Results");
                                // A plain search with results goes to the host through
                                // OnSearchUpdated without touching the grid; scans and see-all go
                                // on to render.
                                if (!_productCatalogViewModel.IsScan && !_productCatalogViewModel.IsSeeAll)
                                {
                                    OnSearchUpdated?.Invoke(null, catalogViewModel);
                                    return;
                                }

                                // A search parameter is added only when more than one product came
                                // back and the model is not already in search state; a single
                                // result is opened directly further down.
                                if (catalogViewModel.Products != null && 
                                    catalogViewModel.Products.Count > 1 && 
                                    !_productCatalogViewModel.IsSearch
                                    )
                                {
                                    _productCatalogViewModel.AddSearchParam();
                                }
                            }
                        }

                        // A scan is handled once: its query and flag are cleared as soon as the
                        // result is processed.
                        if (_productCatalogViewModel.IsScan)
                        {
                            _productCatalogViewModel.SearchQuery = null;
                            _recipeProductCatalogViewModel.RecipeSearchQuery = null;
                            _productCatalogViewModel.IsScan = false;
                            txtShopByDepartment.Visibility = AppCustomStyles.GetShopByDepartmentHomeVisible(isHomePage);
                        }

                        // Empty favorites restore the slider per WorkContext. The bottom best
                        // sellers show only when the top list is hidden, in which case the slider
                        // hides. The saved parameters come back from temp, the row is re-rendered
                        // and a dialog explains; the grid keeps its previous content.
                        if (_productCatalogViewModel.IsFavorites && !catalogViewModel.HasProducts)
                        {                            
                            if (WorkContext.Instance.ShowSlider)
                            {
                                sliderFragment.Visibility = ViewStates.Visible;
                            }
                            else
                            {
                                sliderFragment.Visibility = ViewStates.Gone;
                            }

                            if (WorkContext.Instance.ShowBestSeller)
                            {
                                if (sellerFragment.Visibility == ViewStates.Visible)
                                {
                                    bottomSellerFragment.Visibility = ViewStates.Gone;
                                }
                                else
                                {
                                    sliderFragment.Visibility = ViewStates.Gone;
                                    bottomSellerFragment.Visibility = ViewStates.Visible;
                                }
                            }

                            txtShopByDepartment.Visibility = AppCustomStyles.GetShopByDepartmentHomeVisible(isHomePage);

                            _productCatalogViewModel.ReturnParamsFromTemp();
                            renderSelectedFilter();
                            DialogHelper.ShowAnimationDialog(ParentActivity, ParentActivity, "You do not have favorites");                            
                            HideLoadingOverlay();
                            return;
                        }

                        // Empty specials reset the model and open NoSpecialsActivity with
                        // IsNoProducts set to true.
                        if (_productCatalogViewModel.IsSpecials && !catalogViewModel.HasProducts)
                        {
                            _productCatalogViewModel.Clear();

                            var intentInAnonymous = new Intent(Activity, typeof(NoSpecialsActivity));
                            intentInAnonymous.PutExtra("IsNoProducts", true);
                            StartActivity(intentInAnonymous);
                            HideLoadingOverlay();
                            return;
                        }

                        // A recipe ingredient lookup with an empty, non-null category list and no
                        // products restores the previous parameters and reports the ingredient as
                        // out of stock.
                        if (_productCatalogViewModel.IsRecipe && 
                            catalogViewModel.Categories != null &&
                            catalogViewModel.Categories.Count == 0 && 
                            !catalogViewModel.HasProducts)
                        {
                            
                            _productCatalogViewModel.ReturnParamsFromTemp();
                            renderSelectedFilter();
                            DialogHelper.ShowAnimationDialog(ParentActivity, ParentActivity, "Sorry, this ingredient is temporary out of stock");
                            
                            HideLoadingOverlay();
                            return;
                        }

                        BtnMoveTop.Visibility = ViewStates.Invisible;

                        // A single product outside recipe mode opens its detail instead of filling
                        // the grid. Favorites first restore their saved parameters, and filters
                        // drop their filter parameter. The query is cleared at the root by the
                        // same test as above, and _catalogViewModel keeps its previous value.
                        if (catalogViewModel.Products != null && catalogViewModel.HasProducts && catalogViewModel.Products.Count == 1 && !_productCatalogViewModel.IsRecipe)
                        {
                            if (_productCatalogViewModel.IsFavorites)
                            {
                                //Back params to saved
                                _productCatalogViewModel.ReturnParamsFromTemp();
                                renderSelectedFilter();
                            }
                            else if (_productCatalogViewModel.IsFilter)
                            {
                                _productCatalogViewModel.RemoveFilterParameter();
                            }

                            if (_productCatalogViewModel.Parameters == null ||
                                (_productCatalogViewModel.Parameters.Count == 0
                                 || _productCatalogViewModel.Parameters.Count == 1
                                 && _productCatalogViewModel.Parameters[0].Type == AjaxFilterParameterType.Store))
                            {
                                _productCatalogViewModel.SearchQuery = null;
                            }

                            ((MainActivity)ParentActivity).OpenProductDetail(catalogViewModel.Products, 0);
                        }
                        else
                        {
                            // General case: the result replaces _catalogViewModel and recipe mode
                            // ends before the row is rendered, so the cutoff notice reads a fresh
                            // _selectedItems.
                            _catalogViewModel = catalogViewModel;
                            isShowingRecipes = false;
                            renderSelectedFilter();

                            txtSiteMessage.Visibility = ViewStates.Gone;
                            // A positive cutoff shows one of two notices. When the user is not
                            // signed in or DeliveryOnSet is false, a pre-order notice names the
                            // last selected item (empty text if there is none). When signed in
                            // with delivery set but CutoffTimeEnough false, it gives the closest
                            // slot. Otherwise the message stays hidden.
                            if (catalogViewModel.CurrentCutoffTime > 0)
                            {
                                if (!WorkContext.Instance.IsAuthenticated
                                    || !catalogViewModel.DeliveryOnSet)
                                {
                                    string itemName = string.Empty;
                                    if (_selectedItems != null
                                        && _selectedItems.Count > 0)
                                    {
                                        itemName = _selectedItems[_selectedItems.Count - 1].Text;
                                    }

                                    txtSiteMessage.Visibility = ViewStates.Visible;
                                    txtSiteMessage.Text = itemName + " items require pre-order " + TextHelper.GetHourString(catalogViewModel.CurrentCutoffTime) + " in advance, they may become unavailable when you select delivery / pickup time slot.";
                                }
                                else if (!catalogViewModel.CutoffTimeEnough)
                                {
                                    txtSiteMessage.Visibility = ViewStates.Visible;
                                    txtSiteMessage.Text = "Please order at least " + TextHelper.GetHourString(catalogViewModel.CurrentCutoffTime) + " in advance. The closest available time slot is " + catalogViewModel.MaxAvailableTime;
                                }
                            }

                            // A product result hides the home sections and shows the bottom best
                            // sellers for product-list locations. An existing ProductAdapter is
                            // refilled, and a new one takes the current column count.
                            if (_catalogViewModel.HasProducts)
                            {
                                isHomePage = false;

                                txtShopByDepartment.Visibility = ViewStates.Gone;

                                sliderFragment.Visibility = ViewStates.Gone;
                                sellerFragment.Visibility = ViewStates.Gone;
                                recipeFragment.Visibility = ViewStates.Gone;

                                bottomSellerFragment.Visibility = ViewStates.Visible;
                                updateBestSellers(WorkContext.Instance.CarouselProductsListLocations);

                                var customGridColumns = gridCatalog.NumColumns;
                                if (productAdapter != null)
                                {
                                    productAdapter.SetProducts(_catalogViewModel.Products);
                                    productAdapter.NotifyDataSetChanged();
                                }
                                else
                                {
                                    productAdapter = new ProductAdapter(ParentActivity, Resource.Layout.tile_product, _catalogViewModel.Products, this, customGridColumns);
                                    gridCatalog.Adapter = productAdapter;
                                }
                                txtNoProducts.Visibility = ViewStates.Gone;
                                gridCatalog.Visibility = ViewStates.Visible;

                                // A pending detail position reopens that product once and is then
                                // cleared. Otherwise a nonzero CartProductId opens the product
                                // whose Value1 matches and is reset to 0; Array.FindIndex yields
                                // -1 when none matches.
                                int? currentPosition = ProductCatalogViewModel.Instance.ProductDetailCurrentPosition;
                                if (currentPosition != null)
                                {
                                    ((MainActivity)ParentActivity).OpenProductDetail(_catalogViewModel.Products, currentPosition.Value);
                                    ProductCatalogViewModel.Instance.ProductDetailCurrentPosition = null;
                                }
                                else
                                {
                                    if (_productCatalogViewModel.CartProductId != 0)
                                    {
                                        var position = Array.FindIndex(_catalogViewModel.Products.ToArray(),
                                            (it) => it.Parameter.Value1 == _productCatalogViewModel.CartProductId);

                                        _productCatalogViewModel.CartProductId = 0;

                                        ((MainActivity)ParentActivity).OpenProductDetail(_catalogViewModel.Products, position);
                                    }
                                }

                                // When the last parameter is a Product, the detail of the product
                                // whose Value1 matches it opens as well.
                                if (_productCatalogViewModel.Parameters != null && _productCatalogViewModel.Parameters.Count > 0 && _productCatalogViewModel.Parameters[_productCatalogViewModel.Parameters.Count - 1].Type == AjaxFilterParameterType.Product)
                                {
                                    var position = Array.FindIndex(_catalogViewModel.Products.ToArray()
                                        , (it) => it.Parameter.Value1 == _productCatalogViewModel.Parameters[_productCatalogViewModel.Parameters.Count - 1].Value1);

                                    ((MainActivity)ParentActivity).OpenProductDetail(_catalogViewModel.Products, position);
                                }
                            }
                            else if (_catalogViewModel.Categories != null && _catalogViewModel.Categories.Count > 0)
                            {
                                // A first category with categoryId 0 counts as the top level: it
                                // gets the home carousel locations and the section visibility is
                                // left alone. Deeper levels hide the home sections and show the
                                // bottom list for category locations.
                                if (_catalogViewModel.Categories[0].Parameter.categoryId != 0)
                                {
                                    isHomePage = false;

                                    txtShopByDepartment.Visibility = ViewStates.Gone;

                                    sliderFragment.Visibility = ViewStates.Gone;
                                    sellerFragment.Visibility = ViewStates.Gone;
                                    recipeFragment.Visibility = ViewStates.Gone;

                                    bottomSellerFragment.Visibility = ViewStates.Visible;
                                    updateBestSellers(WorkContext.Instance.CarouselCategoriesListLocations);
                                }
                                else
                                {
                                    updateBestSellers(WorkContext.Instance.CarouselHomeLocations);
                                }

                                // The category grid gets a new adapter, and productAdapter is
                                // dropped so that a later product result builds a fresh one.
                                productAdapter = null;
                                var customGridColumns = gridCatalog.NumColumns;
                                gridCatalog.Adapter = new CategoryAdapter(ParentActivity, Resource.Layout.tile_category, _catalogViewModel.Categories, customGridColumns);

                                // If the first selected item has a null Value, the no-products
                                // text shows above the categories.
                                if (_productCatalogViewModel.SelectedItems != null && _productCatalogViewModel.SelectedItems.Count > 0 &&
                                    _productCatalogViewModel.SelectedItems[0].Value == null)
                                {
                                    txtNoProducts.Visibility = ViewStates.Visible;
                                }
                                else
                                {
                                    txtNoProducts.Visibility = ViewStates.Gone;
                                }

                                gridCatalog.Visibility = ViewStates.Visible;
                            }
                            else
                            {
                                // With neither products nor categories, the grid hides and only
                                // the no-products text shows.
                                gridCatalog.Visibility = ViewStates.Gone;
                                txtNoProducts.Visibility = ViewStates.Visible;
                            }

                            if (_productCatalogViewModel.Parameters != null)
                            {
                                // The banner appears when any parameter other than Store is
                                // present. Its height comes from the banner theme for the current
                                // column count, and any failure there hides it.
                                if (_productCatalogViewModel.Parameters.Where(x => x.Type != AjaxFilterParameterType.Store).ToList().Count > 0)
                                {
                                    try
                                    {
                                        var customGridColumns = gridCatalog.NumColumns;
                                        bannerFragment.LayoutParameters.Height = CustomThemes.Instance.Banners.BannersHeight(Context, customGridColumns);
                                        bannerFragment.Visibility = ViewStates.Visible;
                                    }
                                    catch
                                    {
                                        bannerFragment.Visibility = ViewStates.Gone;
                                    }
                                }
                                else
                                    bannerFragment.Visibility = ViewStates.Gone;
                            }
                            else
                                bannerFragment.Visibility = ViewStates.Gone;
                        }
                    }
                }
                catch (Exception ex)
                {
                    DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment._productCatalogViewModel_OnCatalogUpdated");
                }
                finally
                {
                    ((MainActivity)ParentActivity).IsBusy = false;
                    HideLoadingOverlay();
                }
            });
        }

        /// <summary>
        /// Recipe counterpart of OnCatalogUpdated. It hides the home and best-seller sections,
        /// shows the banner past the first breadcrumb, handles recipe search outcomes, and fills
        /// the grid with recipe products or categories. OnRecipeMenuUpdated fires at the end,
        /// except after an empty recipe search, with the stored result even when the argument is
        /// null. finally clears IsBusy and the overlay.
        /// </summary>
        private void _recipeProductCatalogViewModel_OnRecipesUpdated(object sender, RecipeCatalogViewModel recipeCatalogViewModel)
        {
            ParentActivity.RunOnUiThread(() =>
            {
                try
                {
                    if (recipeCatalogViewModel != null)
                    {
                        isHomePage = false;

                        txtShopByDepartment.Visibility = ViewStates.Gone;
                        layoutPassover.Visibility = ViewStates.Gone;

                        sliderFragment.Visibility = ViewStates.Gone;
                        sellerFragment.Visibility = ViewStates.Gone;
                        bottomSellerFragment.Visibility = ViewStates.Gone;

                        if (recipeCatalogViewModel.BreadCrumbs.Count > 1) // begin from 2nd item
                        {
                            // Example: with breadcrumbs Recipes only, the count is 1 and the
                            // banner hides; with one deeper level, the count is 2 and it shows.
                            bannerFragment.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            bannerFragment.Visibility = ViewStates.Gone;
                        }

                        // AnalyticsHelper - track recipe search result
                        if (!string.IsNullOrEmpty(_productCatalogViewModel.SearchQuery))
                        {
                            // A recipe search is detected through the product model's SearchQuery,
                            // while analytics log RecipeSearchQuery. An empty result clears both
                            // and stops without changing the grid.
                            if (!recipeCatalogViewModel.HasRecipeProducts)
                            {
                                AnalyticsHelper.Instance.TrackRecipeSearch(_recipeProductCatalogViewModel.RecipeSearchQuery, "No Results");

                                _productCatalogViewModel.SearchQuery = null;
                                _recipeProductCatalogViewModel.RecipeSearchQuery = null;

                                DialogHelper.ShowAnimationDialog(ParentActivity, ParentActivity, "Recipe not found");
                                HideLoadingOverlay();
                                return;
                            }
                            else
                            {
                                AnalyticsHelper.Instance.TrackRecipeSearch(_recipeProductCatalogViewModel.RecipeSearchQuery, "Results");
                                // set to search param only when its new
                                if (_productCatalogViewModel.SelectedItems.Count <= 1 || !(_productCatalogViewModel.SelectedItems[1].Text == _productCatalogViewModel.SearchQuery))
                                {
                                    // Example: with selected items Recipes and Soup and the query
                                    // Soup, item 1 already matches, so no duplicate search item is
                                    // added.
                                    _productCatalogViewModel.AddSearchRecipeParam();
                                }
                            }
                        }

                        _recipeCatalogViewModel = recipeCatalogViewModel;

                        // At the recipe root only, the three product filter flags are cleared and
                        // the filter button hides, until a chef filter update may show it again.
                        if (_productCatalogViewModel.Parameters != null && _productCatalogViewModel.Parameters.Count == 1 &&
                            _productCatalogViewModel.Parameters.First().Type == AjaxFilterParameterType.RecipeCatalog)
                        {
                            isBrandsFilterAdded = false;
                            isPriceRangeFilterAdded = false;
                            isSpecialAttributeFilterAdded = false;
                            FilterBlockVisible();
                        }

                        // From here, grid taps, GoBack and SearchWithQuery take their recipe
                        // paths.
                        isShowingRecipes = true;

                        BtnMoveTop.Visibility = ViewStates.Invisible;

                        renderSelectedFilter();
                        // An empty catalog result may have hidden the grid.
                        gridCatalog.Visibility = ViewStates.Visible;

                        if (_recipeCatalogViewModel == null)
                        {
                            txtNoProducts.Visibility = ViewStates.Visible;
                        }
                        else if (_recipeCatalogViewModel.HasRecipeProducts)
                        {
                            // Recipe products use the product-list carousel locations and recipe
                            // categories use the category locations, even though the best-seller
                            // sections were hidden above.
                            updateBestSellers(WorkContext.Instance.CarouselProductsListLocations);

                            productAdapter = null;
                            gridCatalog.Adapter = new RecipeProductAdapter(ParentActivity, Resource.Layout.tile_recipe_product, _recipeCatalogViewModel.RecipeProducts);
                            txtNoProducts.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            updateBestSellers(WorkContext.Instance.CarouselCategoriesListLocations);

                            productAdapter = null;
                            gridCatalog.Adapter = new RecipeCategoryAdapter(ParentActivity, Resource.Layout.tile_recipe_category, _recipeCatalogViewModel.RecipeCategories);

                            // An empty category list shows the no-products text over the empty
                            // grid.
                            if (_recipeCatalogViewModel.RecipeCategories.Count > 0)
                            {
                                txtNoProducts.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                txtNoProducts.Visibility = ViewStates.Visible;
                            }
                        }
                    }
                    OnRecipeMenuUpdated?.Invoke(null, _recipeCatalogViewModel);
                }
                catch (Exception ex)
                {
                    DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CatalogFragment._recipeProductCatalogViewModel_OnRecipesUpdated");
                }
                finally
                {
                    ((MainActivity)ParentActivity).IsBusy = false;

                    HideLoadingOverlay();
                }
            });
        }

        /// <summary>
        /// The three handlers below each record whether one kind of filter has entries and then
        /// recompute the filter button.
        /// </summary>
        private void _productCatalogViewModel_OnBrandFilterUpdated(object sender, int filterCount)
        {
            isBrandsFilterAdded = filterCount > 0;
            FilterBlockVisible();
        }

        private void _productCatalogViewModel_OnPriceRangeFilterUpdated(object sender, int filterCount)
        {
            isPriceRangeFilterAdded = filterCount > 0;
            FilterBlockVisible();
        }

        private void _productCatalogViewModel_OnSpecialAttributeFilterUpdated(object sender, int filterCount)
        {
            isSpecialAttributeFilterAdded = filterCount > 0;
            FilterBlockVisible();
        }

        /// <summary>
        /// Shows the filter button when any product filter flag is set, posting the change to the
        /// UI thread as the other handlers do. A null btnFilter, meaning initControls did not reach
        /// it, skips the update.
        /// </summary>
        private void FilterBlockVisible()
        {
            if (btnFilter != null)
            {
                ParentActivity.RunOnUiThread(() =>
                {
                    if (isBrandsFilterAdded || isPriceRangeFilterAdded || isSpecialAttributeFilterAdded)
                    {
                        btnFilter.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        btnFilter.Visibility = ViewStates.Gone;
                    }
                });
            }
        }

        // product detail
        public void OnShowDetail(int position)
        {
            ((MainActivity)ParentActivity).OpenProductDetail(_catalogViewModel.Products, position);
        }

        /// <summary>
        /// ProductItemListener callbacks from product tiles pass straight to MainActivity.
        /// </summary>
        public void OnOpenLogin()
        {
            ((MainActivity)ParentActivity).OpenLogin();
        }

        public void OnOpenDeliveryOn()
        {
            ((MainActivity)ParentActivity).OpenDeliverOn();
        }

        /// <summary>
        /// Tells the host whether a touch lands on a horizontally scrolling section: the slider,
        /// the top best-seller list or the recipe carousel. Each view's size comes from GetHitRect
        /// and its origin from GetLocationInWindow, and zero-sized views are skipped. Example: a
        /// slider at window (0, 200) sized 1080 by 400 matches a touch at y 350. The event's X and
        /// Y are compared as given.
        /// </summary>
        public bool CheckBannersScrolling(MotionEvent ev)
        {
            try
            {
                Rect bounds = new Rect();
                Rect boundsRecipe = new Rect();
                Rect boundsSeller = new Rect();

                if (vpSlider != null)
                {
                    vpSlider.GetHitRect(bounds);

                    if (bounds.Width() != 0 && bounds.Height() != 0)
                    {
                        int[] location = new int[2];
                        vpSlider.GetLocationInWindow(location);

                        Rect bounds2 = new Rect(location[0], location[1], location[0] + bounds.Width(), location[1] + bounds.Height());

                        if (bounds2.Contains((int)ev.GetX(), (int)ev.GetY()))
                        {
                            return true;
                        }
                    }
                }

                if (recBestSeller != null || recShoppableRecipe != null)
                {
                    if (recBestSeller != null)
                    {
                        recBestSeller.GetHitRect(boundsSeller);

                        if (boundsSeller.Width() != 0 && boundsSeller.Height() != 0)
                        {
                            int[] location1 = new int[2];
                            recBestSeller.GetLocationInWindow(location1);

                            Rect bounds2 = new Rect(location1[0], location1[1], location1[0] + boundsSeller.Width(), location1[1] + boundsSeller.Height());

                            if (bounds2.Contains((int)ev.GetX(), (int)ev.GetY()))
                            {
                                return true;
                            }
                        }
                    }

                    if (recShoppableRecipe != null)
                    {
                        recShoppableRecipe.GetHitRect(boundsRecipe);

                        if (boundsRecipe.Width() != 0 && boundsRecipe.Height() != 0)
                        {
                            int[] location = new int[2];
                            recShoppableRecipe.GetLocationInWindow(location);

                            Rect bounds2 = new Rect(location[0], location[1], location[0] + boundsRecipe.Width(), location[1] + boundsRecipe.Height());

                            if (bounds2.Contains((int)ev.GetX(), (int)ev.GetY()))
                            {
                                return true;
                            }
                        }
                    }

                    // With no hit, the answer is whether the recipe carousel is being dragged, so
                    // a drag that has moved outside its bounds still counts.
                    return recShoppableRecipe.ScrollState == AndroidX.RecyclerView.Widget.RecyclerView.ScrollStateDragging;
                }
            }
            catch (Exception ex)
            { }

            // Any exception, or no slider hit when both lists are null, gives false.
            return false;
        }

        /// <summary>
        /// Lets the host read isHomePage, which only OnCatalogUpdated sets to true.
        /// </summary>
        public bool CheckIsHomePage()
        {
            return isHomePage;
        }
    }
}
