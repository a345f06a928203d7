/*
 * Registers ExpressMapper maps from DTO types to the app's list item, navigation menu, product
 * details, customer and work context models, then compiles them. Configure is the single entry
 * point, and it wraps each pair in a MapExists check before registering it. One pair uses
 * RegisterCustom with a function that builds a filter parameter and calls back into Mapper.Map for
 * a menu item. The other pairs either bind source members by hand where the names differ, ignore
 * some destination members, or match members by name alone.
 */
using ExpressMapper;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using System;

namespace QUARENEX.Mobiles.Infrastructure
{
    /// <summary>
    /// The class holds no state of its own; every registration goes into ExpressMapper's global
    /// Mapper, so any later Mapper.Map call in the process can use these maps.
    /// </summary>
    public static class MapperConfiguration
    {
        /// <summary>
        /// Call this before mapping any of these pairs. A second call skips every pair that is
        /// already registered and then compiles again.
        /// </summary>
        public static void Configure()
        {
            // The source uses short member names that do not match the destination's, so each
            // destination member is bound to its source by hand; for example, CartQuantity is read
            // from CQ. The three ignored members get nothing from the source and keep the values
            // the destination object was created with.
            if (!Mapper.MapExists(
                typeof(sPM),
                typeof(ProductListItemModel)))
            {
                /// product
                Mapper.Register<sPM, ProductListItemModel>()
                    .Ignore(x => x.IsBusy)
                    .Ignore(x => x.ShowAddToCart)
                    .Ignore(x => x.ShowSelect)
                    .Member(x => x.CartQuantity, y => y.CQ)
                    .Member(x => x.Description, y => y.D)
                    .Member(x => x.HasProductOptions, y => y.hPO)
                    .Member(x => x.HasSpecialPrice, y => y.SP)
                    .Member(x => x.Id, y => y.Id)
                    .Member(x => x.ImageUrl, y => y.iU)
                    .Member(x => x.IsByWeight, y => y.iW)
                    .Member(x => x.IsCaseSpecial, y => y.iCS)
                    .Member(x => x.Name, y => y.N)
                    .Member(x => x.OldPrice, y => y.O)
                    .Member(x => x.OldPriceValue, y => y.O_v)
                    .Member(x => x.PageNumber, y => y.PN)
                    .Member(x => x.Price, y => y.P)
                    .Member(x => x.PriceQuantity, y => y.PQ)
                    .Member(x => x.PriceValue, y => y.P_v)
                    .Member(x => x.Rating, y => y.R)
                    .Member(x => x.RibbonImageStyle, y => y.riD)
                    .Member(x => x.RibbonImageUrl, y => y.riU)
                    .Member(x => x.SpecialRibbonDayName, y => y.SPRDN)
                    .Member(x => x.SpecialRibbonType, y => y.SPR)
                    .Member(x => x.StoreProductId, y => y.SPId)
                    .Member(x => x.CaseQty, y => y.CC)
                    .Member(x => x.CategoryName, y => y.CN)
                    .Member(x => x.StockQty, y => y.StcQ)
                    .Member(x => x.CurrentCutoffTime, y => y.COTM)
                    .Member(x => x.ActiveForCutoff, y => y.Active);
            }

            // Title, Servings, CookingTimeInMinutes, PictureUrl and Description need an explicit
            // source because their names differ; Id and Popularity have the same names on both
            // sides but are still bound explicitly.
            if (!Mapper.MapExists(
                typeof(sRM),
                typeof(RecipeListItemModel)))
            {
                /// recipe
                Mapper.Register<sRM, RecipeListItemModel>()
                    .Member(x => x.Id, y => y.Id)
                    .Member(x => x.Title, y => y.N)
                    .Member(x => x.Servings, y => y.sR)
                    .Member(x => x.CookingTimeInMinutes, y => y.cTM)
                    .Member(x => x.Popularity, y => y.Popularity)
                    .Member(x => x.PictureUrl, y => y.iU)
                    .Member(x => x.Description, y => y.Dr);
            }
            // This map has no member rules, so ExpressMapper matches members by name alone, and a
            // destination member with no source member of the same name is not filled.
            if (!Mapper.MapExists(
                typeof(sCM),
                typeof(CategoryListItemModel)))
            {
                /// category
                Mapper.Register<sCM, CategoryListItemModel>();
            }
            // Type is never copied from the source; the custom category map below sets it by hand
            // on the parameter it builds.
            if (!Mapper.MapExists(
                typeof(AFParameterModel),
                typeof(AjaxFilterParameterModel)))
            {
                /// filter::parameter
                Mapper.Register<AFParameterModel, AjaxFilterParameterModel>()
                    .Ignore(x => x.Type);
            }
            if (!Mapper.MapExists(
                typeof(AFCategoryModel),
                typeof(NavigationMenuCategoryModel)))
            {
                /// filter::category
                Mapper.Register<AFCategoryModel, NavigationMenuCategoryModel>();
                // This check sits inside the previous block, so the holder map is registered only
                // in the same call that registers the AFCategoryModel to
                // NavigationMenuCategoryModel map it relies on.
                if (!Mapper.MapExists(
                    typeof(AFCategoryModel),
                    typeof(NavigationMenuCategoryItemHolder)))
                {
                    // The custom map replaces member copying with this function: each source
                    // category yields a holder that pairs a filter parameter with a menu item.
                    Mapper.RegisterCustom<AFCategoryModel, NavigationMenuCategoryItemHolder>(
                        (src) =>
                        {
                            // CategoryId becomes Value1 and ParentCategoryId becomes categoryId; a
                            // source with CategoryId 12 and ParentCategoryId 3 gives Type
                            // Category, Value1 12, categoryId 3.
                            var parameter = new AjaxFilterParameterModel
                            {
                                Type = AjaxFilterParameterType.Category,
                                Value1 = src.CategoryId,
                                categoryId = src.ParentCategoryId
                            };
                            // This Map call runs each time the function runs, not at registration,
                            // and it uses the by-name map registered just above.
                            var menuItem = Mapper.Map<AFCategoryModel, NavigationMenuCategoryModel>(src);
                            return new NavigationMenuCategoryItemHolder(parameter, menuItem);
                        });
                }
            }
            if (!Mapper.MapExists(
                typeof(AFCategoriesModel),
                typeof(NavigationMenuCategoriesModel)))
            {
                /// filter::category
                Mapper.Register<AFCategoriesModel, NavigationMenuCategoriesModel>();
            }
            // The DTO and app model classes share simple names such as PictureModel, and both
            // namespaces are imported, so these pairs spell out Models.DTO and Models to say which
            // side is which.
            if (!Mapper.MapExists(
                typeof(Models.DTO.PictureModel),
                typeof(Models.PictureModel)))
            {
                Mapper.Register<Models.DTO.PictureModel, Models.PictureModel>();
            }
            if (!Mapper.MapExists(
                typeof(Models.DTO.ProductSpecificationModel),
                typeof(Models.ProductSpecificationModel)))
            {
                Mapper.Register<Models.DTO.ProductSpecificationModel, Models.ProductSpecificationModel>();
            }
            if (!Mapper.MapExists(
                typeof(Models.DTO.CategoryModel),
                typeof(Models.CategoryModel)))
            {
                Mapper.Register<Models.DTO.CategoryModel, Models.CategoryModel>();
            }
            if (!Mapper.MapExists(
                typeof(Models.DTO.MeasureWeight),
                typeof(Models.MeasureWeight)))
            {
                Mapper.Register<Models.DTO.MeasureWeight, Models.MeasureWeight>();
            }
            // InCart is not filled by this map; the nested breadcrumb, variant, add-to-cart,
            // attribute, price and tier price types below each get a map of their own.
            if (!Mapper.MapExists(
                typeof(ProductDetailsModel),
                typeof(ProductDetailsViewModel)))
            {
                Mapper.Register<ProductDetailsModel, ProductDetailsViewModel>()
                    .Ignore(x => x.InCart);
            }
            if (!Mapper.MapExists(
                typeof(ProductDetailsModel.ProductBreadcrumbModel),
                typeof(ProductDetailsViewModel.ProductBreadcrumbModel)))
            {
                Mapper.Register<ProductDetailsModel.ProductBreadcrumbModel, ProductDetailsViewModel.ProductBreadcrumbModel>();
            }
            if (!Mapper.MapExists(
                typeof(ProductDetailsModel.ProductVariantModel),
                typeof(ProductDetailsViewModel.ProductVariantModel)))
            {
                // This map does not copy EstimatedInCart from the source.
                Mapper.Register<ProductDetailsModel.ProductVariantModel, ProductDetailsViewModel.ProductVariantModel>()
                    .Ignore(x => x.EstimatedInCart);
            }
            // CartQuantity and CartQuantityCase are ignored here and in the variant price map, so
            // neither map fills them from the source.
            if (!Mapper.MapExists(
                typeof(ProductDetailsModel.ProductVariantModel.AddToCartModel),
                typeof(ProductDetailsViewModel.ProductVariantModel.AddToCartModel)))
            {
                Mapper.Register<ProductDetailsModel.ProductVariantModel.AddToCartModel, ProductDetailsViewModel.ProductVariantModel.AddToCartModel>()
                    .Ignore(x => x.CartQuantity)
                    .Ignore(x => x.CartQuantityCase);
            }
            if (!Mapper.MapExists(
                typeof(ProductDetailsModel.ProductVariantModel.ProductVariantAttributeModel),
                typeof(ProductDetailsViewModel.ProductVariantModel.ProductVariantAttributeModel)))
            {
                Mapper.Register<ProductDetailsModel.ProductVariantModel.ProductVariantAttributeModel, ProductDetailsViewModel.ProductVariantModel.ProductVariantAttributeModel>();
            }
            if (!Mapper.MapExists(
                typeof(ProductDetailsModel.ProductVariantModel.ProductVariantAttributeValueModel),
                typeof(ProductDetailsViewModel.ProductVariantModel.ProductVariantAttributeValueModel)))
            {
                Mapper.Register<ProductDetailsModel.ProductVariantModel.ProductVariantAttributeValueModel, ProductDetailsViewModel.ProductVariantModel.ProductVariantAttributeValueModel>();
            }
            if (!Mapper.MapExists(
                typeof(ProductDetailsModel.ProductVariantModel.ProductVariantPriceModel),
                typeof(ProductDetailsViewModel.ProductVariantModel.ProductVariantPriceModel)))
            {
                Mapper.Register<ProductDetailsModel.ProductVariantModel.ProductVariantPriceModel, ProductDetailsViewModel.ProductVariantModel.ProductVariantPriceModel>()
                    .Ignore(x => x.CartQuantity)
                    .Ignore(x => x.CartQuantityCase);
            }
            if (!Mapper.MapExists(
                typeof(ProductDetailsModel.ProductVariantModel.TierPriceModel),
                typeof(ProductDetailsViewModel.ProductVariantModel.TierPriceModel)))
            {
                Mapper.Register<ProductDetailsModel.ProductVariantModel.TierPriceModel, ProductDetailsViewModel.ProductVariantModel.TierPriceModel>();
            }
            if (!Mapper.MapExists(
                typeof(Models.DTO.CustomerModel),
                typeof(Models.CustomerModel)))
            {
                Mapper.Register<Models.DTO.CustomerModel, Models.CustomerModel>();
            }
            if (!Mapper.MapExists(
                typeof(Models.DTO.WorkContextModel),
                typeof(Models.WorkContextModel)))
            {
                Mapper.Register<Models.DTO.WorkContextModel, Models.WorkContextModel>();
            }
            // Compile runs after all the registrations above, and it runs on every call, even when
            // every pair was already registered.
            Mapper.Compile();
        }
    }
}
