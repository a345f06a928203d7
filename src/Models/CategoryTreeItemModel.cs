/*
 * Plain data shapes for categories: a flat list item, a tree node that adds child nodes of its own
 * type, and a category record with name, description and page-metadata fields.
 */
using System.Collections.Generic;

namespace QUARENEX.Mobiles.Models
{
    public class CategoryListItemModel
    {
        public int Id { get; set; }
        public int pId { get; set; }
        public string N { get; set; }
        public string tI { get; set; }
        public string aT { get; set; }
        public string D { get; set; }
        public string nU { get; set; }
        public string iU { get; set; }
        public int iS { get; set; }
        public bool cM { get; set; }
    }

    public class CategoryTreeItemModel : CategoryListItemModel
    {
        /// <summary>
        /// Child nodes of this node; each child can hold its own List, so the tree nests as deep as
        /// the data does.
        /// </summary>
        public List<CategoryTreeItemModel> List { get; set; }
    }

    public class CategoryModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string MetaKeywords { get; set; }
        public string MetaDescription { get; set; }
        public string MetaTitle { get; set; }
        public string SeName { get; set; }
        public string CategoryBrowserTitle { get; set; }
    }
}
