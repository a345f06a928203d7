/*
 * Builds a bindable list of brand filter entries from a brand list result. Each brand is tagged
 * with a Brand parameter that carries its BrandId and the given category id. When the result is
 * null, Brands stays null rather than empty.
 */
using System;
using QUARENEX.Mobiles.Models;
using System.Linq;
using System.Collections.Generic;

using System.Collections.ObjectModel;

namespace QUARENEX.Mobiles.Models
{
    public class BrandFilterViewModel : ViewModelBase
    {
        private ObservableCollection<AjaxFilterItemHolder> _brands;

        public ObservableCollection<AjaxFilterItemHolder> Brands
        {
            get { return _brands; }
            set { SetProperty(ref _brands, value); }
        }

        public BrandFilterViewModel(DTO.AFBrandsListModel result, int categoryId)
        {
            if (result != null)
            {
                // The backing field is written directly, so no PropertyChanged fires here. Each
                // BrandItemHolder is accepted by the collection as an AjaxFilterItemHolder.
                _brands = new ObservableCollection<AjaxFilterItemHolder>(result.List.Select(x => new BrandItemHolder(
                    new AjaxFilterParameterModel
                    {
                        Type = AjaxFilterParameterType.Brand,
                        Value1 = x.BrandId,
                        categoryId = categoryId
                    }, x)));
            }
        }
    }
}
