/*
 * Shows recipes as swipeable pages. The pager asks for the count and for a new page fragment per
 * position, and each fragment gets the holder at that position of the view model's RecipeProducts.
 * A page binds its picture, title, servings line and description at once. It then starts an
 * asynchronous step that fetches the recipe's details from StoreClient when they are not yet
 * loaded and fills the ingredient list. Tapping an ingredient hands the recipe holder and that
 * ingredient to MainActivity.ShowIngredient.
 */
using System;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Fragments;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Pager adapter with one recipe page per recipe of the view model; the list is read from the
    /// view model each time, not copied.
    /// </summary>
    public class RecipeDetailAdapter : FragmentStatePagerAdapter
    {
        private RecipeCatalogViewModel _recipeCatalogViewModel;

        public RecipeDetailAdapter(FragmentManager fm, RecipeCatalogViewModel recipeCatalogViewModel) : base(fm)
        {
            this._recipeCatalogViewModel = recipeCatalogViewModel;
        }

        /// <summary>
        /// A null view model or a null list counts as zero pages.
        /// </summary>
        public override int Count => this._recipeCatalogViewModel?.RecipeProducts?.Count ?? 0;

        public override Fragment GetItem(int position)
        {
            // The holder is set on the new fragment directly, as a field, not through fragment
            // arguments.
            return new RecipePageFragment { _recipeHolder = this._recipeCatalogViewModel.RecipeProducts[position] };
        }

        /// <summary>
        /// A recipe: picture, title, servings and cooking time, description, ingredients.
        /// </summary>
        class RecipePageFragment : BaseFragment
        {
            /// <summary>
            /// Set by GetItem before the fragment is shown; read in OnCreateView and again by each
            /// ingredient click.
            /// </summary>
            public RecipeProductItemHolder _recipeHolder;

            public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                base.OnCreateView(inflater, container, savedInstanceState);

                View view = inflater.Inflate(Resource.Layout.fragment_recipe_detail, container, false);
                try
                {
                    var recipe = _recipeHolder.Item.Catalog;
                    Glide.With(ParentActivity).Load(ImageHelper.GetImageUrl(recipe.PictureUrl))
                        .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder))
                        .Into(view.FindViewById<ImageView>(Resource.Id.imgRecipe));
                    view.FindViewById<TextView>(Resource.Id.txtTitle).TextFormatted = StringHelper.GetHtml(recipe.Title);
                    // For example, Servings 4 and CookingTimeInMinutes 30 give "Servings: 4, 30
                    // min".
                    view.FindViewById<TextView>(Resource.Id.txtServings).Text = $"Servings: {recipe.Servings}, {recipe.CookingTimeInMinutes} min";
                    view.FindViewById<TextView>(Resource.Id.txtDescription).TextFormatted = StringHelper.GetHtml(recipe.Description);
                    // Not awaited, so the view is returned right away and ingredient rows are
                    // added when the details arrive. This catch does not see failures after the
                    // first await; showIngredients catches those itself.
                    showIngredients(view);
                }
                catch (Exception ex)
                {
                    DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "RecipeDetailAdapter.OnCreateView");
                }
                return view;
            }

            /// <summary>
            /// The ingredients come with the recipe's details, asked for once per recipe; a tapped
            /// one shows its products in the catalog.
            /// </summary>
            async void showIngredients(View view)
            {
                try
                {
                    var recipe = _recipeHolder.Item;
                    if (!recipe.IsDetailsLoaded)
                    {
                        // A null response, or one without RecipeDetails, leaves Details unchanged,
                        // and the ingredients are still drawn from what the item already has.
                        var catalog = await StoreClient.Instance.GetRecipesAsync(RecipeId: recipe.Catalog.Id);
                        if (catalog?.RecipeDetails != null)
                        {
                            recipe.Details = catalog.RecipeDetails;
                        }
                    }
                    var layoutIngredients = view.FindViewById<LinearLayout>(Resource.Id.layoutIngredients);
                    // Each row is inflated without attaching, then added, in the order of
                    // recipe.Ingredients.
                    foreach (var ingredient in recipe.Ingredients)
                    {
                        var txtIngredient = (TextView)LayoutInflater.From(ParentActivity).Inflate(Resource.Layout.item_ingredient, layoutIngredients, false);
                        txtIngredient.Text = ingredient.Item.IngredientName;
                        // The foreach variable is fresh on each pass, so each click handler keeps
                        // its own ingredient; the activity must be a MainActivity for the cast.
                        txtIngredient.Click += (sender, e) => ((MainActivity)ParentActivity).ShowIngredient(_recipeHolder, ingredient);
                        layoutIngredients.AddView(txtIngredient);
                    }
                }
                catch (Exception ex)
                {
                    DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "RecipeDetailAdapter.showIngredients");
                }
            }
        }
    }
}
