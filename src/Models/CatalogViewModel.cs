/*
 * Turns catalog results from the store into bindable collections of product and category holders.
 * Each holder is paired with an AjaxFilterParameterModel that describes the filter to apply when
 * the item is chosen. Three constructors cover an empty screen, a store filter result and a
 * category tree. The filter-result path fixes image URLs against the result's TImgUrl, maps each
 * DTO with ExpressMapper, builds an optional parent-category holder and copies paging and
 * delivery-cutoff values. Every constructor leaves Products, Categories and Pager non-null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QUARENEX.Mobiles.Models.DTO;
using System.IO;
using System.ComponentModel;

namespace QUARENEX.Mobiles.Models
{
    public class CatalogViewModel : ViewModelBase
    {
        private sPagingModel _pager;
        private ObservableCollection<ProductItemHolder> _products;
        private ObservableCollection<CategoryItemHolder> _categories;
        private CategoryItemHolder _parentCategoryHolder;

        public sPagingModel Pager
        {
            get => _pager;
            set => SetProperty(ref _pager, value);
        }

        public ObservableCollection<ProductItemHolder> Products
        {
            get => _products;
            set => SetProperty(ref _products, value);
        }

        public ObservableCollection<CategoryItemHolder> Categories
        {
            get => _categories;
            set => SetProperty(ref _categories, value);
        }

        public CategoryItemHolder ParentCategoryHolder
        {
            get => _parentCategoryHolder;
            set => SetProperty(ref _parentCategoryHolder, value);
        }

        /// <summary>
        /// Computed from the backing collection on every read; false when it is null or empty.
        /// </summary>
        public bool HasProducts => _products != null && _products.Any();

        public bool IsOutOfStock { get; set; }

        public int CurrentCutoffTime { get; set; }

        public bool DeliveryOnSet { get; set; }

        public bool CutoffTimeEnough { get; set; }

        public string MaxAvailableTime { get; set; }

        /// <summary>
        /// Starts with empty collections and a fresh pager, so bound views have something to
        /// enumerate before any data arrives.
        /// </summary>
        public CatalogViewModel()
        {
            _products = new ObservableCollection<ProductItemHolder>();
            _categories = new ObservableCollection<CategoryItemHolder>();
            _pager = new sPagingModel();
        }

        /// <summary>
        /// Builds the view model from a store filter result. A null productsList, subCategories or
        /// pager gives an empty collection or a new pager instead of null.
        /// </summary>
        public CatalogViewModel(sFilterResult result)
        {
            if (result.productsList != null)
            {
                _products = new ObservableCollection<ProductItemHolder>(result.productsList.Select(x =>
                {
                    // A product image path with no "http" in it, checked case-insensitively, is
                    // treated as relative and joined onto TImgUrl. Absolute URLs are kept as they
                    // are.
                    if (!string.IsNullOrEmpty(result.TImgUrl) && !x.iU.ToLower().Contains("http"))
                    {
                        x.iU = Path.Combine(result.TImgUrl, x.iU);
                    }
                    // Replace swaps every "thumbs/" in the path, not only the trailing one, so
                    // "img/thumbs/" becomes "img/noDefaultImage.gif".
                    if (x.iU.EndsWith("thumbs/"))
                        x.iU = x.iU.Replace("thumbs/", "noDefaultImage.gif");
                    var listItemModel = ExpressMapper.Mapper.Map<sPM, ProductListItemModel>(x);
                    // The holder's filter parameter records the product Id and the parent category
                    // Id, or 0 when the result has no parent category.
                    return new ProductItemHolder(
                        new AjaxFilterParameterModel
                        {
                            Type = AjaxFilterParameterType.Product,
                            Value1 = x.Id,
                            categoryId = result.parentCategory != null ? result.parentCategory.Id : 0
                        },
                        new ProductViewModel(listItemModel));
                })); ;
            }
            else
            {
                _products = new ObservableCollection<ProductItemHolder>();
            }

            if (result.subCategories != null)
            {
                _categories = new ObservableCollection<CategoryItemHolder>(result.subCategories.Select(x =>
                {
                    // Fix image URL
                    if (!string.IsNullOrEmpty(result.TImgUrl) && !string.IsNullOrEmpty(x.iU))
                    {
                        // Relative category paths are joined onto TImgUrl. An absolute URL that
                        // does not already contain TImgUrl keeps only its file name, which is then
                        // joined onto TImgUrl, so ".../other/cat.png" becomes TImgUrl plus
                        // "cat.png". Nothing changes when either TImgUrl or the path is empty.
                        if (!x.iU.ToLower().Contains("http"))
                        {
                            x.iU = Path.Combine(result.TImgUrl, x.iU);
                        }
                        else if (!x.iU.Contains(result.TImgUrl))
                        {
                            x.iU = Path.Combine(result.TImgUrl, Path.GetFileName(x.iU));
                        }
                    }

                    var listItemModel = ExpressMapper.Mapper.Map<sCM, CategoryListItemModel>(x);
                    // Category holders carry the category Id as Value1 and its pId as categoryId.
                    return new CategoryItemHolder(
                        new AjaxFilterParameterModel
                        {
                            Type = AjaxFilterParameterType.Category,
                            Value1 = x.Id,
                            categoryId = x.pId
                        },
                        listItemModel);
                }));
            }
            else
            {
                _categories = new ObservableCollection<CategoryItemHolder>();
            }

            // A parent category whose Id is 0 is treated like a missing one and leaves
            // ParentCategoryHolder null.
            if (result.parentCategory != null && result.parentCategory.Id != 0)
            {
                var listModel = ExpressMapper.Mapper.Map<sCM, CategoryListItemModel>(result.parentCategory);
                _parentCategoryHolder = new CategoryItemHolder(new AjaxFilterParameterModel()
                {
                    Type = AjaxFilterParameterType.Category,
                    Value1 = listModel.Id,
                    categoryId = listModel.pId
                }, listModel);
            }
            else
            {
                _parentCategoryHolder = null;
            }

            if (result.pager != null)
            {
                _pager = result.pager;
            }
            else
            {
                _pager = new sPagingModel();
            }
            IsOutOfStock = result.isOutOfStock;
            CurrentCutoffTime = result.CurrentCutoffTime;
            DeliveryOnSet = result.DeliveryOnSet;
            CutoffTimeEnough = result.CutoffTimeEnough;
            MaxAvailableTime = result.MaxAvailableTime;
        }

        /// <summary>
        /// Builds a category-only view from tree nodes, with products left empty. Only the
        /// top-level nodes become holders, and their child Lists are not expanded here. Each node
        /// is passed in directly as the list model, since CategoryTreeItemModel derives from
        /// CategoryListItemModel.
        /// </summary>
        public CatalogViewModel(List<CategoryTreeItemModel> treeItemModels)
        {
            _products = new ObservableCollection<ProductItemHolder>();
            if (treeItemModels != null)
            {
                _categories = new ObservableCollection<CategoryItemHolder>(
                    treeItemModels.Select(treeItem =>
                        new CategoryItemHolder(new AjaxFilterParameterModel()
                        {
                            Type = AjaxFilterParameterType.Category,
                            Value1 = treeItem.Id,
                            categoryId = treeItem.pId
                        }, treeItem)));
            }
            else
            {
                _categories = new ObservableCollection<CategoryItemHolder>();
            }

            _pager = new sPagingModel();
        }
    }
}
