/*
 * Lists the values of one product variant attribute as checkboxes, labelling each with its name
 * and any positive price adjustment. The checked state comes from the attribute's SelectedIndexes
 * set, which the adapter reads but never changes. Each toggle is reported to the listener as the
 * attribute index, the value position and the new state. The listener must update the set for the
 * change to survive the next rebind.
 */
using System;
using Android.Widget;
using Android.Views;
using Android.Content;
using System.Collections.Generic;
using QUARENEX.Mobiles.Models;
using static QUARENEX.Mobiles.Android.Activities.ProductDetailActivity;
using static QUARENEX.Mobiles.Models.ProductDetailsViewModel.ProductVariantModel;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /**
     * Adapter for Product variant attributes
     **/
    public class AttributeCheckboxListAdapter : BaseAdapter<ProductVariantAttributeValueModel>
    {
        readonly Context context;
        readonly List<ProductVariantAttributeValueModel> items;
        /// <summary>
        /// This is the attribute model's own set, held by reference. Changes the listener makes to
        /// it are seen on the next GetView.
        /// </summary>
        readonly HashSet<int> selectedIndexes;
        readonly OnCheckedChangeListener onCheckedChangeListener;
        /// <summary>
        /// Passed back with every callback so the listener can tell which attribute list a toggle
        /// came from.
        /// </summary>
        readonly int attributeIndex;

        public AttributeCheckboxListAdapter(Context context, ProductVariantAttributeModel attribute, int attributeIndex, OnCheckedChangeListener onCheckedChangeListener)
        {
            this.context = context;
            // The as-cast leaves items null when Values is not a List, and Count then reports zero
            // rows.
            items = attribute.Values as List<ProductVariantAttributeValueModel>;
            selectedIndexes = attribute.SelectedIndexes;
            this.attributeIndex = attributeIndex;
            this.onCheckedChangeListener = onCheckedChangeListener;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];

            if (convertView == null)
            {
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.item_attr_radio_btn, parent, false);
            }

            var btnRadio = convertView.FindViewById<CheckBox>(Resource.Id.chbBtn);

            // For example, a value named "Large" with an adjustment of 2.5 shows "Large [+$2.50]".
            // A zero or negative adjustment shows the name alone.
            var textWithPriceAdjustment = item.PriceAdjustmentValue > decimal.Zero ?
                string.Format("{0} [+{1:$0.00}]", item.Name, item.PriceAdjustmentValue) :
                item.Name;

            btnRadio.Text = textWithPriceAdjustment;

            // Removing before adding keeps a recycled view to one handler; otherwise each rebind
            // would add another. The handler is off while the row is bound, so setting the check
            // of a recycled row reports nothing.
            btnRadio.CheckedChange -= CheckBox_CheckedChange;
            btnRadio.Checked = selectedIndexes.Contains(position);
            btnRadio.Tag = position;
            btnRadio.CheckedChange += CheckBox_CheckedChange;

            return convertView;
        }

        private void CheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (!(sender is CheckBox chBtn))
                return;

            // The position comes from the Tag set in GetView, so the callback reports the row
            // currently bound, not the row the view was first created for.
            int position = (int)chBtn.Tag;

            onCheckedChangeListener.OnCheckedChanged(attributeIndex, position, e.IsChecked);
        }

        public override ProductVariantAttributeValueModel this[int position]
        {
            get
            {
                return items[position];
            }
        }

        public override int Count
        {
            get
            {
                if (items == null)
                    return 0;
                return items.Count;
            }
        }
    }
}
