/*
 * Shows delivery days in a RecyclerView and marks one day through the item view's Selected state,
 * which the row layout can style. The selected index is only compared during binding, so a change
 * made through SetSelectedDateIndex shows after a notify call. A tap goes from the holder's click
 * handler through OnClick to ItemClick as a plain index. The adapter never changes the selection
 * itself and leaves that to the subscriber.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Row of delivery days; the selected day is marked, and a tap reports the day's index.
    /// </summary>
    public class DeliverDateAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        /// <summary>
        /// An index outside the list, such as -1, marks no day.
        /// </summary>
        int _selectedDateIndex;
        List<DayTimeSlotsModel> _days;

        public DeliverDateAdapter(Context context, int layoutResourceId, int selectedDateIndex, List<DayTimeSlotsModel> days)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _selectedDateIndex = selectedDateIndex;
            _days = days;
        }

        /// <summary>
        /// Takes effect at the next NotifyDataSetChanged.
        /// </summary>
        public void SetSelectedDateIndex(int selectedDateIndex)
        {
            _selectedDateIndex = selectedDateIndex;
        }

        /// <summary>
        /// A null list gives no rows.
        /// </summary>
        public override int ItemCount => _days == null ? 0 : _days.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
            return new DeliverDateAdapterViewHolder(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                DeliverDateAdapterViewHolder dateHolder = holder as DeliverDateAdapterViewHolder;
                DayTimeSlotsModel day = _days[position];
                dateHolder.txtDay.Text = day.dayOfWeekLabel;
                dateHolder.txtDate.Text = day.dayMonthLabel;
                // Set on every bind, so a recycled row that was selected for another day is
                // cleared.
                dateHolder.ItemView.Selected = position == _selectedDateIndex;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "DeliverDateAdapter.OnBindViewHolder");
            }
        }

        void OnClick(int position)
        {
            // With no subscriber the tap is dropped. The index is passed on unchanged and can be
            // -1 if the row is tapped while it is being removed.
            if (ItemClick != null)
                ItemClick(this, position);
        }
    }

    class DeliverDateAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView txtDay { get; set; }
        public TextView txtDate { get; set; }

        public DeliverDateAdapterViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            txtDay = itemView.FindViewById<TextView>(Resource.Id.txtDay);
            txtDate = itemView.FindViewById<TextView>(Resource.Id.txtDate);

            itemView.Click += delegate
            {
                // Read at tap time, so a recycled row reports the day it currently shows.
                listener.Invoke(AdapterPosition);
            };
        }
    }
}
