/*
 * Shared loader for the shoppable-recipe list shown in the carousel at location
 * "HomePageCarousel3". GetShoppableRecipes loads on first use by blocking on LoadRecipesAsync.
 * That method reads the first carousel's Data as a JSON list of recipes, makes the picture paths
 * absolute and maps each recipe into a RecipeProductItemHolder. Any failure is swallowed and
 * leaves the list as it was.
 */
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QUARENEX.Mobiles.Helpers;

namespace QUARENEX.Mobiles.Models
{
    public class ShoppableRecipeViewModel
    {
        /// <summary>
        /// Carousel location key sent to the server.
        /// </summary>
        private string shoppableRecipeLocation = "HomePageCarousel3";
        private static ShoppableRecipeViewModel _instance;
        private ObservableCollection<RecipeProductItemHolder> _shoppableRecipeProducts;
        public event EventHandler OnShoppableRecipeListUpdated;

        public static ShoppableRecipeViewModel Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ShoppableRecipeViewModel();
                return _instance;
            }
        }

        /// <summary>
        /// Read-only; stays null until a load produces a list.
        /// </summary>
        public ObservableCollection<RecipeProductItemHolder> ShoppableRecipeProducts
        {
            get { return _shoppableRecipeProducts; }
        }

       
        public string ShoppableRecipeTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Loads only while the list is null, so a load that failed or returned nothing is tried
        /// again on the next call.
        /// </summary>
        public ObservableCollection<RecipeProductItemHolder> GetShoppableRecipes()
        {
            if (_shoppableRecipeProducts == null)
            {
                loadRecipes();
            }
            return _shoppableRecipeProducts;
        }

        /// <summary>
        /// Runs the async load on the thread pool and blocks the calling thread with Wait until it
        /// completes; LoadRecipesAsync catches its own exceptions.
        /// </summary>
        private void loadRecipes()
        {
            Task task = Task.Run(async () => { await LoadRecipesAsync(); });
            task.Wait();
        }

        public async Task LoadRecipesAsync()
        {
            try
            {
                var result = await StoreClient.Instance.GetShoppableRecipes(shoppableRecipeLocation);
                // Only the first carousel is used. The title is set to fixed text whenever at
                // least one carousel returns, even if its Data is empty.
                if (result != null && result.Carousels != null && result.Carousels.Count > 0)
                {
                    var recipeCarousel = result.Carousels[0];
                    ShoppableRecipeTitle = "Shoppable Recipes";
                    if (!string.IsNullOrEmpty(recipeCarousel.Data))
                    {
                        var heroes = JsonHelper.Deserialize<List<sRM>>(recipeCarousel.Data);
                        if (heroes != null)
                        {
                            // The field is assigned only after every recipe has mapped, so an
                            // exception in the mapping leaves the previous list unchanged.
                            _shoppableRecipeProducts = new ObservableCollection<RecipeProductItemHolder>(heroes.Select<sRM, RecipeProductItemHolder>(x => {
                                // The "http" test is case-sensitive here. A relative path gets
                                // PictureURLTemplate as a prefix, or the ImageCdnUrl from
                                // WorkContext when the template is empty.
                                if (!x.iU.Contains("http"))
                                {
                                    if (!string.IsNullOrEmpty(recipeCarousel.PictureURLTemplate))
                                    {
                                        x.iU = Path.Combine(recipeCarousel.PictureURLTemplate, x.iU);
                                    }
                                    else
                                    {
                                        x.iU = Path.Combine(WorkContext.Instance.ImageCdnUrl, x.iU);
                                    }
                                }

                                RecipeListItemModel recipe = ExpressMapper.Mapper.Map<sRM, RecipeListItemModel>(x);

                                // The holder's filter parameter is of type Recipe, with the recipe
                                // Id cast to int as Value1.
                                return new RecipeProductItemHolder(new AjaxFilterParameterModel { Type = AjaxFilterParameterType.Recipe, Value1 = (int)x.Id, categoryId = 0 } , new RecipeProductViewModel(recipe));

                            })
                            );
                        }
                    }
                }
      
            }
            catch (Exception e)
            {

            }
        }

    }
}
