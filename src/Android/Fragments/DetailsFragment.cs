/*
 * Shows product or recipe details in a pager the user cannot swipe, moved one page at a time
 * through ShowProductDetail. The caller sets the public fields (items, recipe model, detail type
 * and start position) before the view is created, since initControls picks the adapter from the
 * detail type and opens on the start position. Moving past either end plays a spring animation
 * instead of changing page, and each real move logs an analytics event for the target item. The
 * other two public methods reach the product fragment on the current page to forward a touch check
 * or refresh its cart data.
 */
using System;
using System.Collections.ObjectModel;

using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Store;
using Android.Content.Res;
using Android.Provider;
using Android.Views.Animations;
using AndroidX.ViewPager.Widget;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class DetailsFragment : BaseFragment
    {
        /// <summary>
        /// Public fields set by the caller; _currentHolderPosition is the page index that
        /// ShowProductDetail changes and then pushes to the pager.
        /// </summary>
        public ObservableCollection<ProductItemHolder> _ocProductItemHolder;
        public RecipeCatalogViewModel _recipeCatalogViewModel;
        public ProductDetailType _productDetailType;
        public int _currentHolderPosition;

        NonSwipeableViewPager detailPager;
        Animation spring_right;
        Animation spring_left;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_details, container, false);
            initControls(view);

            return view;
        }

        void initControls(View view)
        {
            try
            {
                detailPager = view.FindViewById<NonSwipeableViewPager>(Resource.Id.detailPager);
                // A detail type other than Catalog or Recipe leaves the pager with no adapter.
                if (_productDetailType == ProductDetailType.Catalog)
                {
                    ProductDetailAdapter detailAdapter = new ProductDetailAdapter(ParentActivity.SupportFragmentManager, _ocProductItemHolder, ParentActivity);
                    detailPager.Adapter = detailAdapter;
                }
                else if (_productDetailType == ProductDetailType.Recipe)
                {
                    RecipeDetailAdapter detailAdapter = new RecipeDetailAdapter(ParentActivity.SupportFragmentManager, _recipeCatalogViewModel);
                    detailPager.Adapter = detailAdapter;
                }

                detailPager.CurrentItem = _currentHolderPosition;

                spring_right = AnimationUtils.LoadAnimation(ParentActivity, Resource.Animation.anim_spring_right);
                spring_left = AnimationUtils.LoadAnimation(ParentActivity, Resource.Animation.anim_spring_left);
            }
            catch (System.Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DetailsFragment.initControls");
            }
        }

        public void ShowProductDetail(bool toNext)
        {
            try
            {
                // The banners are refreshed from the themed banner group on every call, including
                // calls that stop at an end.
                BannerViewModel.Instance.UpdateBanners(Custom.CustomThemes.Instance.Banners.BannersGroup);

                if (toNext)
                {
                    if (_productDetailType == ProductDetailType.Catalog)
                    {
                        if (_ocProductItemHolder != null && _ocProductItemHolder.Count > 0)
                        {
                            // Example: with 5 items and position 4, 4 >= 4 so the right spring
                            // plays and the position stays; at position 3 the event names item 4
                            // and the position becomes 4.
                            if (_currentHolderPosition >= _ocProductItemHolder.Count - 1)
                            {
                                detailPager.StartAnimation(spring_right);
                                return;
                            }
                            else
                                AnalyticsHelper.Instance.TrackProductDetailsView(_ocProductItemHolder[_currentHolderPosition + 1].Item.Catalog.Name);
                        }
                    }
                    else if (_productDetailType == ProductDetailType.Recipe)
                    {
                        if (_recipeCatalogViewModel.RecipeProducts != null && _recipeCatalogViewModel.RecipeProducts.Count > 0)
                        {
                            if (_currentHolderPosition >= _recipeCatalogViewModel.RecipeProducts.Count - 1)
                            {
                                detailPager.StartAnimation(spring_right);
                                return;
                            }
                            else
                                AnalyticsHelper.Instance.TrackRecipeDetailsClick(_recipeCatalogViewModel.RecipeProducts[_currentHolderPosition + 1].Item.Catalog.Title);
                        }
                    }

                    ++_currentHolderPosition;
                }
                else
                {
                    // Going back stops at page 0 for both types, before either list is looked at.
                    if (_currentHolderPosition <= 0)
                    {
                        detailPager.StartAnimation(spring_left);
                        return;
                    }
                    else if (_productDetailType == ProductDetailType.Catalog)
                    {
                        if (_ocProductItemHolder != null && _ocProductItemHolder.Count > 0)
                            AnalyticsHelper.Instance.TrackProductDetailsView(_ocProductItemHolder[_currentHolderPosition - 1].Item.Catalog.Name);
                    }
                    else if (_productDetailType == ProductDetailType.Recipe)
                    {
                        if (_recipeCatalogViewModel.RecipeProducts != null && _recipeCatalogViewModel.RecipeProducts.Count > 0)
                            AnalyticsHelper.Instance.TrackRecipeDetailsClick(_recipeCatalogViewModel.RecipeProducts[_currentHolderPosition - 1].Item.Catalog.Title);
                    }

                    --_currentHolderPosition;
                }

                // The page is set in a runnable posted to the current thread's message loop, so
                // the pager moves after this method returns.
                new Handler().Post(new Java.Lang.Runnable(() => { detailPager.CurrentItem = _currentHolderPosition; }));
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DetailsFragment.ShowProductDetail");
            }
        }

        /// <summary>
        /// Only catalog details forward the check: InstantiateItem for the current index returns
        /// that page's fragment, cast to ProductDetailFragment. Recipes, a missing adapter or a
        /// Java exception give false.
        /// </summary>
        public bool CheckSellersScrolling(MotionEvent ev)
        {
            try
            {
                if (_productDetailType == ProductDetailType.Catalog)
                {
                    if (detailPager != null && detailPager.Adapter != null)
                    {
                        var frag_product = detailPager.Adapter.InstantiateItem(detailPager, detailPager.CurrentItem);
                        if (frag_product != null)
                            return ((ProductDetailFragment)frag_product).CheckSellersScrolling(ev);
                    }
                }
            }
            catch (Java.Lang.Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Uses the same current-page lookup as CheckSellersScrolling to have the visible catalog
        /// page reload its cart data; recipe pages are left alone.
        /// </summary>
        public void UpdateProductDetailWithCart()
        {
            try
            {
                if (_productDetailType == ProductDetailType.Catalog)
                {
                    if (detailPager != null && detailPager.Adapter != null)
                    {
                        var frag_product = detailPager.Adapter.InstantiateItem(detailPager, detailPager.CurrentItem);
                        if (frag_product != null)
                            ((ProductDetailFragment)frag_product).SyncCartData();
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DetailsFragment.UpdateProductDetailWithCart");
            }
        }
    }
}
