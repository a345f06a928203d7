/*
 * Drives the checkout shipping step by coordinating four child fragments found in
 * ChildFragmentManager: address picker, new-address form, delivery-date picker and subscriptions.
 * Their events decide what is visible: loaded or selected addresses choose between the summary,
 * the picker, the form and the date picker; date updates enable or disable Continue; a five-digit
 * zip refreshes subscriptions. Continue checks cart warnings, makes sure delivery settings exist,
 * builds a SaveShippingInfoModel and saves it. After a successful save it opens the activity for
 * the CheckoutViewModel's current step. Shared state is the cart, checkout and delivery view-model
 * singletons plus the isAddressUpdated flag, which BtnChange_Click sets.
 */
using System;



using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Widget;
using QUARENEX.Mobiles.Helpers;

using QUARENEX.Mobiles.Android.Custom;

using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Plugin.CurrentActivity;

using QUARENEX.Mobiles.Android.Services;
using QUARENEX.Mobiles.Models.DTO;
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using Android.Graphics;

using System.Linq;
using QUARENEX.Mobiles.Android.Adapters;
using AndroidX.RecyclerView.Widget;
using Com.Ortiz.Touchview;

using QUARENEX.Mobiles.Services;
using QUARENEX.Mobiles.Services.Contexts;

using QUARENEX.Mobiles.Enums;
using AndroidX.CardView.Widget;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class CheckoutFragment : BaseFragment
    {
        /// <summary>
        /// _cart is set in OnCreateView, while _checkoutViewModel and _deliveryViewModel are set
        /// only in syncData, after initControls has wired the child events.
        /// </summary>
        ClientShoppingCartViewModel _cart;
        CheckoutViewModel _checkoutViewModel;
        DeliveryViewModel _deliveryViewModel;


        /// <summary>
        /// Child fragments are declared in the layout and found by id; the "as" casts give null for
        /// a mismatched type, and the following View access then throws into initControls' catch.
        /// </summary>
        private SelectAddressFragment selectAddressFragment;
		private NewAddressFragment newAddressFragment;
		private SelectDeliverDateFragment selectDeliverDateFragment;
		private SubscriptionFragment subscriptionFragment;

		LinearLayout addressLayout, deliveronLayout;
		TextView txtError;

		Button btnChange;
        Button btnContinue;

		TextView txtDeliveryWeek, txtDeliveryAddress, txtDeliverTitle, txtDeliverOnValue;

		TextView DeliveryDateLabel, DeliveryAddressLabel;

		CardView roundChangeBtnLayout;

		/// <summary>
		/// Set only by BtnChange_Click. While true, Continue takes the address id from the picker,
		/// and OnDeliverDateUpdated trusts the passed flag instead of the settings model.
		/// </summary>
		bool isAddressUpdated; 

        #region Life Cycles
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
                


		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			View root = inflater.Inflate (Resource.Layout.fragment_checkout, container, false);
			_cart = ClientShoppingCartViewModel.Instance;

			initControls (root);
			syncData ();

            return root;
		}
			
		private void initControls (View view)
		{
			try{

                LoadingOverlay = view.FindViewById(Resource.Id.loading_overlay);

                // Shown at start; later hidden by the handlers for loaded or selected addresses
                // and for loaded time slots.
                this.ShowLoadingOverlay();

                this.SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.scl_content);

                InitClearFocus();

                // BtnMoveTop
                this.BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btn_move_top);
                this.BtnMoveTop.Click += BtnMoveTop_Click;

                selectAddressFragment = ChildFragmentManager.FindFragmentById(Resource.Id.selectAddressFragment) as SelectAddressFragment;
                // Handlers are attached before SyncData below, so the results of that load reach
                // this fragment.
                selectAddressFragment.ParentScreenType = DeliveryScreenType.CheckoutShipping;
                selectAddressFragment.View.Visibility = ViewStates.Gone;
                selectAddressFragment.OnCustomerDeliveryTypeChanged += OnCustomerDeliveryTypeChanged;
                selectAddressFragment.OnAddressesLoaded += OnAddressesLoaded;
                selectAddressFragment.OnAddressSelected += OnAddressSelected;
                selectAddressFragment.SyncData();


                newAddressFragment = ChildFragmentManager.FindFragmentById(Resource.Id.newAddressFragment) as NewAddressFragment;
                newAddressFragment.View.Visibility = ViewStates.Gone;
                newAddressFragment.OnAddressCallStarted += OnAddressCallStarted;
                newAddressFragment.OnAddressSaved += OnAddressSaved;
				newAddressFragment.OnZipCodeChanged += OnZipCodeChanged;


                selectDeliverDateFragment = ChildFragmentManager.FindFragmentById(Resource.Id.selectDateFragment) as SelectDeliverDateFragment;
                selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
                selectDeliverDateFragment.OnTimeSlotLoaded += OnTimeSlotLoaded;
                selectDeliverDateFragment.OnDeliverDateUpdated += OnDeliverDateUpdated;
                selectDeliverDateFragment.OnShowLoadingOverlay += SelectDeliverDateFragment_OnShowLoadingOverlay;


                subscriptionFragment = ChildFragmentManager.FindFragmentById (Resource.Id.subscriptionFragment) as SubscriptionFragment;
				// Subscriptions start visible; the other three children start hidden until an
				// address event picks one.
				subscriptionFragment.View.Visibility = ViewStates.Visible;

				addressLayout = view.FindViewById<LinearLayout> (Resource.Id.addressLayout);
				deliveronLayout = view.FindViewById<LinearLayout> (Resource.Id.deliveronLayout);

				txtDeliveryWeek = view.FindViewById<TextView> (Resource.Id.txt_delivery_week);
                txtDeliveryAddress = view.FindViewById<TextView>(Resource.Id.txt_address);
                txtDeliveryAddress.Text = "";
                txtDeliverTitle = view.FindViewById<TextView> (Resource.Id.txt_deliver_title);
				txtDeliverOnValue = view.FindViewById<TextView> (Resource.Id.txt_deliver_on_value);

                txtError = view.FindViewById<TextView>(Resource.Id.txt_error);
                txtError.Text = "";

                DeliveryDateLabel = view.FindViewById<TextView>(Resource.Id.DeliveryDateLabel);
				DeliveryAddressLabel = view.FindViewById<TextView>(Resource.Id.DeliveryAddressLabel);

				roundChangeBtnLayout = view.FindViewById<CardView>(Resource.Id.round_changebtn_layout);

				btnChange = view.FindViewById<Button> (Resource.Id.btn_change);
				btnChange.Click += BtnChange_Click;

                btnContinue = view.FindViewById<Button>(Resource.Id.btn_continue);
                btnContinue.Click += BtnContinue_Click;
                             

                // The masked screen-size bits pick out small screens, where three text views
                // shrink to 70% of their pixel size, e.g. 40px becomes 28px.
                if (((int)ParentActivity.Resources.Configuration.ScreenLayout & (int)ScreenLayout.SizeMask) == (int)ScreenLayout.SizeSmall)
                {
                    txtDeliveryAddress.SetTextSize(ComplexUnitType.Px, this.txtDeliveryAddress.TextSize * 0.7f);
                    txtDeliverTitle.SetTextSize(ComplexUnitType.Px, this.txtDeliverTitle.TextSize * 0.7f);
                    txtDeliverOnValue.SetTextSize(ComplexUnitType.Px, this.txtDeliverOnValue.TextSize * 0.7f);
                }
              

			}
			catch(Exception ex){

				DialogHelper.ShowErrorDialog (this.ParentActivity, this.ParentActivity, ex, "CheckoutFragment.initControls");
			}
		}

		/// <summary>
		/// The sender carries a boolean: true shows the overlay, while false, null or any other
		/// object hides it.
		/// </summary>
		void SelectDeliverDateFragment_OnShowLoadingOverlay(object sender, EventArgs e)
		{
			if (sender is bool && ((bool)sender) == true) {
				ShowLoadingOverlay ();
			} else {
				HideLoadingOverlay();
			}
		}

		private void OnZipCodeChanged(object sender, string e)
		{            
            this.HideLoadingOverlay();

			// Only exactly five-character codes are forwarded: "12345" updates subscriptions,
			// "1234" or "123456" does not, and the overlay is hidden in every case.
			if (!string.IsNullOrEmpty(e) && e.Length == 5)
			{
				this.subscriptionFragment.UpdateSubscriptionsByZipCode(e);
			}
        }

		private void syncData()
		{
            this._checkoutViewModel = CheckoutViewModel.Instance;
            this._deliveryViewModel = DeliveryViewModel.Instance;

			// Delivery customers get the delivery wording; every other delivery type gets the
			// pickup wording.
			if (WorkContext.Instance.Customer.CustomerDeliveryType == CustomerDeliveryType.Delivery) {
				DeliveryDateLabel.SetText (Resource.String.deliver_choice_deliverdate_title);
				DeliveryAddressLabel.SetText(Resource.String.deliver_choice_deliveraddress_title);
			} else {
				DeliveryDateLabel.SetText (Resource.String.deliver_choice_pickupdate_title);
				DeliveryAddressLabel.SetText(Resource.String.deliver_choice_pickupaddress_title);
			}
		}
	
		#endregion

		/// <summary>
		/// Marks the address as chosen by the user and replaces the address and date summaries with
		/// the address picker.
		/// </summary>
		void BtnChange_Click (object sender, EventArgs e)
		{
			isAddressUpdated = true;

			addressLayout.Visibility = ViewStates.Gone;
			deliveronLayout.Visibility = ViewStates.Gone;

			selectAddressFragment.View.Visibility = ViewStates.Visible;
		}

		private async void BtnContinue_Click (object sender, EventArgs e)
		{
            // A next-week date needs confirmation first: YES continues, NO only closes the dialog.
            if(selectDeliverDateFragment.CheckNextWeekDialogRequired())
            {
                global::Android.App.AlertDialog.Builder dialog = new global::Android.App.AlertDialog.Builder(this.ParentActivity);
            
                global::Android.App.AlertDialog alert = dialog.Create();
                alert.SetTitle("PLEASE CONFIRM YOUR SELECTION");

                // Shipping gets the delivery wording; every other type gets the pickup wording.
                if (this.selectAddressFragment.selectedCustomerDeliveryType == CustomerDeliveryType.Shipping)
                {
                    alert.SetMessage("You have selected a NEXT WEEK delivery date.  Would you like to proceed with your selection?");
                }
                else
                {
                    alert.SetMessage("You have selected a NEXT WEEK pickup date.  Would you like to proceed with your selection?");
                }

                alert.SetButton2("NO", (c, ev) =>
                {
                    return;
                });

                alert.SetButton("YES", (c, ev) =>
                {
                    this.continueProcess(sender, e);
                });

                alert.Show();
            }
            else
            {
                this.continueProcess(sender, e);
            }
        }

        /// <summary>
        /// Cart warnings are checked first under the overlay; a non-empty warning string is shown
        /// and stops the step. Returns at once if syncData has not yet set the delivery view model.
        /// </summary>
        public async void continueProcess(object sender, EventArgs e)
        {
            try
            {
                if (_deliveryViewModel == null)
                    return;

                ShowLoadingOverlay();

                string checkoutWarnings = await this._cart.CheckCartWarnings();

                this.HideLoadingOverlay();

                if (string.IsNullOrEmpty(checkoutWarnings))
                {

                    ShowLoadingOverlay();

                    // Settings are fetched only when missing, for the currently selected address
                    // and service area.
                    if (_deliveryViewModel.DeliverySettingsModel == null)
                        await _deliveryViewModel.GetDeliverySettings(
                            _deliveryViewModel.SelectedAddressId,
                            _deliveryViewModel.SelectedServiceAreaId);

                    CheckoutShippingAddressModel addrModel = _deliveryViewModel.DeliveryAddressModel;
                    DeliverySettingsModel model = _deliveryViewModel.DeliverySettingsModel;
                    // If settings are still null after fetching, the overlay is hidden and an
                    // error is shown instead of continuing.
                    if (model == null)
                    {
                        HideLoadingOverlay();

                        DialogHelper.ShowNormalDialog(this.ParentActivity, "Error");
                    }
                    else
                    {
                        // Non-weekly delivery sends -1 for week, day and time slot; weekly
                        // delivery sends the values chosen in the settings model.
                        int weekNumber = !model.IsWeeklyDelivery ? -1 : model.weekNumber;
                        int selectedDayOfWeek = !model.IsWeeklyDelivery ? -1 : model.selectedDayOfWeek;
                        int selectedTimeSlotId = !model.IsWeeklyDelivery ? -1 : model.selectedTimeSlotId;

                        // Address precedence: the picker's id if the user changed the address;
                        // otherwise the default shipping address, replaced by the first IsSelected
                        // existing address. Example: default 7 and selected 12 gives 12. If
                        // neither applies, 0 is sent.
                        int addressId = 0;

                        if (isAddressUpdated)
                        {
                            addressId = this.selectAddressFragment.SelectedAddressId;
                        }
                        else if (addrModel != null && addrModel.ExistingAddresses != null)
                        {
                            addressId = _deliveryViewModel.DeliveryAddressModel.defaultShippingAddressId;
                            AddressModel selectedModel = _deliveryViewModel.DeliveryAddressModel.ExistingAddresses.FirstOrDefault(x => x.IsSelected);
                            if (selectedModel != null)
                            {
                                addressId = selectedModel.Id;
                            }
                        }

                        var newAddressModel = this.newAddressFragment.GetAddressModel();

                        // A null model from the new-address form stops the step; this method shows
                        // no message for it.
                        if(newAddressModel == null)
                        {
                            HideLoadingOverlay();

                            return;
                        }
                        else
                        {
                            SaveShippingInfoModel saveInfoModel = new SaveShippingInfoModel()
                            {
                                weekNumber = weekNumber,
                                dayOfWeek = selectedDayOfWeek,
                                timeSlotId = selectedTimeSlotId,
                                shippingAddressId = addressId,
                                NewAddress = newAddressModel,
                                subscriptionId = _checkoutViewModel.SelectedSubscription,

                                IsSubscriptionEnabled = _checkoutViewModel.SubscriptionModel != null ? _checkoutViewModel.SubscriptionModel.IsEnabled : false,
                                IsRequiredRenewal = _checkoutViewModel.SubscriptionModel != null ? _checkoutViewModel.SubscriptionModel.RequiredRenewal : false,

                                customerDeliveryType = (int)this._deliveryViewModel.SelectedCustomerDeliveryType,
                                serviceAreaId = this._deliveryViewModel.SelectedServiceAreaId
                            };

                            bool isSucceed = await _checkoutViewModel.SaveShipping(saveInfoModel);

                            HideLoadingOverlay();

                            Intent intent = null;

                            if (isSucceed)
                            {
                                // After a successful save, the next screen follows CurrentStep.
                                // Any other step leaves intent null, so nothing starts; the chosen
                                // address id travels as the "AddressId" extra.
                                switch (_checkoutViewModel.CurrentStep)
                                {
                                    case CheckoutViewModel.ActiveStepType.ShippingMethod:

                                        intent = new Intent(this.ParentActivity, typeof(ShippingMethodActivity));
                                        break;
                                    case CheckoutViewModel.ActiveStepType.PaymentInfo:

                                        intent = new Intent(this.ParentActivity, typeof(PaymentInformationActivity));

                                        break;
                                    case CheckoutViewModel.ActiveStepType.ConfirmOrder:

                                        intent = new Intent(this.ParentActivity, typeof(ConfirmOrderActivity));

                                        break;
                                }

                                if (intent != null)
                                {
                                    intent.PutExtra("AddressId", addressId);
                                    this.ParentActivity.StartActivity(intent);
                                }
                            }
                            else
                            {
                                // No dialog is shown while the activity is finishing; otherwise
                                // the last of OrderPlacedErrors is shown, or a generic "Error".
                                if (!this.ParentActivity.IsFinishing)
                                {
                                    if (this._checkoutViewModel.OrderPlacedErrors != null && this._checkoutViewModel.OrderPlacedErrors.Count > 0)
                                    {
                                        var lastOrderPlacedError = this._checkoutViewModel.OrderPlacedErrors[this._checkoutViewModel.OrderPlacedErrors.Count - 1];
                                        DialogHelper.ShowNormalDialog(this.ParentActivity, lastOrderPlacedError);
                                    }
                                    else
                                    {
                                        DialogHelper.ShowNormalDialog(this.ParentActivity, "Error");
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {

                    DialogHelper.ShowNormalDialog(this.Context, checkoutWarnings);

                }
            }
            catch (Exception ex)
            {
                // There is no finally here, so the catch hides the overlay itself.
                HideLoadingOverlay();

                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CheckoutFragment.continueProcess");
            }
        }


        /// <summary>
        /// With a delivery date, fills the title and HTML date text and shows the week line only
        /// when SelectedPeriodWeek is set. Without one, shows the default texts and opens the
        /// address picker. Both paths re-evaluate the Continue button.
        /// </summary>
        public void updateDeliverOnDate ()
		{
			try{
                
				txtDeliveryWeek.Visibility = ViewStates.Gone;

				if (_deliveryViewModel.DeliverySettingsModel != null && !string.IsNullOrEmpty(_deliveryViewModel.DeliverySettingsModel.DeliveryDate)) {

					txtDeliverTitle.Text = _deliveryViewModel.DeliverySettingsModel.GetDeliveryOnTitleText().Trim();

					if(!string.IsNullOrEmpty(_deliveryViewModel.DeliverySettingsModel.SelectedPeriodWeek)){
						txtDeliveryWeek.Visibility = ViewStates.Visible;
					}

					string deliverOnDate = string.Format ("{0}", _deliveryViewModel.DeliverySettingsModel.GetDeliveryOnDateTimeText (false));
					txtDeliverOnValue.TextFormatted = StringHelper.GetHtml(deliverOnDate);


                    // Passes true; while isAddressUpdated is false, OnDeliverDateUpdated ignores
                    // this flag and checks the settings model instead.
                    this.OnDeliverDateUpdated(null, true);
                        if (isAddressUpdated)
                        {
                            BtnChange_Click(null, null);

                        }
                    }
				else{

					txtDeliverTitle.Text = TextHelper.DeliverOnTitleDefault;
					txtDeliverOnValue.Text = TextHelper.DeliverOnValueDefault;
                    

                    this.OnDeliverDateUpdated(null, false);
                    // Opening the picker here also sets isAddressUpdated, so later date updates
                    // are judged by their flag.
                    BtnChange_Click(null, null);

                }
			}
			catch(Exception ex){

				DialogHelper.ShowErrorDialog (this.ParentActivity, this.ParentActivity, ex, "CheckoutFragment.updateDeliverOnDate");
			}

		}

        /// <summary>
        /// Requires the host to be CheckoutActivity, whose title follows the chosen delivery type.
        /// </summary>
        private void OnCustomerDeliveryTypeChanged(object sender, CustomerDeliveryType type)
        {
            ((CheckoutActivity)ParentActivity).UpdateScreenTitle(type);
        }


        private void OnAddressesLoaded(object sender, string selectedAddress)
        {
            this.HideLoadingOverlay();


            // The literal "New Address" means no existing address is selected, so the picker opens
            // instead of the summary.
            if (selectedAddress == "New Address")
            {
                this.BtnChange_Click(null, null);
            }
            else
            {
                this.updateDeliverOnDate();

                this.txtDeliveryAddress.Text = selectedAddress;
            }

        }

        private void OnAddressSelected(object sender, SelectedAddressType e)
        {
			try
			{
				// With no address model or with the prompt entry selected, the date picker, the
				// form and Continue are all hidden until a real address is chosen.
				if(this._deliveryViewModel.DeliveryAddressModel == null || e.AddressType == AddressType.PromptTitle)
				{					
					this.selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
					this.newAddressFragment.View.Visibility = ViewStates.Gone;

                    this.btnContinue.Visibility = ViewStates.Gone;

                    this.HideLoadingOverlay();

                    return;
				}

				switch(e.AddressType)
				{
					case AddressType.ExistingAddress:

						// For an existing address, the date picker stays hidden under the overlay
						// while SyncData loads its slots. OnTimeSlotLoaded later hides the overlay
						// and decides the picker's visibility.
						this.newAddressFragment.View.Visibility = ViewStates.Gone;

                        this.ShowLoadingOverlay();

						this.selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
						this.selectDeliverDateFragment.SyncData(
							this.selectAddressFragment.SelectedAddressId,
							this.selectAddressFragment.SelectedServiceAreaId);

                        this.selectDeliverDateFragment.UpdateSelectDateDescription();

                        this.btnContinue.Visibility = ViewStates.Visible;

						// Subscriptions are refreshed for the chosen address id.
						this.subscriptionFragment.UpdateSubscriptionByAddress(e.AddressId);
						break;

					case AddressType.NewAddress:

						// The form is prefilled from the model's NewAddress, and Continue stays
						// hidden until the address is saved.
						this.newAddressFragment.View.Visibility = ViewStates.Visible;
						this.newAddressFragment.UpdateAddressData(this._deliveryViewModel.DeliveryAddressModel.NewAddress);
						this.newAddressFragment.UpdateViewsStatus(AddressEditType.CreateShippingAddress);

						this.selectDeliverDateFragment.View.Visibility = ViewStates.Gone;

                        this.btnContinue.Visibility = ViewStates.Gone;

                        this.HideLoadingOverlay();
                        break;
				}
			}
			catch (Exception ex)
			{
				DialogHelper.ShowErrorDialog(this.ParentActivity, this.ParentActivity, ex, "CheckoutFragment.OnAddressSelected");
			}
        }

        private void OnAddressCallStarted(object sender, string e)
        {
            this.ShowLoadingOverlay();
        }

        private void OnAddressSaved(object sender, string e)
        {
            this.HideLoadingOverlay();

            // An empty result means the save succeeded: the form closes and the picker reloads,
            // which raises OnAddressesLoaded again. Any other value only hides the overlay.
            if (string.IsNullOrEmpty(e))
            {                
                this.ShowLoadingOverlay();

                this.newAddressFragment.View.Visibility = ViewStates.Gone;
                this.selectAddressFragment.SyncData();
            }
        }

        private void OnTimeSlotLoaded(object sender, string e)
        {
			// Runs first so that a non-empty message below overwrites the shipping description
			// this call may write into txtError.
			checkDeliveryCalendarVisible (e);

            this.HideLoadingOverlay();
            // An empty message keeps the shipping description checkDeliveryCalendarVisible wrote.
            if (!string.IsNullOrEmpty(e))
                this.txtError.Text = e;
        }

        /// <summary>
        /// Enabled Continue uses the theme's colorPrimary; disabled Continue gets the grey border
        /// colour resource.
        /// </summary>
        private void OnDeliverDateUpdated(object sender, bool isDeliverDateSet)
        {
            try
            {
                if (isAddressUpdated)
                {
                    if (isDeliverDateSet)
                    {
                        Color defaultborder = GraphicsHelper.GetThemeColor(this.ParentActivity, Resource.Attribute.colorPrimary);

                        this.btnContinue.Enabled = true;
                        this.btnContinue.SetBackgroundColor(defaultborder);
                    }
                    else
                    {
                        this.btnContinue.Enabled = false;
                        this.btnContinue.SetBackgroundResource(Resource.Color.grey_btn_border);
                    }
                }
                else
                {
                    if (this._deliveryViewModel.DeliverySettingsModel != null && !string.IsNullOrEmpty(this._deliveryViewModel.DeliverySettingsModel.DeliveryDate))
                    {
                        Color defaultborder = GraphicsHelper.GetThemeColor(this.ParentActivity, Resource.Attribute.colorPrimary);

                        this.btnContinue.Enabled = true;
                        this.btnContinue.SetBackgroundColor(defaultborder);
                    }
                    else
                    {
                        this.btnContinue.Enabled = false;
                        this.btnContinue.SetBackgroundResource(Resource.Color.grey_btn_border);
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this.ParentActivity, this.ParentActivity, ex, "CheckoutFragment.OnDeliverDateUpdated");
            }
        }

        /// <summary>
        /// Expects DeliverySettingsModel to be loaded. Shipping shows its HTML description in
        /// txtError and always hides the date picker. Other types clear txtError and show the date
        /// picker only when no error was reported.
        /// </summary>
        private void checkDeliveryCalendarVisible (string error)
        {            
            var model = this._deliveryViewModel.DeliverySettingsModel;
            if (model.isShipping && !string.IsNullOrEmpty (model.DeliveryDescription)) {

				txtError.TextFormatted = StringHelper.GetHtml (model.DeliveryDescription);
			} else {
				txtError.Text = "";
			}

            if (model.isShipping)
            {    
                if(this.selectDeliverDateFragment != null && this.selectDeliverDateFragment.View != null)
                {
					this.selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
                }
				
			} 
            else
            {
				try{					
					if(this.selectDeliverDateFragment != null && this.selectDeliverDateFragment.View != null)
					{
						if (string.IsNullOrEmpty (error)) {
							this.selectDeliverDateFragment.View.Visibility = ViewStates.Visible;

						} else {
							this.selectDeliverDateFragment.View.Visibility = ViewStates.Gone;
						}
					}
				}
				catch(Exception ex){					
					DialogHelper.ShowErrorDialog (this.ParentActivity, this.ParentActivity, ex, "DeliverOnFragment.OnTimeSlotLoaded");
				}
			}
        }
    }
}
