/*
 * Groups specification attribute filter options by attribute name into bindable collections. Each
 * option carries a SpecificationAttribute parameter holding its option id and the given category
 * id. A null result leaves SpecialAttributes null.
 */
using QUARENEX.Mobiles.Models.DTO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace QUARENEX.Mobiles.Models
{
    public class SpecialAttributeFilterViewModel : ViewModelBase
    {
        private Dictionary<string, ObservableCollection<AjaxFilterItemHolder>> _specialAttributes;

        public Dictionary<string, ObservableCollection<AjaxFilterItemHolder>> SpecialAttributes
        {
            get { return _specialAttributes; }
            set { SetProperty(ref _specialAttributes, value); }
        }

        public SpecialAttributeFilterViewModel(DTO.AFSpecificationAttributeListModel result, int categoryId)
        {
            if (result != null)
            {
                _specialAttributes = new Dictionary<string, ObservableCollection<AjaxFilterItemHolder>>();
                foreach (var specificationAttributeModel in result.List)
                {
                    // This uses indexer assignment, not Add, so attributes that share a name keep
                    // only the last list. Two "Size" entries, for example, keep the second one's
                    // options.
                    _specialAttributes[specificationAttributeModel.SpecificationAttributeName] =
                         new ObservableCollection<AjaxFilterItemHolder>(specificationAttributeModel.List.Select(x =>
                            new SpecialAttributeItemHolder(new AjaxFilterParameterModel
                            {
                                Type = AjaxFilterParameterType.SpecificationAttribute,
                                Value1 = x.SPAOptionId,
                                categoryId = categoryId
                            }, x)));
                }
            }
        }
    }
}
