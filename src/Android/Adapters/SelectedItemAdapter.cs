/*
 * Drives a RecyclerView strip of selected items, showing the text of each entry of the
 * SelectedCategoryList. A tap on a row becomes the ItemClick event, carrying the tapped position.
 * The view holder wires its click once at creation and reads AdapterPosition only when tapped, so
 * rebinding a holder to another position needs no new handler.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /**
     * Adapter for the selected categories and filters strip (breadcrumbs)
     **/
    public class SelectedItemAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Raised with the adapter position of the tapped row; nothing happens when no handler is
        /// attached.
        /// </summary>
        public event EventHandler<int> ItemClick;
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        SelectedCategoryList _selectedItems;

        public SelectedItemAdapter(Context context, int layoutResourceId, SelectedCategoryList selectedItems)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _selectedItems = selectedItems;
        }

        public override int ItemCount => _selectedItems == null ? 0 : _selectedItems.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
            // OnClick is passed in so the holder can report taps without holding a reference to
            // the adapter.
            return new SelectedItemAdapterViewHolder(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                var viewHolder = holder as SelectedItemAdapterViewHolder;
                viewHolder.txtName.Text = _selectedItems[position].Text;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "SelectedItemAdapter.OnBindViewHolder");
            }
        }

        void OnClick(int position)
        {
            ItemClick?.Invoke(this, position);
        }
    }

    class SelectedItemAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView txtName { get; set; }

        public SelectedItemAdapterViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            txtName = itemView.FindViewById<TextView>(Resource.Id.txtName);
            itemView.Click += delegate
            {
                // AdapterPosition is read at tap time and may be RecyclerView.NoPosition (-1)
                // while the holder is detached or its data is changing.
                listener.Invoke(AdapterPosition);
            };
        }
    }
}
