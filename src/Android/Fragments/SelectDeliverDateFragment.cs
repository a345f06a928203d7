/*
 * Lets the user choose a delivery or pickup date, and a time slot where the settings allow it,
 * from the delivery settings that the shared DeliveryViewModel loads. The host calls SyncData
 * after the view is created. It fetches settings and then shows either a horizontal date list with
 * a time-slot grid (weekly delivery) or a fixed date text, saving any preselected choice through
 * SetDeliveryDate. Taps on a date or a slot write the choice into the view model's settings model,
 * save it and report back. Results reach the host through three events: overlay on or off, slots
 * loaded with an optional message, and whether a usable date is now set. Every handler re-reads
 * DeliverySettingsModel from the view model, so each works on the model the view model currently
 * holds rather than a cached copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class SelectDeliverDateFragment : BaseFragment
    {
        /// <summary>
        /// Raised with the sender argument set to true to show the host's loading overlay and false
        /// to hide it. It is invoked without a null check, so a handler must be attached before
        /// SyncData or any selection runs.
        /// </summary>
        public event EventHandler OnShowLoadingOverlay;
        /// <summary>
        /// Raised once a load finishes. An empty string means the date controls are ready; any
        /// other text is an error or no-slots message to show.
        /// </summary>
        public EventHandler<string> OnTimeSlotLoaded;
        /// <summary>
        /// Raised with true when the current settings hold a usable delivery date or slot, and
        /// false when the user still has to choose.
        /// </summary>
        public EventHandler<bool> OnDeliverDateUpdated;

        DeliveryViewModel _deliveryViewModel;
        /// <summary>
        /// True when the loaded settings already name a week (&gt;= 0), a day (&gt;= 0) and a slot
        /// id (&gt; 0). It is set by checkDeliverDateSet and read by showTimeSlot to preselect a
        /// date.
        /// </summary>
        bool isDeliverDateSet = false;
        /// <summary>
        /// Index into TimeSlotsPresets of the highlighted date, or -1 when there is none.
        /// updateTimeSlots hides the slot grid while it is negative.
        /// </summary>
        public int selectedDateIndex = 0;
        /// <summary>
        /// Week number of the chosen date. CheckNextWeekDialogRequired does its date check only
        /// when this is 1.
        /// </summary>
        public int selectedWeekNumber = 0;
        DeliverySettingsModel _deliverySettingsModel;

        TextView txtDeliverOnDesc,
            txtDeliverOn,
            txtDeliveryDescription,
            txtSelectDate;
        ExpandableGridView gridTimeSlot;
        AndroidX.RecyclerView.Widget.RecyclerView recDeliverDate;
        AndroidX.RecyclerView.Widget.RecyclerView.LayoutManager lmDeliverDate;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.layout_select_deliverdate, container, false);
            _deliveryViewModel = DeliveryViewModel.Instance;
            initControls(view);

            return view;
        }

        void initControls(View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.loadingContainer);

                // Every date control starts hidden, and SyncData decides which set to show once
                // settings arrive.
                txtDeliverOnDesc = view.FindViewById<TextView>(Resource.Id.txtDeliverOnDesc);
                txtDeliverOnDesc.Visibility = ViewStates.Gone;
                txtDeliverOn = view.FindViewById<TextView>(Resource.Id.txtDeliverOn);
                txtDeliverOn.Visibility = ViewStates.Gone;
                txtSelectDate = view.FindViewById<TextView>(Resource.Id.txtSelectDate);
                txtSelectDate.Visibility = ViewStates.Gone;
                txtDeliveryDescription = view.FindViewById<TextView>(Resource.Id.txtDeliveryDescription);


                recDeliverDate = view.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recDeliverDate);
                recDeliverDate.Visibility = ViewStates.Gone;
                // Orientation 0 is horizontal, so the dates scroll sideways in a single row.
                lmDeliverDate = new AndroidX.RecyclerView.Widget.LinearLayoutManager(ParentActivity, 0, false);
                recDeliverDate.SetLayoutManager(lmDeliverDate);
                recDeliverDate.HasFixedSize = true;

                gridTimeSlot = view.FindViewById<ExpandableGridView>(Resource.Id.gridTimeSlot);
                gridTimeSlot.Visibility = ViewStates.Gone;

                gridTimeSlot.SetExpandedHeight(true);
                // Slot taps go to OnDeliverTimeSlotSelected, which indexes into the preset at
                // selectedDateIndex.
                gridTimeSlot.ItemClick += OnDeliverTimeSlotSelected;
            }
            catch (Exception ex)
            {
                // Errors are shown in a dialog tagged with the method name rather than rethrown;
                // the same pattern recurs in each handler below.
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectDeliverDateFragment.initControls");
            }
        }

        /// <summary>
        /// Loads delivery settings for the address and service area, then lays out the screen for
        /// one of three cases: an error, weekly delivery with selectable dates and slots, or a
        /// single fixed date. It must run after OnCreateView, since it writes to the text views
        /// straight away.
        /// </summary>
        public async Task SyncData(int addressId = 0, int serviceAreaId = -1)
        {
            try
            {
                txtDeliverOnDesc.Text = string.Empty;
                txtDeliverOn.Text = string.Empty;

                // GetDeliverySettings stores its result on the view model, which is read back on
                // the next line. If the model is null, nothing further happens and no event fires.
                await _deliveryViewModel.GetDeliverySettings(addressId, serviceAreaId);
                _deliverySettingsModel = _deliveryViewModel.DeliverySettingsModel;

                if (_deliverySettingsModel != null)
                {
                    if (_deliverySettingsModel.isError)
                    {
                        // The error path returns before touching any view, so the controls keep
                        // whatever visibility they had.
                        OnTimeSlotLoaded?.Invoke(null, _deliverySettingsModel.errorText);
                        return;
                    }
                    try
                    {
                        // Resources needs the fragment attached to an activity, so a fragment
                        // detached during the await skips all view updates.
                        if (IsAdded)
                        {
                            string selectDateString = Resources.GetString(Resource.String.str_selectdelivery);

                            // Delivery shows the first-available wording; pickup and any other
                            // type share the generic select text.
                            if (_deliveryViewModel.SelectedCustomerDeliveryType == Enums.CustomerDeliveryType.Delivery)
                            {
                                txtSelectDate.Text = Resources.GetString(Resource.String.str_firstAvailableDelivery);
                            }
                            else
                            {
                                txtSelectDate.Text = Resources.GetString(Resource.String.str_selectdelivery);
                            }

                            if (_deliverySettingsModel.IsWeeklyDelivery)
                            {
                                txtDeliverOnDesc.Visibility = ViewStates.Gone;
                                txtDeliverOn.Visibility = ViewStates.Gone;

                                txtSelectDate.Visibility = ViewStates.Visible;
                                recDeliverDate.Visibility = ViewStates.Visible;
                                gridTimeSlot.Visibility = ViewStates.Visible;


                                // No presets means there are no dates to offer. A shipping order
                                // still goes ahead with the preselected values, while any other
                                // order gets a message telling the user to change address or
                                // switch to pickup.
                                if (_deliverySettingsModel.TimeSlotsPresets == null || _deliverySettingsModel.TimeSlotsPresets.Count == 0)
                                {
                                    string message = "There are no scheduled deliveries for you area. Please select another address or choose the in-store pickup option";
                                    if (!_deliverySettingsModel.isShipping)
                                    {
                                        OnTimeSlotLoaded?.Invoke(null, message);
                                    }
                                    else
                                    {
                                        await _deliveryViewModel.SetDeliveryDate(_deliverySettingsModel.selectedWeekNumber, _deliverySettingsModel.selectedDayOfWeek, _deliverySettingsModel.selectedTimeSlotId);
                                        OnDeliverDateUpdated?.Invoke(null, true);
                                    }
                                    // The overlay is hidden here because neither showTimeSlot nor
                                    // showPickupDate runs on this path.
                                    OnShowLoadingOverlay(false, null);
                                }
                                else
                                {
                                    // For shipping, the preselected week, day and slot are saved
                                    // first, so checkDeliverDateSet then sees the values the view
                                    // model holds after the save.
                                    if (_deliverySettingsModel.isShipping)
                                    {
                                        await _deliveryViewModel.SetDeliveryDate(_deliverySettingsModel.selectedWeekNumber, _deliverySettingsModel.selectedDayOfWeek, _deliverySettingsModel.selectedTimeSlotId);
                                    }
                                    // checkDeliverDateSet must come before showTimeSlot, which
                                    // relies on isDeliverDateSet to pick the highlighted date.
                                    checkDeliverDateSet();

                                    showTimeSlot();
                                }


                            }
                            else
                            {
                                txtDeliverOnDesc.Visibility = ViewStates.Visible;
                                txtDeliverOn.Visibility = ViewStates.Visible;

                                txtSelectDate.Visibility = ViewStates.Gone;
                                recDeliverDate.Visibility = ViewStates.Gone;
                                gridTimeSlot.Visibility = ViewStates.Gone;

                                // An empty DeliveryDate means no fixed date is available, so only
                                // the overlay is hidden and no date event fires.
                                if (!string.IsNullOrEmpty(_deliverySettingsModel.DeliveryDate))
                                {
                                    if (_deliverySettingsModel.IsCOOP)
                                    {
                                        // COOP settings save the date with -1 for week, day and
                                        // slot instead of the preselected values.
                                        await _deliveryViewModel.SetDeliveryDate(-1, -1, -1);
                                    }
                                    else
                                    {
                                        await _deliveryViewModel.SetDeliveryDate(_deliverySettingsModel.selectedWeekNumber, _deliverySettingsModel.selectedDayOfWeek, _deliverySettingsModel.selectedTimeSlotId);
                                    }

                                    OnDeliverDateUpdated?.Invoke(null, true);
                                    showPickupDate();

                                }
                                else
                                    OnShowLoadingOverlay(false, null);
                            }


                        }

                    }
                    catch (System.Exception ex)
                    {
                        // Wraps the inner failure so that the outer catch reports it, keeping the
                        // original as the inner exception.
                        throw new System.Exception("selectDateString exception. " + ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectDeliverDateFragment.SyncData");
            }
        }

        /// <summary>
        /// Re-reads the settings, records whether they hold a complete selection along with its
        /// week, and reports that through OnDeliverDateUpdated. For example, week 0, day 3, slot 12
        /// gives true; slot 0 or -1 gives false even with a valid day.
        /// </summary>
        void checkDeliverDateSet()
        {
            try
            {
                _deliverySettingsModel = _deliveryViewModel.DeliverySettingsModel;

                isDeliverDateSet = _deliverySettingsModel != null
                    && _deliverySettingsModel.selectedWeekNumber >= 0
                    && _deliverySettingsModel.selectedDayOfWeek >= 0
                    && _deliverySettingsModel.selectedTimeSlotId > 0;
                selectedWeekNumber = _deliverySettingsModel.selectedWeekNumber;

                OnDeliverDateUpdated?.Invoke(null, isDeliverDateSet);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectDeliverDateFragment.checkDeliverySelected");
            }
        }

        /// <summary>
        /// Fills the date list from TimeSlotsPresets, highlighting the preset whose day and week
        /// match the saved selection, then fills the slot grid unless times are hidden. For
        /// example, saved week 1, day 2 with presets [w0 d5, w1 d2] gives selectedDateIndex 1; with
        /// no complete saved selection it stays -1 and no date is highlighted.
        /// </summary>
        private void showTimeSlot()
        {
            try
            {
                _deliverySettingsModel = _deliveryViewModel.DeliverySettingsModel;
                selectedDateIndex = -1;
                if (isDeliverDateSet)
                {
                    // FirstOrDefault means that if two presets share a day and week, the first one
                    // is highlighted.
                    DayTimeSlotsModel selectedTimeSlot = _deliverySettingsModel.TimeSlotsPresets
                        .FirstOrDefault(preset => (preset.dayOfWeek == _deliverySettingsModel.selectedDayOfWeek)
                        && (preset.weekNumber == _deliverySettingsModel.selectedWeekNumber));

                    if (selectedTimeSlot != null)
                    {
                        selectedDateIndex = _deliverySettingsModel.TimeSlotsPresets.IndexOf(selectedTimeSlot);
                    }
                }

                var adpDate = new DeliverDateAdapter(ParentActivity, Resource.Layout.cell_delivery_date, selectedDateIndex, _deliverySettingsModel.TimeSlotsPresets);
                // A fresh adapter is built on each call, and the date-click handler is attached to
                // that new adapter.
                adpDate.ItemClick += OnDeliverDateSelected;
                recDeliverDate.SetAdapter(adpDate);

                // With times hidden the grid stays gone: picking a date is enough, and
                // OnDeliverDateSelected chooses the slot itself.
                if (_deliverySettingsModel.HideTime)
                {
                    gridTimeSlot.Visibility = ViewStates.Gone;
                    OnTimeSlotLoaded?.Invoke(null, "");
                }
                else
                {
                    updateTimeSlots();

                    OnTimeSlotLoaded?.Invoke(null, "");
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectDeliverDateFragment.showTimeSlot");
            }
        }

        /// <summary>
        /// Shows the slots of the preset at selectedDateIndex and reports whether the saved slot
        /// belongs to that day; with no date selected it hides the grid. For example, with saved
        /// week 0, day 4, slot 9, tapping the week 0 day 5 date reports false, telling the host a
        /// slot must be chosen again.
        /// </summary>
        void updateTimeSlots()
        {
            try
            {
                _deliverySettingsModel = _deliveryViewModel.DeliverySettingsModel;

                if (selectedDateIndex >= 0)
                {
                    DayTimeSlotsModel selectedDayTimeSlots = _deliverySettingsModel.TimeSlotsPresets[selectedDateIndex];

                    gridTimeSlot.Visibility = ViewStates.Visible;
                    gridTimeSlot.Adapter = new TimeSlotAdapter(Activity, Resource.Layout.cell_time_slot_cards, selectedDayTimeSlots);

                    bool isTimeSlotSelected = false;
                    // The loop stops at the first slot that matches the saved week, day and id. An
                    // empty slot list leaves the result false.
                    foreach (var timeslot in selectedDayTimeSlots.timeSlots)
                    {
                        isTimeSlotSelected = _deliverySettingsModel.selectedWeekNumber == selectedDayTimeSlots.weekNumber
                            && _deliverySettingsModel.selectedDayOfWeek == selectedDayTimeSlots.dayOfWeek
                            && _deliverySettingsModel.selectedTimeSlotId == timeslot.Id;
                        if (isTimeSlotSelected)
                        {
                            break;
                        }
                    }

                    OnDeliverDateUpdated?.Invoke(null, isTimeSlotSelected);
                }
                else
                {
                    gridTimeSlot.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectDeliverDateFragment.updateTimeSlots");
            }

        }

        /// <summary>
        /// Fills the fixed-date texts using the settings model's own formatting helpers, then
        /// signals a successful load.
        /// </summary>
        void showPickupDate()
        {
            _deliverySettingsModel = _deliveryViewModel.DeliverySettingsModel;

            txtDeliverOnDesc.Text = _deliverySettingsModel.GetDeliveryOnTitleText();
            txtDeliverOn.Text = _deliverySettingsModel.GetDeliveryOnDateTimeText();

            OnTimeSlotLoaded?.Invoke(null, "");
        }

        /// <summary>
        /// Handles a tap on a date cell at the given preset index. It highlights the cell, then
        /// either saves the date straight away when times are hidden or refreshes the slot grid so
        /// the user can pick a time. Because it is async void, its errors are shown here rather
        /// than passed to the caller.
        /// </summary>
        public async void OnDeliverDateSelected(object sender, int index)
        {
            try
            {
                _deliverySettingsModel = _deliveryViewModel.DeliverySettingsModel;

                selectedDateIndex = index;
                // Kept for CheckNextWeekDialogRequired even when no slot has been picked yet.
                selectedWeekNumber = _deliverySettingsModel.TimeSlotsPresets[index].weekNumber;

                var adpDate = (DeliverDateAdapter)recDeliverDate.GetAdapter();
                adpDate.SetSelectedDateIndex(selectedDateIndex);
                adpDate.NotifyDataSetChanged();

                if (_deliverySettingsModel.HideTime)
                {
                    OnShowLoadingOverlay(true, null);

                    _deliverySettingsModel.selectedWeekNumber = _deliverySettingsModel.TimeSlotsPresets[index].weekNumber;
                    _deliverySettingsModel.selectedDayOfWeek = _deliverySettingsModel.TimeSlotsPresets[index].dayOfWeek;
                    // The first slot of the day is chosen automatically, or -1 when the day has
                    // none; for example, slots [id 14, id 15] give 14.
                    _deliverySettingsModel.selectedTimeSlotId = (_deliverySettingsModel.TimeSlotsPresets[index].timeSlots != null && _deliverySettingsModel.TimeSlotsPresets[index].timeSlots.Count > 0) ? _deliverySettingsModel.TimeSlotsPresets[index].timeSlots[0].Id : -1;

                    await _deliveryViewModel.SetDeliveryDate(
                    _deliverySettingsModel.selectedWeekNumber,
                    _deliverySettingsModel.selectedDayOfWeek,
                    _deliverySettingsModel.selectedTimeSlotId);

                    // Reports success only if the save left a non-empty DeliveryDate.
                    updateDeliverySettings();
                }
                else
                {
                    updateTimeSlots();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectDeliverDateFragment.OnDeliverDateSelected");
            }
            finally
            {
                // Runs on both branches, so the overlay is also told to hide when it was never
                // shown.
                OnShowLoadingOverlay(false, null);
            }
        }

        /// <summary>
        /// Handles a tap in the slot grid for the currently selected date. It saves the slot only
        /// when it differs from the stored selection, so tapping the already chosen slot again
        /// makes no call.
        /// </summary>
        public async void OnDeliverTimeSlotSelected(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                _deliverySettingsModel = _deliveryViewModel.DeliverySettingsModel;

                // Relies on selectedDateIndex being a valid index; the grid is visible only when
                // updateTimeSlots found it non-negative.
                DayTimeSlotsModel selectedDayTimeSlots = _deliverySettingsModel.TimeSlotsPresets[selectedDateIndex];

                gridTimeSlot.Adapter = new TimeSlotAdapter(Activity, Resource.Layout.cell_time_slot_cards, selectedDayTimeSlots);
                ((TimeSlotAdapter)gridTimeSlot.Adapter).NotifyDataSetChanged();

                // Positions past the end of the day's slot list are ignored, after the grid has
                // already been rebuilt.
                if (e.Position >= selectedDayTimeSlots.timeSlots.Count)
                    return;

                TimeSlotCellModel selectedTimeSlot = selectedDayTimeSlots.timeSlots[e.Position];

                if (_deliverySettingsModel.selectedWeekNumber != selectedDayTimeSlots.weekNumber
                    || _deliverySettingsModel.selectedDayOfWeek != selectedDayTimeSlots.dayOfWeek
                    || _deliverySettingsModel.selectedTimeSlotId != selectedTimeSlot.Id)
                {
                    // The selection is written into the shared settings model before the adapter
                    // is notified to redraw and before the save.
                    _deliverySettingsModel.selectedWeekNumber = selectedDayTimeSlots.weekNumber;
                    _deliverySettingsModel.selectedDayOfWeek = selectedDayTimeSlots.dayOfWeek;
                    _deliverySettingsModel.selectedTimeSlotId = selectedTimeSlot.Id;

                    OnShowLoadingOverlay(true, null);

                    ((TimeSlotAdapter)gridTimeSlot.Adapter).NotifyDataSetChanged();

                    await _deliveryViewModel.SetDeliveryDate(_deliverySettingsModel.selectedWeekNumber, _deliverySettingsModel.selectedDayOfWeek, _deliverySettingsModel.selectedTimeSlotId);
                    updateDeliverySettings();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectDeliverDateFragment.OnDeliverOnDateSelected");
            }
            finally
            {
                OnShowLoadingOverlay(false, null);
            }
        }

        /// <summary>
        /// Turns the outcome of the latest SetDeliveryDate into OnDeliverDateUpdated: a non-empty
        /// DeliveryDate on the re-read settings means the choice was accepted.
        /// </summary>
        void updateDeliverySettings()
        {
            _deliverySettingsModel = _deliveryViewModel.DeliverySettingsModel;

            if (!string.IsNullOrEmpty(_deliverySettingsModel.DeliveryDate))
            {
                OnDeliverDateUpdated?.Invoke(null, true);
            }
            else
            {
                OnDeliverDateUpdated?.Invoke(null, false);
            }
        }

        /// <summary>
        /// Overwrites the select-date prompt for delivery or pickup; other delivery types leave the
        /// current text unchanged.
        /// </summary>
        public void UpdateSelectDateDescription()
        {
            if (_deliveryViewModel.SelectedCustomerDeliveryType == Enums.CustomerDeliveryType.Delivery)
            {
                txtSelectDate.Text = "Please select your delivery date";
            }
            else if (_deliveryViewModel.SelectedCustomerDeliveryType == Enums.CustomerDeliveryType.Pickup)
            {
                txtSelectDate.Text = "Please select your pickup date";
            }
        }

        /// <summary>
        /// Only for a date with week number 1, returns true when the date lies more than six days
        /// ahead or falls on a weekday not later than today's. The comparison uses only
        /// day-of-month values, so a smaller day number is treated as falling in the next month.
        /// </summary>
        public bool CheckNextWeekDialogRequired()
        {
            _deliverySettingsModel = _deliveryViewModel.DeliverySettingsModel;

            if (selectedWeekNumber == 1)
            {
                // selectedDateIndex must point at a preset here, since it is not checked.
                DayTimeSlotsModel selectedDayTimeSlots = _deliverySettingsModel.TimeSlotsPresets[selectedDateIndex];
                DateTime nowDateTime = DateTime.Today;
                int selectedDayOfWeek = selectedDayTimeSlots.dayOfWeek;

                List<DayOfWeek> daysOfWeek = new List<DayOfWeek>() { DayOfWeek.Sunday, DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday, DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday };
                // Today's position in a Sunday-first list, 0 to 6, which is compared against the
                // preset's dayOfWeek.
                int currentIndex = daysOfWeek.IndexOf(nowDateTime.DayOfWeek);
                // Example with today Wednesday the 10th (index 3): Saturday the 13th (dayOfWeek 6)
                // has a gap of 3 and 6 > 3, so false. Monday the 15th (dayOfWeek 1) has a gap of 5
                // and 1 is not > 3, so true. The 18th has a gap of 8 > 6, so true.
                if (selectedDayTimeSlots.dayOfMonth > nowDateTime.Day)
                {
                    if ((selectedDayTimeSlots.dayOfMonth - nowDateTime.Day) > 6)
                        return true;
                    else if (selectedDayOfWeek > currentIndex)
                        return false;
                    else
                        return true;
                }
                else if (selectedDayTimeSlots.dayOfMonth == nowDateTime.Day)
                {
                    // A date on today's day of month never needs the dialog.
                    return false;
                }
                else
                {
                    // Adds the days left in this month to the target's day of month. In a 30-day
                    // month on the 28th, days is 2, so the 3rd gives 5 and falls through to the
                    // weekday test, while the 6th gives 8 and returns true.
                    int days = DateTime.DaysInMonth(nowDateTime.Year, nowDateTime.Month) - nowDateTime.Day;
                    if ((selectedDayTimeSlots.dayOfMonth + days) > 6)
                        return true;
                    else if (selectedDayOfWeek > currentIndex)
                        return false;
                    else
                        return true;
                }
            }
            return false;
        }
    }
}
