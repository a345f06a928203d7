/*
 * Shows a horizontal strip of shoppable recipes from ShoppableRecipeViewModel, with a styled title
 * that is hidden when the list is empty. A tap on a recipe item opens the recipe detail in
 * MainActivity over the full recipe list and records a product-details analytics view. When
 * MainActivity's catalog fragment has a recipe product view model, the tap also adds a fixed
 * recipe-catalog filter and asks that model to reload. Errors in setup or in the tap handler are
 * shown in an error dialog rather than thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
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
    public class ShoppableRecipeFragment : BaseFragment
    {
        private AndroidX.RecyclerView.Widget.RecyclerView recShoppableRecipe;
        private AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager lmShoppableRecipe;

        private TextView txtRecipeTitle;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_shoppablerecipe, container, false);

            initControls(view);

            return view;
        }

        private void initControls(View view)
        {
            try
            {
                recShoppableRecipe = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.rec_shoppable_recipe);
                // Horizontal and not reversed, so items run left to right in a single row.
                lmShoppableRecipe = new AndroidX.RecyclerView.Widget.LinearLayoutManager(this.ParentActivity, AndroidX.RecyclerView.Widget.LinearLayoutManager.Horizontal, false);
                recShoppableRecipe.SetLayoutManager(lmShoppableRecipe);
                recShoppableRecipe.HasFixedSize = true;
                // With this off, the list does not take part in nested scrolling with an enclosing
                // scroll container.
                recShoppableRecipe.NestedScrollingEnabled = false;

                // The click handler reads holders back through adapter.GetHolders, so tap
                // positions are resolved against the adapter's list.
                ShoppableRecipeAdapter adapter = new ShoppableRecipeAdapter(ParentActivity, Resource.Layout.list_item_shoppablerecipe, ShoppableRecipeViewModel.Instance.GetShoppableRecipes());
                adapter.ItemClick += Recipe_ItemClick;
                recShoppableRecipe.SetAdapter(adapter);

                txtRecipeTitle = view.FindViewById<TextView>(Resource.Id.txt_recipe_title);
                AppCustomStyles.SetCatalogFragmentTitleStyle(ParentActivity, txtRecipeTitle, ShoppableRecipeViewModel.Instance.ShoppableRecipeTitle);
                // The view model is queried a second time just to decide whether the title shows;
                // a null or empty collection hides it.
                ObservableCollection<RecipeProductItemHolder> holders = ShoppableRecipeViewModel.Instance.GetShoppableRecipes();
                if (holders == null || holders.Count == 0)
                {
                    txtRecipeTitle.Visibility = ViewStates.Gone;
                }

                // A null color leaves the layout's own background in place.
                Color? shoppableRecipeControlColor = AppCustomStyles.GetShoppableRecipeFragmentBackgroundColor();
                if (shoppableRecipeControlColor != null)
                {
                    recShoppableRecipe.SetBackgroundColor(shoppableRecipeControlColor.Value);
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ShoppableRecipeFragment.initControls");
            }
        }

        private void Recipe_ItemClick(object sender, int position)
        {
            try
            {
                AjaxFilterItemHolder item = null;
                ShoppableRecipeAdapter adapter = (ShoppableRecipeAdapter)recShoppableRecipe.GetAdapter();
                ObservableCollection<RecipeProductItemHolder> holders = adapter.GetHolders();

                // Only the upper bound is checked; a position at or past the count leaves item
                // null, and the tap does nothing.
                if (position < holders.Count)
                {
                    item = holders[position];
                }

                // The holder is stored in an AjaxFilterItemHolder variable, so only items whose
                // parameter type is Recipe open the detail.
                if (item != null && item.Parameter.Type == AjaxFilterParameterType.Recipe)
                {
                    ((MainActivity)ParentActivity).OpenRecipeDetail(new RecipeCatalogViewModel { RecipeProducts = holders }, position);

                    // Analytics uses the catalog title only when the item really is a
                    // RecipeProductItemHolder.
                    RecipeProductItemHolder recipeItemHolder = item as RecipeProductItemHolder;
                    if (recipeItemHolder != null)
                    {
                        AnalyticsHelper.Instance.TrackProductDetailsView(recipeItemHolder.Item.Catalog.Title);
                    }


                    // The catalog refresh is skipped when the catalog fragment or its recipe
                    // product view model does not exist yet.
                    if (((MainActivity)ParentActivity)._catalogFragment != null)
                    {
                        if (((MainActivity)ParentActivity)._catalogFragment._recipeProductCatalogViewModel != null)
                        {
                            // The filter asks for RecipeCatalog with Value1 1 and categoryId 0,
                            // shown under the label "Recipes" with value "1".
                            AjaxFilterParameterModel parameter = new AjaxFilterParameterModel()
                            {
                                Type = AjaxFilterParameterType.RecipeCatalog,
                                Value1 = 1,
                                categoryId = 0
                            };

                            SelectedCategoryItem selectedCategory = new SelectedCategoryItem()
                            {
                                Text = "Recipes",
                                Value = "1"
                            };


                            ((MainActivity)ParentActivity)._catalogFragment.AddRecipeParameter(new AjaxFilterItemHolder(parameter, selectedCategory));

                            ((MainActivity)ParentActivity)._catalogFragment._recipeProductCatalogViewModel.UpdateData(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ShoppableRecipeFragment.Recipe_ItemClick");
            }
        }
    }
}
