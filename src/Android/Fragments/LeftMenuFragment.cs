/*
 * Drives a side menu made of two lists, a breadcrumb list and a main item list, filled from either
 * a product-category filter view model or a recipe catalog view model. OnCreateView binds the
 * controls, and the host must then call RenderMenu or RenderRecipeMenu, which stores the view
 * model and installs the adapters. The adapter type on the breadcrumb list records which mode is
 * active, and every click handler checks it before indexing into the matching stored view model.
 * Clicks are passed to MainActivity and ignored while it reports busy, and exceptions are caught
 * and shown in an error dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Android.Graphics;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services.Contexts;
using Exception = System.Exception;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class LeftMenuFragment : BaseFragment
    {
        /// <summary>
        /// Set by RenderMenu and read by the click handlers only while the breadcrumb list holds a
        /// FilterMenuHederAdapter.
        /// </summary>
        private FilterMenuViewModel _filterMenuViewModel;
        /// <summary>
        /// Set by RenderRecipeMenu and read by LstMenu_ItemClick only while the breadcrumb list
        /// holds a RecipeMenuAdapter.
        /// </summary>
        private RecipeCatalogViewModel _recipeCatalogViewModel;

        private ListView lstBreadCrumbMenu;
        private ListView lstMenu;

        private Button btnParentCategory;
        private RelativeLayout parentCategoryLayout;
        private RelativeLayout parentCategorySeparator;
        private TextView txtParentCategory;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.left_menu_fragment, container, false);

            // Controls must be bound here before any Render call, because both Render methods
            // write to these fields without null checks.
            initControls(view);

            return view;
        }

        private void initControls(View view)
        {
            try
            {
                lstBreadCrumbMenu = view.FindViewById<ListView>(Resource.Id.lstBreadCrumbMenu);
                lstBreadCrumbMenu.ItemClick += LstBreadCrumbMenu_ItemClick;

                btnParentCategory = view.FindViewById<Button>(Resource.Id.btnParentCategory);
                btnParentCategory.Click += BtnParentCategory_Click;

                parentCategoryLayout = view.FindViewById<RelativeLayout>(Resource.Id.parentCategoryLayout);
                // The parent category row stays hidden until a Render call finds a parent to show.
                parentCategoryLayout.Visibility = ViewStates.Gone;

                txtParentCategory = view.FindViewById<TextView>(Resource.Id.txtParentCategory);

                parentCategorySeparator = view.FindViewById<RelativeLayout>(Resource.Id.parentCategorySeparator);
                // The divider colour is a themed resource id, resolved to an actual colour through
                // ContextCompat before it is applied.
                var color = new Color(ContextCompat.GetColor(ParentActivity, CustomThemes.Instance.MenuIcons.LeftMenuDivider));
                parentCategorySeparator.SetBackgroundColor(color);

                lstMenu = view.FindViewById<ListView>(Resource.Id.lstMenu);
                lstMenu.ItemClick += LstMenu_ItemClick;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "LeftMenuFragment.initControls");
            }
        }

        private void LstBreadCrumbMenu_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // The cast requires the host to be MainActivity; any other host throws, and the
                // exception ends up in the error dialog below.
                var mainActivity = (MainActivity)ParentActivity;
                if (mainActivity.IsBusy)
                {
                    return;
                }

                // In recipe mode breadcrumb clicks do nothing.
                if (lstBreadCrumbMenu.Adapter.GetType() == typeof(FilterMenuHederAdapter))
                {
                    // The position indexes BreadCrumbs, the same list RenderMenu hands to
                    // FilterMenuHederAdapter, so rows and entries line up.
                    mainActivity.BreadCrumbMenuClicked(_filterMenuViewModel.Categories.BreadCrumbs[e.Position].Parameter);
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "LeftMenuFragment.LstBreadCrumbMenu_ItemClick");
            }
        }

        private void BtnParentCategory_Click(object sender, System.EventArgs e)
        {
            try
            {
                var mainActivity = (MainActivity)ParentActivity;
                if (mainActivity.IsBusy)
                {
                    return;
                }

                // A parent titled "ingredients", in any letter case, makes the button do nothing.
                if (txtParentCategory.Text.ToLower() == "ingredients")
                {
                    return;
                }

                if (lstBreadCrumbMenu.Adapter.GetType() == typeof(FilterMenuHederAdapter))
                {
                    mainActivity.ParentCategoryClicked(_filterMenuViewModel.Categories.parentCategoryId);
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "LeftMenuFragment.BtnParentCategory_Click");
            }
        }

        private void LstMenu_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                var mainActivity = (MainActivity)ParentActivity;
                if (mainActivity.IsBusy)
                {
                    return;
                }

                if (lstBreadCrumbMenu.Adapter.GetType() == typeof(FilterMenuHederAdapter))
                {
                    // Positions at or past the category count are skipped, so no out-of-range
                    // access happens here.
                    if (e.Position < _filterMenuViewModel.Categories.List.Count)
                    {
                        // The product catalog is switched to see-all and given a search parameter
                        // before MainActivity handles the chosen category.
                        ProductCatalogViewModel.Instance.IsSeeAll = true;
                        ProductCatalogViewModel.Instance.AddSearchParam();
                        AnalyticsHelper.Instance.TrackCategoryClick(_filterMenuViewModel.Categories.List[e.Position].Item.Title);
                        mainActivity.MenuClicked(_filterMenuViewModel.Categories.List[e.Position]);
                        ((FilterMenuAdapter)lstMenu.Adapter).NotifyDataSetChanged();
                    }
                }
                else if (lstBreadCrumbMenu.Adapter.GetType() == typeof(RecipeMenuAdapter) && e.Position < _recipeCatalogViewModel.Items.Count)
                {
                    // The item is marked selected first so the NotifyDataSetChanged call after
                    // navigation redraws it in its selected state.
                    _recipeCatalogViewModel.Items[e.Position].Item.IsSelected = true;
                    AnalyticsHelper.Instance.TrackRecipeCategoryClick(_recipeCatalogViewModel.Items[e.Position].Item.Title);
                    mainActivity.RecipeMenuClicked(_recipeCatalogViewModel.Items[e.Position]);
                    ((RecipeMenuAdapter)lstMenu.Adapter).NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                // Rewraps the failure with the adapter type, the relevant list count and the
                // clicked position, for example "List: 3, index: 5", keeping the original as the
                // inner exception.
                var newException = new Exception(
                    $"Index problem. Type: {lstBreadCrumbMenu.Adapter.GetType()}, List: {(lstBreadCrumbMenu.Adapter.GetType() == typeof(FilterMenuHederAdapter) ? _filterMenuViewModel.Categories.List.Count : _recipeCatalogViewModel.Items.Count)}, index: {e.Position}. Exception: {ex.Message}",
                    ex);
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, newException, "LeftMenuFragment.LstMenu_ItemClick");
            }
        }

        public void RenderMenu(FilterMenuViewModel filterMenuViewModel)
        {
            try
            {
                if (filterMenuViewModel == null)
                {
                    return;
                }

                _filterMenuViewModel = filterMenuViewModel;
                var _workContext = WorkContext.Instance;
                // The label stays "Home" unless there is more than one store; then the current
                // store's system name is upper-cased, falling back to the first store when StoreId
                // matches none. Example: stores 1 and 2, StoreId 2 named "Downtown" gives
                // "DOWNTOWN"; an empty name keeps "Home".
                var _storeName = "Home";
                if (_workContext != null && _workContext.Stores != null && _workContext.Stores.Count > 1)
                {
                    var _store = _workContext.Stores.Where(x => x.Id == _workContext.StoreId).FirstOrDefault();
                    if (_store == null)
                        _store = _workContext.Stores.FirstOrDefault();
                    if (!string.IsNullOrEmpty(_store.StoreSystemName))
                        _storeName = _store.StoreSystemName.ToUpper();
                }

                if (_filterMenuViewModel.Categories != null && _filterMenuViewModel.Categories.BreadCrumbs != null && _filterMenuViewModel.Categories.BreadCrumbs.Count > 0)
                {
                    // The first breadcrumb is always retitled with the store label worked out
                    // above.
                    _filterMenuViewModel.Categories.BreadCrumbs[0].Item.Title = _storeName;
                }

                // The parent row is shown only when BreadCrumbs exists and ParentCategoryTitle is
                // non-empty; otherwise the row and its separator are both hidden.
                if (_filterMenuViewModel.Categories != null && _filterMenuViewModel.Categories.BreadCrumbs != null && !string.IsNullOrEmpty(_filterMenuViewModel.Categories.ParentCategoryTitle))
                {
                    parentCategoryLayout.Visibility = ViewStates.Visible;
                    if (!string.IsNullOrEmpty(_filterMenuViewModel.Categories.ParentCategoryTitle))
                        txtParentCategory.Text = _filterMenuViewModel.Categories.ParentCategoryTitle;
                    else
                        txtParentCategory.Text = _storeName;
                    // A parent titled "home" in any case is shown as the store label when that
                    // label is not "home", e.g. "HOME" with store "DOWNTOWN" displays "DOWNTOWN".
                    if (_filterMenuViewModel.Categories.ParentCategoryTitle.ToLower().Equals("home") && !_storeName.ToLower().Equals("home"))
                    {
                        txtParentCategory.Text = _storeName;
                    }
                    // The separator appears only when there is at least one breadcrumb below it.
                    if (_filterMenuViewModel.Categories.BreadCrumbs.Count > 0)
                        parentCategorySeparator.Visibility = ViewStates.Visible;
                    else
                        parentCategorySeparator.Visibility = ViewStates.Gone;
                }
                else
                {
                    parentCategoryLayout.Visibility = ViewStates.Gone;
                    parentCategorySeparator.Visibility = ViewStates.Gone;
                }

                // With null Categories nothing is rebound; with null BreadCrumbs the breadcrumb
                // list keeps its previous adapter, so the click handlers stay in whichever mode
                // that adapter marks.
                if (_filterMenuViewModel.Categories != null)
                {
                    if (_filterMenuViewModel.Categories.BreadCrumbs != null)
                    {                        
                        lstBreadCrumbMenu.Adapter = new FilterMenuHederAdapter(ParentActivity, Resource.Layout.nav_menu_header_item, _filterMenuViewModel.Categories.BreadCrumbs, _filterMenuViewModel);
                    }

                    lstMenu.Adapter = new FilterMenuAdapter(ParentActivity, Resource.Layout.nav_menu_item, _filterMenuViewModel.Categories.List, _filterMenuViewModel);
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "LeftMenuFragment.RenderMenu");
            }
        }

        public void RenderRecipeMenu(RecipeCatalogViewModel recipeCatalogViewModel)
        {
            try
            {
                if (recipeCatalogViewModel == null)
                {
                    return;
                }

                _recipeCatalogViewModel = recipeCatalogViewModel;
                // An empty RecipeMenuAdapter on the breadcrumb list is what switches the click
                // handlers into recipe mode.
                lstBreadCrumbMenu.Adapter = new RecipeMenuAdapter(ParentActivity, Resource.Layout.nav_menu_item, null);
                // Recipe mode shows the parent row with the parent item's title only when a Parent
                // exists.
                if (_recipeCatalogViewModel != null && _recipeCatalogViewModel.Parent != null)
                {
                    parentCategoryLayout.Visibility = ViewStates.Visible;
                    txtParentCategory.Text = _recipeCatalogViewModel.Parent.Item.Title;
                }
                else
                {
                    parentCategoryLayout.Visibility = ViewStates.Gone;
                }

                // The main list shows the recipe items, so click positions index
                // _recipeCatalogViewModel.Items.
                lstMenu.Adapter = new RecipeMenuAdapter(ParentActivity, Resource.Layout.nav_menu_item, _recipeCatalogViewModel.Items);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "LeftMenuFragment.RenderRecipeMenu");
            }
        }
    }
}
