namespace QUARENEX.Mobiles.Models.DTO
{
    /// <summary>
    /// One entry of a navigation list (recipe category, chef, deli menu, breadcrumb); Type names
    /// the filter parameter type and Id holds its value as text.
    /// </summary>
    public class NavigationItemModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Type { get; set; }
        public string PictureUrl { get; set; }
        public bool IsSelected { get; set; }
    }
}
