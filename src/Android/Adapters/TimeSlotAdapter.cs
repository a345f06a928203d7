/*
 * Binds one day's time slots from a DayTimeSlotsModel into rows inflated from the layout given at
 * construction. Rows are reused through a view holder kept in each row's Tag. Selection is read
 * from the shared DeliveryViewModel instance on every bind, so a new choice shows once the list
 * rebinds. An exception while binding shows an error dialog through the context cast to Activity,
 * so the adapter must be built with an Activity context.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// The time slots of one day; the slot chosen in the delivery settings shows as selected, a
    /// closed or full one as disabled.
    /// </summary>
    public class TimeSlotAdapter : BaseAdapter<TimeSlotCellModel>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        DayTimeSlotsModel _dayTimeSlots;

        public TimeSlotAdapter(Context context, int layoutResourceId, DayTimeSlotsModel dayTimeSlots)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _dayTimeSlots = dayTimeSlots;
        }

        /// <summary>
        /// A null model or a null slot list gives zero rows.
        /// </summary>
        public override int Count => _dayTimeSlots?.timeSlots == null ? 0 : _dayTimeSlots.timeSlots.Count;

        public override TimeSlotCellModel this[int position] => _dayTimeSlots.timeSlots[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A recycled row without this holder in its Tag is not reused, and a new row is
                // inflated instead.
                TimeSlotAdapterViewHolder holder = convertView?.Tag as TimeSlotAdapterViewHolder;
                if (holder == null)
                {
                    holder = new TimeSlotAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.imgSelected = convertView.FindViewById<ImageView>(Resource.Id.imgSelected);
                    holder.imgDeselected = convertView.FindViewById<ImageView>(Resource.Id.imgDeselected);
                    holder.txtTime = convertView.FindViewById<TextView>(Resource.Id.txtTime);
                    convertView.Tag = holder;
                }

                TimeSlotCellModel slot = this[position];
                var settings = DeliveryViewModel.Instance.DeliverySettingsModel;
                // Week, day and slot id must all match, so a slot with the same id on another day
                // or week stays unselected.
                bool selected = settings != null && settings.selectedWeekNumber == _dayTimeSlots.weekNumber
                    && settings.selectedDayOfWeek == _dayTimeSlots.dayOfWeek && settings.selectedTimeSlotId == slot.Id;

                holder.txtTime.Text = slot.Duration;
                // An inactive slot still shows its time, drawn in the disabled state.
                holder.txtTime.Enabled = slot.IsActive;
                // Invisible rather than Gone keeps both images' space, so the row does not shift
                // when the selection moves.
                holder.imgSelected.Visibility = selected ? ViewStates.Visible : ViewStates.Invisible;
                holder.imgDeselected.Visibility = selected ? ViewStates.Invisible : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "TimeSlotAdapter.GetView");
            }

            return convertView;
        }
    }
}
