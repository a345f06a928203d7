using System;
using System.Collections.Generic;
using System.Linq;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Services.UrlParser
{
    /// <summary>
    /// Reads a banner link into catalog filter parameters. The link's path (a full URL or a
    /// relative one) is read as name/id pairs, each id filtered within the category before it:
    /// c category, b brand, s specification option, p product, r recipe, i ingredient, circular,
    /// deli-menu; the words specials, favorites, recipes and a bare deli-menu stand alone. So
    /// "c/3/b/12" is brand 12 within category 3. A link with any other part leads outside the
    /// catalog and gives no parameters.
    /// </summary>
    public class UrlParser
    {
        static readonly Dictionary<string, EAFParameterType> IdParts = new Dictionary<string, EAFParameterType>(StringComparer.OrdinalIgnoreCase)
        {
            { "c", EAFParameterType.Category },
            { "b", EAFParameterType.Brand },
            { "s", EAFParameterType.SpecificationAttribute },
            { "p", EAFParameterType.Product },
            { "r", EAFParameterType.Recipe },
            { "i", EAFParameterType.Ingredient },
            { "circular", EAFParameterType.Circular },
            { "deli-menu", EAFParameterType.DeliMenu }
        };

        public List<AFParameterModel> FilterParams { get; }

        public AjaxFilterParameters AjaxFilterParameters => new AjaxFilterParameters(FilterParams.Select(x => new AjaxFilterParameterModel { FilterType = x.FilterType, Value1 = x.Value1, Value2 = x.Value2, categoryId = x.categoryId }));

        public UrlParser(string href)
        {
            FilterParams = new List<AFParameterModel>();
            if (string.IsNullOrWhiteSpace(href))
            {
                return;
            }

            var path = Uri.TryCreate(href, UriKind.Absolute, out var uri) ? uri.AbsolutePath : href.Split('?', '#')[0];
            var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var categoryId = 0;

            for (var i = 0; i < parts.Length; i++)
            {
                var part = parts[i].ToLowerInvariant();
                if (IdParts.TryGetValue(part, out var type) && i + 1 < parts.Length && int.TryParse(parts[i + 1], out var id))
                {
                    FilterParams.Add(new AFParameterModel { Type = type, Value1 = id, categoryId = categoryId });
                    if (type == EAFParameterType.Category)
                    {
                        categoryId = id;
                    }
                    i++;
                }
                else if (part == "specials" || part == "favorites")
                {
                    FilterParams.Add(new AFParameterModel { Type = EAFParameterType.Filter, Value1 = part == "specials" ? 1 : 2, categoryId = categoryId });
                }
                else if (part == "recipes")
                {
                    FilterParams.Add(new AFParameterModel { FilterType = (int)AjaxFilterParameterType.RecipeCatalog, categoryId = 0 });
                }
                else if (part == "deli-menu")
                {
                    FilterParams.Add(new AFParameterModel { Type = EAFParameterType.DeliMenuList, categoryId = 0 });
                }
                else
                {
                    FilterParams.Clear();
                    return;
                }
            }
        }

        /// <summary>
        /// One holder per parameter of the link, in link order, carrying the item the server
        /// resolved for it. Categories, brands and specification options the server did not
        /// resolve are left out; other parameters carry a titled selection item.
        /// </summary>
        public IEnumerable<AjaxFilterItemHolder> GetAjaxFilterItemHolders(AFParramsModel model)
        {
            var holders = new List<AjaxFilterItemHolder>();
            foreach (var filter in FilterParams)
            {
                var parameter = new AjaxFilterParameterModel { FilterType = filter.FilterType, Value1 = filter.Value1, Value2 = filter.Value2, categoryId = filter.categoryId };
                switch (filter.Type)
                {
                    case EAFParameterType.Category:
                        var category = model.Categories?.FirstOrDefault(x => x.CategoryId == filter.Value1 || x.Id == filter.Value1);
                        if (category != null)
                        {
                            parameter.categoryId = category.ParentCategoryId;
                            holders.Add(new CategoryItemHolder(parameter, new CategoryListItemModel { Id = filter.Value1, pId = category.ParentCategoryId, N = category.Title, nU = category.Url }));
                        }
                        break;
                    case EAFParameterType.Brand:
                        var brand = model.Brands?.FirstOrDefault(x => x.BrandId == filter.Value1);
                        if (brand != null)
                        {
                            holders.Add(new BrandItemHolder(parameter, brand));
                        }
                        break;
                    case EAFParameterType.SpecificationAttribute:
                        var option = model.SpecificationAttributeOptions?.FirstOrDefault(x => x.SPAOptionId == filter.Value1);
                        if (option != null)
                        {
                            holders.Add(new SpecialAttributeItemHolder(parameter, option));
                        }
                        break;
                    default:
                        holders.Add(new AjaxFilterItemHolder(parameter, new SelectedCategoryItem { Value = filter.Value1.ToString(), Text = GetTitle(parameter), Selected = true, Type = parameter.Type }));
                        break;
                }
            }
            return holders;
        }

        static string GetTitle(AjaxFilterParameterModel parameter)
        {
            switch (parameter.Type)
            {
                case AjaxFilterParameterType.Filter:
                    return parameter.Value1 == 1 ? "Specials" : "Favorites";
                case AjaxFilterParameterType.RecipeCatalog:
                    return "Recipes";
                default:
                    return string.Empty;
            }
        }
    }
}
