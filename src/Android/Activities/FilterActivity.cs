/*
 * Lists the catalogue filters a user can pick, grouped by chefs, special attributes and brands, in
 * an expandable list. syncData reads the shared catalogue view-model singletons and builds a
 * group-name-to-items dictionary plus a parallel header list, which feed a FilterAdapter. A child
 * tap finds the item through those same two structures and serializes it into an intent with a
 * numeric type tag. It records an analytics event and returns the intent to the caller as an Ok
 * result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, Theme = "@style/AppTheme.MainGF")]
    public class FilterActivity : BaseActivity
    {
        private ProductCatalogViewModel _productCatalogViewModel;

        private RecipeProductCatalogViewModel _recipeProductCatalogViewModel;

        /// <summary>
        /// Header order defines the group positions. A group position indexes this list, and a
        /// child position indexes the collection stored under that header in filters.
        /// </summary>
        private List<string> headers;
        private Dictionary<string, ObservableCollection<AjaxFilterItemHolder>> filters;

        private ImageButton btnBack;
        private ExpandableListView lstFilter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.filter);

            initControls();
            syncData();
        }

        private void initControls()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;

            lstFilter = FindViewById<ExpandableListView>(Resource.Id.filterlist);
            lstFilter.ChildClick += LstFilter_ChildClick;
        }

        private void LstFilter_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            Intent intent = new Intent(this, typeof(MainActivity));
            try
            {
                // The item is found by group position, then header name, then child position. This
                // matches the layout the adapter was given in syncData.
                AjaxFilterItemHolder item = filters[headers[e.GroupPosition]][e.ChildPosition];
                intent.PutExtra("Holder", JsonHelper.Serialize(item));
                // The checks compare exact runtime types, so a subclass of these holders gets none
                // of the Type extras. Type 1, 2 or 3 records which concrete holder class the
                // Holder JSON was written from.
                if (item.GetType() == typeof(BrandItemHolder))
                {
                    intent.PutExtra("Type", 1);
                    BrandItemHolder bh = item as BrandItemHolder;
                    AnalyticsHelper.Instance.TrackBrandClick(bh.Item.Title);
                }
                else if (item.GetType() == typeof(SpecialAttributeItemHolder))
                {
                    intent.PutExtra("Type", 2);
                    SpecialAttributeItemHolder sah = item as SpecialAttributeItemHolder;
                    // The group header is the special attribute's name and is passed with the
                    // chosen option title.
                    AnalyticsHelper.Instance.TrackSpaAttributeClick(headers[e.GroupPosition], sah.Item.SPAOptionTitle);
                }
                else if (item.GetType() == typeof(ChefItemHolder))
                {
                    intent.PutExtra("Type", 3);
                    ChefItemHolder ch = item as ChefItemHolder;
                    // Chef picks are tracked through the same special-attribute analytics call,
                    // using the Chefs header as the attribute name.
                    AnalyticsHelper.Instance.TrackSpaAttributeClick(headers[e.GroupPosition], ch.Item.Title);
                }
            }
            catch (Exception ex)
            {
                global::QUARENEX.Mobiles.Helpers.Logger.Instance.Exception(ex);
                Helpers.DialogHelper.ShowErrorDialog(this, this, ex, "FilterActivity.LstFilter_ChildClick");
            }

            // The result is set after the try, so the caller gets Ok even when building the extras
            // threw partway through.
            SetResult(Result.Ok, intent);
            Finish();
        }

        private void BtnBack_Click(object sender, System.EventArgs e)
        {
            Finish();
        }

        private void syncData()
        {
            try
            {
                this._productCatalogViewModel = ProductCatalogViewModel.Instance;
                this._recipeProductCatalogViewModel = RecipeProductCatalogViewModel.Instance;

                // Groups are added in this order: chefs, then each special attribute, then brands.
                // The indexer replaces rather than throws, so a special attribute keyed Chefs
                // overwrites the chef group, and brands overwrite one keyed Brands.
                filters = new Dictionary<string, ObservableCollection<AjaxFilterItemHolder>>();
                if (_recipeProductCatalogViewModel.RecipeCatalog != null)
                {
                    // A group is added only when its collection is non-null and non-empty, so the
                    // adapter never shows an empty header.
                    if (_recipeProductCatalogViewModel.RecipeCatalog.Chefs != null && _recipeProductCatalogViewModel.RecipeCatalog.Chefs.Count > 0)
                    {
                        filters["Chefs"] = this._recipeProductCatalogViewModel.RecipeCatalog.Chefs;
                    }
                }
                if (_productCatalogViewModel.SpecialAttributeFilter != null && _productCatalogViewModel.SpecialAttributeFilter.SpecialAttributes != null && _productCatalogViewModel.SpecialAttributeFilter.SpecialAttributes.Count > 0)
                {
                    foreach (var item in _productCatalogViewModel.SpecialAttributeFilter.SpecialAttributes)
                    {
                        filters[item.Key] = item.Value;
                    }

                }
                if (_productCatalogViewModel.BrandFilter != null && _productCatalogViewModel.BrandFilter.Brands != null && _productCatalogViewModel.BrandFilter.Brands.Count > 0)
                {
                    filters["Brands"] = _productCatalogViewModel.BrandFilter.Brands;
                }

                // The keys are copied once so the header positions stay fixed for the adapter and
                // for LstFilter_ChildClick.
                headers = new List<string>(filters.Keys);

                FilterAdapter adapter = new FilterAdapter(this, headers, filters);

                lstFilter.SetAdapter(adapter);

                // A lone group is expanded so its items show at once. With zero groups the list
                // stays empty and nothing is expanded.
                if (headers.Count == 1)
                {
                    lstFilter.ExpandGroup(0);
                }
            }
            catch (Exception ex)
            {
                Helpers.DialogHelper.ShowErrorDialog(this, this, ex, "FilterActivity.syncData");
            }
        }
    }
}
