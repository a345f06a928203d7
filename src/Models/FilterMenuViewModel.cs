/*
 * Holds the state of a filter menu: a categories model and the id of the selected category, both
 * set through SetProperty. The parameterless constructor starts with an empty categories model,
 * while the other stores the given model as it is.
 */
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Models
{
	public class FilterMenuViewModel : ViewModelBase
	{
		private NavigationMenuCategoriesModel _categories;
		private int _selectedCategoryId;
		public NavigationMenuCategoriesModel Categories
		{
			get => _categories;
			set
			{
				SetProperty(ref _categories, value);
			}
		}

		public FilterMenuViewModel()
		{
            this.Categories = new NavigationMenuCategoriesModel();
		}

		public FilterMenuViewModel(NavigationMenuCategoriesModel model)
		{
			this.Categories = model;
		}

		public int SelectedCategoryId
		{
			get => _selectedCategoryId;
			set
			{
				SetProperty(ref _selectedCategoryId, value);
			}
		}

	} 
}
