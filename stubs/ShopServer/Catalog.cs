// Stand-in for the store's web service (catalog, filters, search, recipes, menus, banners and content pages).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ShopServer
{
    public partial class Shop
    {
        /// <summary>The filter parameters of one catalog request (JSON array of {FilterType, Value1, Value2, categoryId}) plus q and filterMode.</summary>
        class Filter
        {
            public int? Category, Product, Recipe, Ingredient, DeliMenu;
            public List<int> Brands = new(), Options = new();
            public bool Specials, Favorites, Passover;
            public decimal? PriceFrom, PriceTo;
            public string Search;
            public bool Narrowed => Brands.Count > 0 || Options.Count > 0 || Specials || Favorites || Product != null || Recipe != null || Ingredient != null
                || DeliMenu != null || PriceFrom != null || !string.IsNullOrWhiteSpace(Search);
        }

        Filter ReadFilter(Req r)
        {
            var f = new Filter { Search = r["q"], Passover = r["filterMode"] == "000001" };
            foreach (var p in (r.Json as JArray) ?? new JArray())
            {
                var v1 = Int(p, "Value1");
                switch (Int(p, "FilterType", Int(p, "Type", -99)))
                {
                    case 0: f.Category = v1; break;
                    case 1: f.Brands.Add(v1); break;
                    case 2: f.PriceFrom = v1; f.PriceTo = Int(p, "Value2", int.MaxValue); break;
                    case 4: f.Options.Add(v1); break;
                    case 5: f.Product = v1; break;
                    case 6: if (v1 == 1) f.Specials = true; else if (v1 == 2) f.Favorites = true; break;
                    case 8: f.Recipe = v1; break;
                    case 9: f.Ingredient = v1; break;
                    case 10: case 11: f.DeliMenu = v1; break;
                }
            }
            return f;
        }

        bool Matches(Product p, string search)
        {
            if (string.IsNullOrWhiteSpace(search)) return true;
            var text = $"{p.Name} {p.Description} {S.Brands.FirstOrDefault(b => b.Id == p.BrandId)?.Name} {_st.Category(p.CategoryId)?.Name} {p.Sku}";
            return search.Split(' ', StringSplitOptions.RemoveEmptyEntries).All(w => text.Contains(w, StringComparison.OrdinalIgnoreCase));
        }

        IEnumerable<Product> Products(Req r, Filter f, bool skipBrands = false, bool skipOptions = false)
        {
            IEnumerable<int> only = null;
            if (f.Recipe != null) only = S.Recipes.Where(x => x.Id == f.Recipe).SelectMany(x => x.Ingredients).SelectMany(i => i.ProductIds);
            if (f.Ingredient != null) only = S.Recipes.SelectMany(x => x.Ingredients).Where(i => i.Id == f.Ingredient).SelectMany(i => i.ProductIds);
            if (f.DeliMenu != null) only = S.DeliMenus.Where(m => m.Id == f.DeliMenu || m.Sections.Any(s => s.Id == f.DeliMenu)).SelectMany(m => m.Sections).SelectMany(s => s.ProductIds);
            var set = only?.ToHashSet();
            var optionGroups = f.Options.GroupBy(o => S.SpecAttributes.FirstOrDefault(a => a.Options.Any(x => x.Id == o))?.Id ?? 0).ToList();
            return S.Products.Where(p =>
                (set == null || set.Contains(p.Id)) && _st.Carries(r.C, p) &&
                (f.Product == null || p.Id == f.Product) &&
                (f.Category == null || f.Category == 0 || _st.InCategory(p, f.Category.Value)) &&
                (skipBrands || f.Brands.Count == 0 || f.Brands.Contains(p.BrandId)) &&
                (skipOptions || optionGroups.All(g => g.Any(o => p.Options.Contains(o)))) &&
                (f.PriceFrom == null || (p.UnitPrice >= f.PriceFrom && p.UnitPrice <= f.PriceTo)) &&
                (!f.Specials || p.SpecialPrice.HasValue) &&
                (!f.Favorites || r.C.Favorites.Contains(p.Id)) &&
                (!f.Passover || p.Passover) &&
                Matches(p, f.Search));
        }

        object Spm(Req r, Product p)
        {
            var inCart = r.C.Cart.Where(l => l.ProductId == p.Id).Sum(l => l.Qty);
            var special = p.SpecialPrice.HasValue;
            return new
            {
                p.Id, p.SPId, N = p.Name, D = p.Description, nU = $"p/{p.Id}", iU = p.Picture ?? "", riU = special ? "images/ribbons/special.png" : null, riD = special ? "special" : null,
                iS = p.Stock > 0 ? 1 : 0, P = Money(p.UnitPrice), O = special ? Money(p.Price) : p.OldPrice.HasValue ? Money(p.OldPrice.Value) : null,
                iW = p.ByWeight, SP = special, CQ = inCart > 0 ? inCart : (int?)null, hPO = p.Attributes.Count > 0, COTM = p.CutoffHours > 0 ? p.CutoffHours : (int?)null,
                SPR = special ? 1 : 0, P_v = p.UnitPrice, O_v = special ? p.Price : p.OldPrice, CN = _st.Category(p.CategoryId)?.Name, CC = p.CaseQty > 0 ? p.CaseQty : (int?)null,
                StcQ = p.Stock, Active = p.Stock > 0
            };
        }

        object Scm(Category c, int selected = 0) => new
        {
            c.Id, pId = c.ParentId, N = c.Name, tI = c.Name, aT = c.Name, D = c.Description, nU = c.Url ?? $"c/{c.Id}", iU = c.Picture, iS = c.Id == selected ? 1 : 0
        };

        object TreeItem(Category c) => new
        {
            c.Id, pId = c.ParentId, N = c.Name, tI = c.Name, aT = c.Name, D = c.Description, nU = c.Url ?? $"c/{c.Id}", iU = c.Picture,
            List = _st.Children(c.Id).Select(TreeItem).ToList()
        };

        object AfCategory(Category c, int selected) => new
        {
            c.Id, CategoryId = c.Id, Title = c.Name, IsSelected = c.Id == selected, Url = $"c/{c.Id}", HasSubCategories = _st.Children(c.Id).Any(),
            SeName = c.Name.ToLowerInvariant().Replace(' ', '-'), ParentCategoryId = c.ParentId
        };

        object Srm(Recipe x) => new { x.Id, N = x.Title, sR = x.Servings, cTM = x.CookingTime, x.Popularity, iU = x.Picture, Dr = x.Description };

        object Nav(object id, string title, string type, string picture = null, bool selected = false) => new { Id = id?.ToString(), Title = title, Type = type, PictureUrl = picture, IsSelected = selected };

        object Banners(string group, int count) => new
        {
            imageBanners = S.Banners.Where(b => string.Equals(b.Group, group, StringComparison.OrdinalIgnoreCase)).Take(count <= 0 ? int.MaxValue : count).Select((b, i) => new
            {
                b.Id, b.ImageUrl, b.TargetHref, StartDate = DateTime.Today.AddDays(-7), Priority = i,
                BannerGroupId = 1, IsActive = true, StoreId = 1
            }).ToList(),
            bannerGroup = new { Id = 1, Name = group, Priority = 0, IsActive = true, BannerWith = 1080f, BannerHeight = 400f }
        };

        /// <summary>Whether the customer's slot, if one is chosen, starts at least cutoffHours from now.</summary>
        bool InTimeFor(Customer c, int cutoffHours) => !_st.HasSlot(c) || _st.SlotTimes(c.Week, c.Day, c.SlotId).from >= DateTime.Now.AddHours(cutoffHours);

        /// <summary>The first open delivery slot that starts at or after the given time, as "Monday 12/15 9am-12pm".</summary>
        string FirstSlotFrom(DateTime earliest) => (from w in Enumerable.Range(0, 3) from d in Enumerable.Range(0, 7) from t in S.TimeSlots
            let start = _st.SlotTimes(w, d, t.Id).Item1 where start >= earliest && _st.SlotOpen(w, d, t.Id) orderby start
            select $"{start.ToString("dddd M/d", Inv)} {SlotLabel(t.Id)}").FirstOrDefault();

        void CatalogRoutes()
        {
            On("GET", "AjaxFilter/GetCategoryTreeJSON", r => _st.Children(0).Select(TreeItem).ToList());

            On("POST", "AjaxFilter/JsonProductsList", r =>
            {
                var f = ReadFilter(r);
                var cat = f.Category is > 0 ? _st.Category(f.Category.Value) : null;
                var children = _st.Children(cat?.Id ?? 0).Where(c => !f.Passover || S.Products.Any(p => p.Passover && _st.InCategory(p, c.Id))).ToList();
                var hasChild = children.Count > 0 && !f.Narrowed;
                var cutoff = hasChild ? 0 : Products(r, f).Select(p => p.CutoffHours).DefaultIfEmpty().Max();
                var all = hasChild ? new List<Product>() : Products(r, f).ToList();
                // A scanned code is a product's barcode (its SKU): an exact match, which is left out, and "out of stock", when none is in stock.
                var scanned = r["isScanned"] == "True";
                if (scanned) all.RemoveAll(p => !string.Equals(p.Sku, f.Search, StringComparison.OrdinalIgnoreCase));
                var outOfStock = all.Count > 0 && all.All(p => p.Stock <= 0);
                if (scanned) all.RemoveAll(p => p.Stock <= 0);
                int pageNumber = r.Int("pageNumber", -1), pageSize = r.Int("pageSize", S.PageSize);
                var page = pageNumber < 0 ? all : all.Skip(pageNumber * pageSize).Take(pageSize).ToList();
                return new
                {
                    parentCategory = cat == null ? null : Scm(cat, cat.Id),
                    hasChild,
                    subCategories = children.Select(c => Scm(c)).ToList(),
                    productsList = (object)null,
                    productsJson = hasChild ? null : JsonConvert.SerializeObject(page.Select(p => Spm(r, p))),
                    TImgUrl = r.BaseUrl,
                    TUrl = r.BaseUrl,
                    pager = new { PageSize = pageNumber < 0 ? all.Count : pageSize, PageNumber = Math.Max(pageNumber, 0), LastIndex = pageNumber < 0 || all.Count == 0 ? 0 : (all.Count - 1) / pageSize },
                    orderby = 0,
                    search = f.Search,
                    mode = r["filterMode"],
                    CCI = CartItems(r.C),
                    isOutOfStock = outOfStock,
                    CurrentCutoffTime = cutoff,
                    DeliveryOnSet = _st.HasSlot(r.C),
                    CutoffTimeEnough = InTimeFor(r.C, cutoff),
                    MaxAvailableTime = cutoff > 0 ? FirstSlotFrom(DateTime.Now.AddHours(cutoff)) : null
                };
            });

            On("POST", "AjaxFilter/CategoriesJSON", r =>
            {
                var f = ReadFilter(r);
                var cat = f.Category is > 0 ? _st.Category(f.Category.Value) : null;
                List<Category> list;
                if (!string.IsNullOrWhiteSpace(f.Search) || f.Specials || f.Favorites || f.Passover)
                {
                    // categories holding the matching products, one level below the current one
                    var ids = Products(r, new Filter { Search = f.Search, Specials = f.Specials, Favorites = f.Favorites, Passover = f.Passover, Category = f.Category }).Select(p => p.CategoryId).ToHashSet();
                    list = _st.Children(cat?.Id ?? 0).Where(c => S.Categories.Any(x => ids.Contains(x.Id) && _st.Path(x.Id).Contains(c))).ToList();
                }
                else
                {
                    list = _st.Children(cat?.Id ?? 0).ToList();
                }
                var selected = cat?.Id ?? 0;
                return new
                {
                    Model = new
                    {
                        parentCategoryId = cat?.ParentId ?? 0, parentSuportMultiselect = 0, ParentCategoryTitle = cat?.Name ?? "Home",
                        BreadCrumbs = new[] { new Category { Name = "Home" } }.Concat(cat == null ? new List<Category>() : _st.Path(cat.Id)).Select(c => AfCategory(c, selected)).ToList(),
                        Selected = cat == null ? new List<object>() : new List<object> { AfCategory(cat, selected) },
                        List = list.Select(c => AfCategory(c, selected)).ToList(),
                        ScrollItemsNumber = 10, IsSpecials = f.Specials
                    },
                    IsSearchPage = !string.IsNullOrWhiteSpace(f.Search), Templates = new { holder = "", item = "", bc_item = "" }
                };
            });

            On("POST", "AjaxFilter/BrandsJSON", r =>
            {
                var f = ReadFilter(r);
                var list = Products(r, f, skipBrands: true).GroupBy(p => p.BrandId).Select(g => (brand: S.Brands.FirstOrDefault(b => b.Id == g.Key), count: g.Count()))
                    .Where(x => x.brand != null).OrderBy(x => x.brand.Name)
                    .Select(x => new { BrandId = x.brand.Id, Title = x.brand.Name, IsSelected = f.Brands.Contains(x.brand.Id), Count = x.count, Url = $"b/{x.brand.Id}" }).ToList();
                return new { Model = new { ScrollItemsNumber = 10, List = list }, Templates = new { holder = "", item = "" }, HasSelected = list.Any(x => x.IsSelected) };
            });

            On("POST", "AjaxFilter/SpecificationAttributesJSON", r =>
            {
                var f = ReadFilter(r);
                var products = Products(r, f, skipOptions: true).ToList();
                var list = S.SpecAttributes.Select(a => new
                {
                    SpecificationAttributeId = a.Id, SpecificationAttributeName = a.Name,
                    List = a.Options.Where(o => products.Any(p => p.Options.Contains(o.Id)))
                        .Select(o => new { SPAOptionId = o.Id, SPAOptionTitle = o.Name, Selected = f.Options.Contains(o.Id), Url = $"s/{o.Id}" }).ToList()
                }).Where(a => a.List.Count > 0).ToList();
                return new { Model = new { List = list }, Templates = new { holder = "", container = "", item = "" }, HasSelected = f.Options.Count > 0 };
            });

            On("POST", "AjaxFilter/ParamsListJSON", r =>
            {
                // Resolves the categories, brands and specification options that the parameters of a banner link name.
                var ps = ((r.Json as JArray) ?? new JArray()).Select(p => (type: Int(p, "FilterType", Int(p, "Type")), v1: Int(p, "Value1"))).ToList();
                var categories = ps.Where(p => p.type == 0).Select(p => _st.Category(p.v1)).Where(c => c != null)
                    .Select(c => new { c.Id, CategoryId = c.Id, Title = c.Name, Url = $"c/{c.Id}", ParentCategoryId = c.ParentId, HasSubCategories = S.Categories.Any(x => x.ParentId == c.Id) });
                var brands = ps.Where(p => p.type == 1).Select(p => S.Brands.FirstOrDefault(b => b.Id == p.v1)).Where(b => b != null)
                    .Select(b => new { BrandId = b.Id, Title = b.Name, IsSelected = true, Url = $"b/{b.Id}" });
                var options = ps.Where(p => p.type == 4).Select(p => S.SpecAttributes.SelectMany(a => a.Options).FirstOrDefault(o => o.Id == p.v1)).Where(o => o != null)
                    .Select(o => new { SPAOptionId = o.Id, SPAOptionTitle = o.Name, Selected = true, Url = $"s/{o.Id}" });
                return new { Categories = categories.ToList(), Brands = brands.ToList(), SpecificationAttributeOptions = options.ToList() };
            });

            On("POST", "AjaxFilter/ProductDetailsJSON", r =>
            {
                var f = ReadFilter(r);
                var p = f.Product != null ? _st.Product(f.Product.Value) : null;
                if (p == null) return Fail("Product not found.");
                return Ok(new
                {
                    ProductTemplate = p.Attributes.Count > 0 ? 6 : p.CaseQty > 0 ? 4 : p.ByWeight ? 3 : 1,
                    ProductVariantModels = new[]
                    {
                        new
                        {
                            ProductVariantAttributes = p.Attributes.Select(a => new { a.Name, Values = a.Values.Select(v => new { v.Name, PriceAdjustmentValue = v.PriceAdjustment }).ToList() }).ToList()
                        }
                    }
                });
            });

            On("GET", "Catalog/SearchTermAutoComplete", r =>
            {
                var term = r["term"] ?? "";
                var found = term.Trim().Length < 2 ? new List<Product>() : Products(r, new Filter { Search = term, Passover = r["filterMode"] == "000001" }).ToList();
                return new
                {
                    productsCount = found.Count, productsJson = JsonConvert.SerializeObject(found.Take(8).Select(p => Spm(r, p))),
                    TImgUrl = r.BaseUrl, TUrl = r.BaseUrl, SeeAllText = $"See all {found.Count} results", SeeAllQuery = term
                };
            });

            On("POST", "CarouselData/ByLocations", r =>
            {
                var recipes = Str(r.Json, "locationType") == "1";
                var passover = Str(r.Json, "filterMode") == "000001";
                var sold = _st.Orders.SelectMany(o => o.Items).GroupBy(i => i.ProductId).ToDictionary(g => g.Key, g => g.Sum(i => i.Qty));
                var data = recipes
                    ? JsonConvert.SerializeObject(S.Recipes.OrderByDescending(x => x.Popularity).Select(Srm))
                    : JsonConvert.SerializeObject(S.Products.Where(p => p.Stock > 0 && (!passover || p.Passover) && _st.Carries(r.C, p)).OrderByDescending(p => sold.GetValueOrDefault(p.Id)).ThenByDescending(p => p.SpecialPrice.HasValue).ThenBy(p => p.Id).Take(10).Select(p => Spm(r, p)));
                var carousels = (G(r.Json, "locations") as JArray ?? new JArray()).Select(l => Str(l, "locationName")).Select(name => new
                {
                    Title = recipes ? "Shoppable recipes" : "Best sellers", LocationName = name, Data = data,
                    CarouselType = recipes ? "Recipe" : "Product", DataType = recipes ? "sRM" : "sPM", PictureURLTemplate = r.BaseUrl,
                    DisplayItemsNumber = 4, LoadPagesNumber = 1, PreloadPagesNumber = 1, ScrollItemsNumber = 1
                }).ToList();
                return new { Carousels = carousels };
            });

            On("POST", "Catalog/BannersJSON", r => Banners(r["bannerGroup"], r.Int("bannersCount")));
            On("GET", "Catalog/GroupSliderImagesJson", r => new { model = Banners(r["groupName"], 0) });

            On("GET", "faqservice/getfaqmodel", r => Ok(S.Faq));

            On("GET", "DeliMenu/MenuListJSON", r => Ok(S.DeliMenus.Select(DeliMenuJson).ToList()));
            On("POST", "RecipesService/Recipes/GetByNavigationContext", r =>
            {
                long? categoryId = long.TryParse(r["CategoryId"], out var c) ? c : null, recipeId = long.TryParse(r["RecipeId"], out var rid) ? rid : null, chefId = long.TryParse(r["ChefId"], out var ch) ? ch : null;
                var search = r["SearchString"];
                var recipes = S.Recipes.Where(x => (recipeId == null || x.Id == recipeId) && (categoryId == null || categoryId == 0 || x.CategoryId == categoryId) && (chefId == null || x.ChefId == chefId)
                    && (string.IsNullOrWhiteSpace(search) || $"{x.Title} {x.Description} {string.Join(' ', x.Ingredients.Select(i => i.Name))}".Contains(search.Trim(), StringComparison.OrdinalIgnoreCase)))
                    .OrderByDescending(x => x.Popularity).ToList();
                var detail = recipeId != null ? recipes.FirstOrDefault() : null;
                var crumbs = new List<object> { Nav(0, "Recipes", "CategoryId") };
                var category = S.RecipeCategories.FirstOrDefault(x => x.Id == (detail?.CategoryId ?? categoryId));
                if (category != null) crumbs.Add(Nav(category.Id, category.Name, "CategoryId", category.Picture, detail == null));
                var chef = S.Chefs.FirstOrDefault(x => x.Id == chefId);
                if (chef != null) crumbs.Add(Nav(chef.Id, chef.Name, "ChefId", chef.Picture, true));
                if (!string.IsNullOrWhiteSpace(search)) crumbs.Add(Nav(search, search, "SearchString", null, true));
                if (detail != null) crumbs.Add(Nav(detail.Id, detail.Title, "RecipeId", detail.Picture, true));
                return Ok(new
                {
                    Categories = S.RecipeCategories.Select(x => new { x.Name, RecipeSubheader = x.Description, Title = x.Name, Id = (long)x.Id, PictureId = (long?)x.Id, PictureUrl = x.Picture, CategoryType = "Recipe", x.Description, IsActive = true }).ToList(),
                    Recipes = recipes.Select(x => new { Id = (long)x.Id, x.Title, x.Servings, CookingTimeInMinutes = x.CookingTime, x.Popularity, PictureUrl = x.Picture, x.Description }).ToList(),
                    Breadcrumbs = crumbs,
                    RecipeDetails = detail == null ? null : new
                    {
                        Id = (long)detail.Id, detail.Title, detail.Description, detail.Instructions, detail.Servings, CookingTimeInMinutes = detail.CookingTime, PictureUrl = detail.Picture,
                        Ingredients = new[] { new { Name = "Ingredients", Ingredients = detail.Ingredients.Select(i => new { Id = (long)i.Id, IngredientName = i.Name, ProductIds = i.ProductIds }).ToList() } }
                    },
                    Navigation = new { Parent = Nav(0, "Recipes", "CategoryId"), Items = S.RecipeCategories.Select(x => Nav(x.Id, x.Name, "CategoryId", x.Picture, x.Id == categoryId)).ToList() },
                    Pager = new { TotalPages = 1, PageIndex = 0, PageSize = Math.Max(12, recipes.Count) },
                    Chefs = new { Parent = Nav(0, "Chefs", "ChefId"), Items = S.Chefs.Select(x => Nav(x.Id, x.Name, "ChefId", x.Picture, x.Id == chefId)).ToList() },
                    Attributes = new object[0]
                });
            });

            On("POST", "RecipesService/Recipes/GetChefDetails", r =>
            {
                var chef = S.Chefs.FirstOrDefault(x => x.Id == r.Int("chefId"));
                return chef == null ? Fail("Chef not found.") : Ok(new { Chef = new { chef.Id, chef.Name, chef.Description, PictureUrl = chef.Picture } });
            });

            On("POST", "common/AboutUsJSON", r => Quoted((string)S.Pages["AboutUs"]));
            On("POST", "common/KashrusJSON", r => Quoted((string)S.Pages["Kashrus"]));
            On("POST", "topic/DeliveryJSON", r => Quoted((string)S.Pages["DeliveryInformation"]));
            On("POST", "ServiceArea/GetSpecialsMessage", r => Quoted(S.Products.Any(p => p.SpecialPrice.HasValue) ? (string)S.Pages["SpecialsMessage"] : (string)S.Pages["NoSpecialsMessage"]));
        }

        object DeliMenuJson(DeliMenuSeed m) => new
        {
            m.Id, PictureId = m.Id, StoreId = 1, m.Name, ValidFromUtc = DateTime.UtcNow.Date.AddDays(-1), ValidToUtc = DateTime.UtcNow.Date.AddDays(30), m.Description, IsEnabled = true,
            Rewrite = m.Name.ToLowerInvariant().Replace(' ', '-'), Url = $"delimenu/{m.Id}", PictureWidth = 600, PictureHeight = 400, PictureUrl = m.Picture,
            DateFromStr = DateTime.Today.AddDays(-1).ToString("MM/dd/yyyy", Inv), DateToStr = DateTime.Today.AddDays(30).ToString("MM/dd/yyyy", Inv)
        };
    }
}
