/*
 * Drives a delivery-or-pickup choice screen built from three child fragments found in the inflated
 * layout: an address picker, a new-address form and a delivery date picker, all hidden at first.
 * It subscribes to their events and switches their visibility as the user picks an address, so the
 * date picker is loaded only for an existing address and the form is shown only for a new one. A
 * loading overlay stays up from setup until both the address list and the time slots have reported
 * loaded. The save button is enabled only once the date picker reports a date. Saving finishes the
 * parent activity with an OK result, after a confirmation dialog when the date picker asks for
 * one.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;
using Newtonsoft.Json;
using System;
namespace QUARENEX.Mobiles.Android.Fragments
{
    public class DeliverOnFragment : BaseFragment
    {
        /// <summary>
        /// Shared view model taken from DeliveryViewModel.Instance in syncData; the address and
        /// date handlers read its DeliveryAddressModel and DeliverySettingsModel.
        /// </summary>
        DeliveryViewModel _deliveryViewModel;
        SelectAddressFragment selectAddressFragment;
        NewAddressFragment newAddressFragment;
        SelectDeliverDateFragment selectDeliverDateFragment;
        TextView txtError;
        TextView txtDesc;
        Button btnSave;
        /// <summary>
        /// Set by OnAddressesLoaded and OnTimeSlotLoaded respectively and never cleared;
        /// updateLoadStatus acts only when both are true.
        /// </summary>
        bool isAddressLoaded;
        bool isTimeSlotLoaded;
        /// <summary>
        /// Week number, day of week and time slot id copied from DeliverySettingsModel at the
        /// moment both loads have completed.
        /// </summary>
        int originalWeekNumber;
        int originalDayOfWeek;
        int originalTimeSlotId;

        /// <summary>
        /// True only after OnDeliverDateUpdated has been raised with true, since that handler is
        /// the only place btnSave.Enabled is changed.
        /// </summary>
        public bool IsDeliveryOnSet => btnSave.Enabled;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.fragment_delivery_on, container, false);
            initControls(view);
            syncData();
            return view;
        }

        void initControls(View view)
        {
            try
            {
                // The overlay goes up before the child fragments start loading; updateLoadStatus,
                // OnAddressSelected or the date picker's overlay event take it down.
                LoadingOverlay = view.FindViewById(Resource.Id.loadingLayoutId);
                ShowLoadingOverlay();

                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.sclContent);
                InitClearFocus();

                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btnMoveTop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                txtDesc = view.FindViewById<TextView>(Resource.Id.txtDesc);
                // A null PopupInformation falls back to the themed default description; any other
                // value is rendered as HTML.
                string displayedTitle = WorkContext.Instance.PopupInformation;
                if (displayedTitle == null)
                {
                    txtDesc.Text = Context.Resources.GetString(Custom.CustomThemes.Instance.Strings.DeliverDescr);
                }
                else
                {
                    txtDesc.SetText(StringHelper.GetHtml(displayedTitle), TextView.BufferType.Spannable);
                }

                // Each child fragment is declared in the layout and looked up by id, then hidden
                // until its own load or selection event makes it visible.
                selectAddressFragment = ChildFragmentManager.FindFragmentById(Resource.Id.fragSelectAddress) as SelectAddressFragment;
                selectAddressFragment.ParentScreenType = DeliveryScreenType.DeliverOn;
                selectAddressFragment.View.Visibility = ViewStates.Gone;
                selectAddressFragment.OnCustomerDeliveryTypeChanged += OnCustomerDeliveryTypeChanged;
                selectAddressFragment.OnAddressesLoaded += OnAddressesLoaded;
                selectAddressFragment.OnAddressSelected += OnAddressSelected;
                // Starts the address load; completion comes back through OnAddressesLoaded and the
                // user's choice through OnAddressSelected.
                selectAddressFragment.SyncData();

                newAddressFragment = ChildFragmentManager.FindFragmentById(Resource.Id.fragNewAddress) as NewAddressFragment;
                newAddressFragment.View.Visibility = ViewStates.Gone;
                newAddressFragment.OnAddressCallStarted += OnAddressCallStarted;
                newAddressFragment.OnAddressSaved += OnAddressSaved;

                selectDeliverDateFragment = ChildFragmentManager.FindFragmentById(Resource.Id.fragSelectDeliverDate) as SelectDeliverDateFragment;
                selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
                selectDeliverDateFragment.OnTimeSlotLoaded += OnTimeSlotLoaded;
                selectDeliverDateFragment.OnDeliverDateUpdated += OnDeliverDateUpdated;
                selectDeliverDateFragment.OnShowLoadingOverlay += SelectDeliverDateFragment_OnShowLoadingOverlay;

                txtError = view.FindViewById<TextView>(Resource.Id.txtError);
                txtError.Text = "";

                btnSave = view.FindViewById<Button>(Resource.Id.btnSave);
                btnSave.Click += BtnOk_Click;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliverOnFragment.initControls");
            }
        }

        void syncData()
        {
            _deliveryViewModel = DeliveryViewModel.Instance;
        }

        /// <summary>
        /// Both the confirmed and the direct path set Result.Ok and finish the parent activity;
        /// answering NO only closes the dialog and leaves the screen open.
        /// </summary>
        void BtnOk_Click(object sender, EventArgs e)
        {
            if (selectDeliverDateFragment.CheckNextWeekDialogRequired())
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(ParentActivity);
                AlertDialog alertDialog = alert.Create();
                alertDialog.SetTitle("PLEASE CONFIRM YOUR SELECTION");
                // The wording depends on the address picker's current type: Shipping reads as a
                // delivery, any other type as a pickup.
                if (selectAddressFragment.selectedCustomerDeliveryType == CustomerDeliveryType.Shipping)
                    alertDialog.SetMessage("You have selected a NEXT WEEK delivery date.  Would you like to proceed with your selection?");
                else
                    alertDialog.SetMessage("You have selected a NEXT WEEK pickup date.  Would you like to proceed with your selection?");
                alertDialog.SetButton2("NO", (c, ev) =>
                { return; });
                alertDialog.SetButton("YES", (c, ev) =>
                {
                    ParentActivity.SetResult(Result.Ok);
                    ParentActivity.Finish();
                });
                alertDialog.Show();
            }
            else
            {
                ParentActivity.SetResult(Result.Ok);
                ParentActivity.Finish();
            }
        }

        /// <summary>
        /// Casts the host to DeliverOnActivity so the screen title follows the delivery type chosen
        /// in the address picker.
        /// </summary>
        void OnCustomerDeliveryTypeChanged(object sender, CustomerDeliveryType type)
        {
            (ParentActivity as DeliverOnActivity).UpdateScreenTitle(type);
        }

        /// <summary>
        /// Fills the address half of the load condition and reveals the address picker.
        /// </summary>
        private void OnAddressesLoaded(object sender, string e)
        {
            isAddressLoaded = true;

            selectAddressFragment.View.Visibility = ViewStates.Visible;
            updateLoadStatus();
        }

        private void OnAddressSelected(object sender, SelectedAddressType e)
        {
            try
            {
                // With no address model, or the prompt row chosen, the screen is reset: date
                // picker and form hidden, save disabled, overlay removed.
                if (_deliveryViewModel.DeliveryAddressModel == null || e.AddressType == AddressType.PromptTitle)
                {
                    selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
                    newAddressFragment.View.Visibility = ViewStates.Gone;
                    OnDeliverDateUpdated(null, false);
                    HideLoadingOverlay();
                    return;
                }

                switch (e.AddressType)
                {
                    // For a saved address the overlay stays up while the date picker reloads for
                    // the chosen address and service area; OnTimeSlotLoaded later decides whether
                    // the picker is shown. Save is visible but disabled until a date is picked
                    // again.
                    case AddressType.ExistingAddress:
                        newAddressFragment.View.Visibility = ViewStates.Gone;

                        ShowLoadingOverlay();
                        selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
                        selectDeliverDateFragment.SyncData(selectAddressFragment.SelectedAddressId, selectAddressFragment.SelectedServiceAreaId);
                        selectDeliverDateFragment.UpdateSelectDateDescription();
                        btnSave.Visibility = ViewStates.Visible;
                        OnDeliverDateUpdated(null, false);
                        break;
                    // A new address shows the form prefilled from the model and hides both the
                    // date picker and the save button, so nothing can be saved from this state.
                    case AddressType.NewAddress:
                        newAddressFragment.View.Visibility = ViewStates.Visible;
                        newAddressFragment.UpdateAddressData(_deliveryViewModel.DeliveryAddressModel.NewAddress);
                        newAddressFragment.UpdateViewsStatus(AddressEditType.CreateShippingAddress);
                        selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
                        btnSave.Visibility = ViewStates.Gone;
                        HideLoadingOverlay();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliverOnFragment.OnAddressSelected");
            }
        }

        /// <summary>
        /// The date picker passes the wanted overlay state as the sender: a boxed true shows the
        /// overlay, while false, null or any non-bool hides it.
        /// </summary>
        void SelectDeliverDateFragment_OnShowLoadingOverlay(object sender, EventArgs e)
        {
            if (sender is bool && (bool)sender)
                ShowLoadingOverlay();
            else
                HideLoadingOverlay();
        }

        void OnAddressCallStarted(object sender, string e)
        {
            ShowLoadingOverlay();
        }

        /// <summary>
        /// The overlay from OnAddressCallStarted is hidden first. A null or empty string shows the
        /// overlay again, hides the form and reloads the address list, so OnAddressesLoaded and
        /// OnAddressSelected run again; a non-empty string leaves the form open. Exceptions here
        /// are ignored.
        /// </summary>
        void OnAddressSaved(object sender, string e)
        {
            try
            {
                HideLoadingOverlay();

                if (string.IsNullOrEmpty(e))
                {
                    ShowLoadingOverlay();
                    if (newAddressFragment != null && newAddressFragment.View != null)
                        newAddressFragment.View.Visibility = ViewStates.Gone;
                    if (selectAddressFragment != null)
                        selectAddressFragment.SyncData();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// checkDeliveryCalendarVisible runs first so txtError and the date picker's visibility are
        /// set before the load flag may hide the overlay.
        /// </summary>
        void OnTimeSlotLoaded(object sender, string e)
        {
            checkDeliveryCalendarVisible(e);
            isTimeSlotLoaded = true;

            updateLoadStatus();

            // Only a message from the loader replaces what checkDeliveryCalendarVisible placed in
            // txtError; null or empty keeps the shipping description.
            if (!string.IsNullOrEmpty(e))
                txtError.Text = e;
        }

        void OnDeliverDateUpdated(object sender, bool isDeliverDateSet)
        {
            if (isDeliverDateSet)
            {
                // The enabled button takes a color read from the current theme; the disabled one
                // uses the button_back5 drawable.
                Color hrftColor = GraphicsHelper.GetThemeColor(ParentActivity, 2130903150);

                btnSave.Enabled = true;
                btnSave.SetBackgroundColor(hrftColor);
            }
            else
            {
                btnSave.Enabled = false;
                btnSave.SetBackgroundResource(Resource.Drawable.button_back5);
            }
        }

        /// <summary>
        /// Called from both load handlers, so whichever arrives second hides the overlay. Example:
        /// addresses load first, isTimeSlotLoaded is false and nothing happens; when the slots
        /// arrive both flags are true and the overlay goes.
        /// </summary>
        void updateLoadStatus()
        {
            if (isAddressLoaded && isTimeSlotLoaded)
            {
                HideLoadingOverlay();

                if (_deliveryViewModel != null && _deliveryViewModel.DeliverySettingsModel != null)
                {
                    originalWeekNumber = _deliveryViewModel.DeliverySettingsModel.selectedWeekNumber;
                    originalDayOfWeek = _deliveryViewModel.DeliverySettingsModel.selectedDayOfWeek;
                    originalTimeSlotId = _deliveryViewModel.DeliverySettingsModel.selectedTimeSlotId;
                }
            }
        }

        /// <summary>
        /// For shipping the date picker is hidden and txtError shows the settings'
        /// DeliveryDescription as HTML, or is cleared if there is none. Otherwise an empty error
        /// shows the date picker, and a non-empty one is written to txtError with the picker
        /// hidden.
        /// </summary>
        void checkDeliveryCalendarVisible(string error)
        {
            try
            {
                DeliverySettingsModel deliverSettingModel = _deliveryViewModel.DeliverySettingsModel;
                if (deliverSettingModel == null)
                    return;

                if (deliverSettingModel.isShipping && !string.IsNullOrEmpty(deliverSettingModel.DeliveryDescription))
                    txtError.TextFormatted = StringHelper.GetHtml(deliverSettingModel.DeliveryDescription);
                else
                    txtError.Text = "";

                if (deliverSettingModel.isShipping)
                {
                    selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
                }
                else
                {
                    if (selectDeliverDateFragment != null && selectDeliverDateFragment.View != null)
                    {
                        if (string.IsNullOrEmpty(error))
                            selectDeliverDateFragment.View.Visibility = ViewStates.Visible;
                        else
                        {
                            txtError.Text = error;
                            selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "DeliverOnFragment.checkDeliveryCalendarVisible");
            }
        }
    }
}
