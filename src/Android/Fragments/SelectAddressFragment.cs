/*
 * Android fragment that lets the customer choose delivery or pickup and then pick an address from
 * a spinner. initControls reads the store's delivery and pickup flags from WorkContext to set the
 * starting type and decide whether the two toggle buttons show. SyncData takes the
 * DeliveryViewModel and CheckoutViewModel singletons, loads shipping addresses for the current
 * type when needed, and calls showAddresses to bind an adapter and preselect a row. Each spinner
 * selection goes through SpnAddress_ItemSelected into setNewAddress or setExistingAddress, which
 * update SelectedAddressId and SelectedServiceAreaId and report the choice to the host.
 * ParentScreenType decides which view model every step reads, and Extra holds the offset between
 * spinner positions and address indexes.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;
using System.Linq;

using Color = Android.Graphics.Color;
using Enums = QUARENEX.Mobiles.Enums;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class SelectAddressFragment : BaseFragment
    {
        /// <summary>
        /// Raised by SyncData with the type about to be loaded. This event and the two below are
        /// always invoked with a null sender.
        /// </summary>
        public EventHandler<Enums.CustomerDeliveryType> OnCustomerDeliveryTypeChanged;
        /// <summary>
        /// Carries the text of the address that showAddresses treats as selected once a list is
        /// bound.
        /// </summary>
        public EventHandler<string> OnAddressesLoaded;
        /// <summary>
        /// Reports NewAddress, PromptTitle or ExistingAddress, along with the address id that now
        /// applies.
        /// </summary>
        public EventHandler<SelectedAddressType> OnAddressSelected;
       
        /// <summary>
        /// Holds 0 while no existing address is chosen; setNewAddress resets it to 0. While it is 0
        /// and CurrentAddressId is positive, setExistingAddress first tries to select
        /// CurrentAddressId.
        /// </summary>
        public int SelectedAddressId;
        /// <summary>
        /// Set from outside this class and read only by setExistingAddress, which uses it to
        /// preselect a matching address once.
        /// </summary>
        public int CurrentAddressId;
        /// <summary>
        /// Holds -1 when no existing address is chosen; otherwise it is copied from the chosen
        /// address's ServiceAreaId.
        /// </summary>
        public int SelectedServiceAreaId = -1;



        /// <summary>
        /// Both view models stay null until the first SyncData. showAddresses skips its work while
        /// the relevant one is null.
        /// </summary>
        DeliveryViewModel _deliveryViewModel;
        CheckoutViewModel _checkoutViewModel;
        /// <summary>
        /// Must be set before SyncData runs. Any value other than the three handled cases makes
        /// every switch in this class do nothing.
        /// </summary>
        public DeliveryScreenType ParentScreenType;
        /// <summary>
        /// Set in initControls, then changed only by the two button handlers. It selects which
        /// shipping list is fetched and how spinner rows are read.
        /// </summary>
        public Enums.CustomerDeliveryType selectedCustomerDeliveryType;
        

        TextView txtSelectAddress;
        /// <summary>
        /// Offset between a spinner position and an index into ExistingAddresses when position 0 is
        /// treated as a prompt row. For example, with Extra 1, ExistingAddresses[2] sits at spinner
        /// position 3, and setExistingAddress reads index SelectedItemPosition - 1.
        /// </summary>
        public int Extra = 1;
        
        LinearLayout addressButtonLayout;
        Button btnDeliveryAddress;
        Button btnPickupAddress;
        
        CardView roundDeliveryBtnLayout;
        CardView roundDeliveryInBtnLayout;
        CardView roundPickUpBtnLayout;
        CardView roundPickUpInBtnLayout;

        Spinner spnAddress;
        TextView txtStorePickAddress;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Inflates the layout without attaching it to the container and wires every control
        /// through initControls before the view is returned.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.fragment_select_address, container, false);
            initControls(view);
            return view;
        }

        /// <summary>
        /// Looks up the controls, attaches handlers and sets the starting delivery type from store
        /// and customer settings. Any exception is shown in an error dialog, and controls after the
        /// failing step are left unassigned.
        /// </summary>
        void initControls(View view)
        {
            try
            {
                addressButtonLayout = (LinearLayout)view.FindViewById(Resource.Id.layoutAddressBtn);

                roundDeliveryBtnLayout = (CardView)view.FindViewById(Resource.Id.roundDeliveryBtnLayout);
                roundDeliveryInBtnLayout = (CardView)view.FindViewById(Resource.Id.roundDeliveryBtnLayout);
                roundPickUpBtnLayout = (CardView)view.FindViewById(Resource.Id.roundPickUpBtnLayout);
                roundPickUpInBtnLayout = (CardView)view.FindViewById(Resource.Id.roundPickUpBtnLayout);

                btnDeliveryAddress = view.FindViewById<Button>(Resource.Id.btnDeliveryAddress);
                // Both button labels come from WorkContext rather than from layout resources.
                btnDeliveryAddress.Text = WorkContext.Instance.DeliveryButtonText;
                btnDeliveryAddress.Click += BtnDeliveryAddress_Click;

                btnPickupAddress = view.FindViewById<Button>(Resource.Id.btnPickupAddress);
                btnPickupAddress.Click += BtnPickupAddress_Click;
                btnPickupAddress.Text = WorkContext.Instance.PickupButtonText;

                // The toggle is shown only when the store allows both delivery and pickup. The
                // customer's saved type is then marked green and the other grey; any other saved
                // type leaves the layout's default colours in place.
                if (WorkContext.Instance.StoreIsAllowedDelivery && WorkContext.Instance.StoreIsAllowedPickup)
                {
                    this.addressButtonLayout.Visibility = ViewStates.Visible;
                    
                    selectedCustomerDeliveryType = WorkContext.Instance.Customer.CustomerDeliveryType;
                    if (selectedCustomerDeliveryType == Enums.CustomerDeliveryType.Delivery)
                    {
                        btnDeliveryAddress.SetBackgroundColor(Color.ParseColor("#5CB85C"));
                        btnPickupAddress.SetBackgroundColor(Color.ParseColor("#808080"));
                    }
                    else if (selectedCustomerDeliveryType == Enums.CustomerDeliveryType.Pickup)
                    {
                        btnDeliveryAddress.SetBackgroundColor(Color.ParseColor("#808080"));
                        btnPickupAddress.SetBackgroundColor(Color.ParseColor("#5CB85C"));
                    }
                }
                else
                {
                    // With at most one option allowed, the toggle is hidden and the type is forced
                    // to the allowed one. If neither is allowed, the field keeps its earlier
                    // value.
                    this.addressButtonLayout.Visibility = ViewStates.Gone;

                    if (WorkContext.Instance.StoreIsAllowedDelivery)
                    {
                        selectedCustomerDeliveryType = Enums.CustomerDeliveryType.Delivery;
                    }
                    else if (WorkContext.Instance.StoreIsAllowedPickup)
                    {
                        selectedCustomerDeliveryType = Enums.CustomerDeliveryType.Pickup;
                    }
                }

                txtSelectAddress = view.FindViewById<TextView>(Resource.Id.txtSelectAddress);
                spnAddress = view.FindViewById<Spinner>(Resource.Id.spnAddress);
                // The handler is attached before any adapter exists. Selections start arriving
                // once showAddresses sets an adapter or calls SetSelection.
                spnAddress.ItemSelected += SpnAddress_ItemSelected;

                txtStorePickAddress = (TextView)view.FindViewById(Resource.Id.txtStorePickAddress);
                // Every path in this class keeps the store pickup text hidden.
                txtStorePickAddress.Visibility = ViewStates.Gone;
			}
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.initControls");
            }
        }

        /// <summary>
        /// Ignores a tap on the type that is already active. Otherwise it switches the type,
        /// recolours both buttons and starts a reload. SyncData is async void, so this handler
        /// returns at SyncData's first await.
        /// </summary>
        void BtnDeliveryAddress_Click(object sender, EventArgs e)
        {
            if (selectedCustomerDeliveryType == Enums.CustomerDeliveryType.Delivery)
                return;

            selectedCustomerDeliveryType = Enums.CustomerDeliveryType.Delivery;

            btnDeliveryAddress.SetBackgroundColor(Color.ParseColor("#5CB85C"));
            btnPickupAddress.SetBackgroundColor(Color.ParseColor("#808080"));

            //Prevent multiple click
            btnPickupAddress.Enabled = false;
            // Both buttons stay disabled until SyncData's finally block runs, so a second tap
            // cannot start an overlapping load.
            btnDeliveryAddress.Enabled = false;

            SyncData();
        }

        /// <summary>
        /// Mirror of the delivery handler for pickup: it skips a repeat tap, recolours, disables
        /// both buttons and reloads.
        /// </summary>
        void BtnPickupAddress_Click(object sender, EventArgs e)
        {
            if (selectedCustomerDeliveryType == Enums.CustomerDeliveryType.Pickup)
                return;

            selectedCustomerDeliveryType = Enums.CustomerDeliveryType.Pickup;

            btnDeliveryAddress.SetBackgroundColor(Color.ParseColor("#808080"));
            btnPickupAddress.SetBackgroundColor(Color.ParseColor("#5CB85C"));

            //Prevent multiple click
            btnPickupAddress.Enabled = false;
            btnDeliveryAddress.Enabled = false;

            SyncData();
        }

        /// <summary>
        /// Rebinds the spinner from data already in the view models without fetching. Before the
        /// first SyncData both view models are null, so nothing is shown.
        /// </summary>
        public void SetDefaultSelect()
        {
            showAddresses();
        }

        /// <summary>
        /// Callers cannot await this method, and every exception is caught here and shown in a
        /// dialog. Shipping and new-address screens fetch addresses for the current type before
        /// binding. The billing screen fetches nothing here and binds BillingAddressItems as they
        /// stand.
        /// </summary>
        public async void SyncData()
        {
            try
            {
                // Made visible again on each sync because SpnAddress_ItemSelected hides the
                // spinner when the delivery list has a single item.
                spnAddress.Visibility = ViewStates.Visible;

                // This is raised here, so the host hears the type on every sync, including syncs
                // started by SetDefaultSelect callers and by button clicks, once for each.
                this.OnCustomerDeliveryTypeChanged?.Invoke(null, selectedCustomerDeliveryType);

                // The singletons are read again on every sync, and these fields are what the later
                // handlers use.
                _deliveryViewModel = DeliveryViewModel.Instance;
                _checkoutViewModel = CheckoutViewModel.Instance;

                switch (ParentScreenType)
                {
                    case DeliveryScreenType.CheckoutShipping:
                    case DeliveryScreenType.SelectNewAddress:
                        {                           
                            await _deliveryViewModel.GetSelectShippingAddresses(selectedCustomerDeliveryType);
                            break;
                        }
                    case DeliveryScreenType.CheckoutBilling:
                        {
                            // Billing has no delivery or pickup choice, so the toggle is hidden
                            // whenever this screen syncs.
                            this.addressButtonLayout.Visibility = ViewStates.Gone;
                            break;
                        }
                }
                // Runs only after the fetch has completed, so the adapter is built from the
                // refreshed AddressItems.
                showAddresses();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.SyncData");
            }
            finally
            {
                //Prevent multiple click
                btnPickupAddress.Enabled = true;
                // Runs even after a failed load, so the toggle never stays disabled.
                btnDeliveryAddress.Enabled = true;
            }
        }

        /// <summary>
        /// Fires for user picks and for selections made by code (SetSelection or a newly set
        /// adapter). It picks the item count from the view model for the screen, then routes the
        /// choice to setNewAddress or setExistingAddress.
        /// </summary>
        void SpnAddress_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
            try
            {
                int addressAdapterCount = 0;
                switch (ParentScreenType)
                {
                    case DeliveryScreenType.CheckoutShipping:
                    case DeliveryScreenType.SelectNewAddress:
                        {
                            addressAdapterCount = this._deliveryViewModel.AddressItems.Count;
                            break;
                        }
                    case DeliveryScreenType.CheckoutBilling:
                        {
                            // On billing, the last row is the new-address row, and choosing it
                            // ends here. Other billing rows fall through to the delivery-type
                            // checks below.
                            addressAdapterCount = this._checkoutViewModel.BillingAddressItems.Count;

                            if (e.Position == addressAdapterCount - 1)
                            {
                                //New
                                txtStorePickAddress.Visibility = ViewStates.Gone;
                                setNewAddress();
                                return;
                            }

                            break;
                        }
                }

                if (selectedCustomerDeliveryType == Enums.CustomerDeliveryType.Delivery)
                {
                    // A delivery list with one item hides both the spinner and its label.
                    if (addressAdapterCount == 1)
                    {
                        spnAddress.Visibility = ViewStates.Gone;
                        txtSelectAddress.Visibility = ViewStates.Gone;
                    }
                    
                    // Position 0 is mapped to 1 before Extra is subtracted. For example, with 4
                    // items and Extra 1, position 4 gives 3, which equals 4 - 1, so it counts as
                    // new; position 0 gives 0 and counts as existing. With a single item and Extra
                    // 1, position 0 gives 0, which equals 0, so the only row counts as new.
                    if (((e.Position == 0) ? 1 : e.Position) - Extra == addressAdapterCount -1 )
                    {
                        //New
                        txtStorePickAddress.Visibility = ViewStates.Gone;
                        setNewAddress();
                    }
                    else
                    {
                        //Existing
                        txtStorePickAddress.Visibility = ViewStates.Gone;
                        setExistingAddress();
                    }

                    
                }
                else if (selectedCustomerDeliveryType == Enums.CustomerDeliveryType.Pickup)
                {
                    txtStorePickAddress.Visibility = ViewStates.Gone;
                    // Pickup never offers a new address, so every pick is read as an existing
                    // address.
                    setExistingAddress();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.SpnAddress_ItemSelected");
            }
        }


        /// <summary>
        /// Binds the adapter for the current screen, preselects a row and reports its text through
        /// OnAddressesLoaded. Exceptions inside each branch are discarded without a dialog; the
        /// outer handler covers only code outside those branches.
        /// </summary>
        private void showAddresses()
        {
            try
            {



                switch (ParentScreenType)
                {
                    case DeliveryScreenType.CheckoutShipping:
                    case DeliveryScreenType.SelectNewAddress:
                        {
                            try
                            {
                                if (_deliveryViewModel != null)
                                {
                                    string selectedAddress = "";

                                    // Binding needs the address model, its ExistingAddresses and a
                                    // non-empty AddressItems. If any of these is missing, no
                                    // adapter is set, but OnAddressesLoaded is still raised with
                                    // selectedAddress left at its starting value.
                                    if (_deliveryViewModel.DeliveryAddressModel != null
                                        && _deliveryViewModel.DeliveryAddressModel.ExistingAddresses != null
                                        && _deliveryViewModel.AddressItems != null
                                        && _deliveryViewModel.AddressItems.Count > 0)
                                    {
                                        // The first address flagged IsSelected becomes the
                                        // default, and its index in ExistingAddresses is used
                                        // directly as an index into AddressItems.
                                        var defaultAddress = _deliveryViewModel.DeliveryAddressModel.ExistingAddresses
                                                        .FirstOrDefault(x => x.IsSelected);

                                        int selected = 0;
                                        if (defaultAddress != null)
                                        {
                                            spnAddress.Adapter = new SelectAddressAdapter(this.Activity, _deliveryViewModel.AddressItems, selectedCustomerDeliveryType);

                                            // For example, a default at index 2 with Extra 1 gives
                                            // SetSelection(3), and the reported text comes from
                                            // AddressItems[2].
                                            selected = _deliveryViewModel.DeliveryAddressModel.ExistingAddresses.IndexOf(defaultAddress);
                                            Extra = 1;

                                        }
                                        else
                                        {
                                            spnAddress.Adapter = new SelectAddressAdapter(this.Activity, _deliveryViewModel.AddressItems, selectedCustomerDeliveryType);

                                            // With no default, Extra is 0 only for the
                                            // SetSelection call below, so position 0 is selected
                                            // and AddressItems[0] supplies the text.
                                            Extra = 0;
                                        }

                                        if (_deliveryViewModel.AddressItems != null
                                        && _deliveryViewModel.AddressItems.Count > selected)
                                        {
                                            spnAddress.SetSelection(selected + Extra);

                                            selectedAddress = _deliveryViewModel.AddressItems[selected].Text;
                                        }
                                      
                                        // Extra is always back to 1 when this branch ends,
                                        // whichever path set it above.
                                        Extra = 1;
                                    }

                                    this.OnAddressesLoaded?.Invoke(null, selectedAddress);
                                }
                            }
                            catch (Exception)
                            {
                            }

                            break;
                        }
                    case DeliveryScreenType.CheckoutBilling:
                        {
                            try
                            {
                                if (_checkoutViewModel != null)
                                {
                                    // Billing uses a different label and adapter. It calls no
                                    // SetSelection here and reports the text of the first billing
                                    // item.
                                    txtSelectAddress.SetText(Resource.String.checkout_billing_address);

                                    if (_checkoutViewModel.BillingAddressItems != null
                                        && _checkoutViewModel.BillingAddressItems.Count > 0)
                                    {
                                        spnAddress.Adapter = new DeliverOnDropdownListAdapter(this.Activity, _checkoutViewModel.BillingAddressItems);

                                        // Billing always uses Extra 1. SpnAddress_ItemSelected's
                                        // delivery check uses this value, but setExistingAddress
                                        // indexes billing addresses without it.
                                        Extra = 1;

                                        var selectedAddress = _checkoutViewModel.BillingAddressItems[0].Text;
                                        this.OnAddressesLoaded?.Invoke(null, selectedAddress);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                            }

                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.showAddresses");
            }
        }
        
        /// <summary>
        /// Clears both ids to their "none" values (0 and -1) before reporting a new address with id
        /// 0.
        /// </summary>
        private void setNewAddress()
        { 
            this.SelectedAddressId = 0;
            this.SelectedServiceAreaId = -1;
            this.OnAddressSelected?.Invoke(null, new SelectedAddressType { AddressType = AddressType.NewAddress, AddressId = 0 });
        }

        /// <summary>
        /// Turns the current spinner position into an address, stores its id and service area, and
        /// reports it. Position 0 with Extra 1 on a non-billing screen is reported as the prompt
        /// row instead, and both ids are left as they were.
        /// </summary>
        private void setExistingAddress()
        {
            if ( Extra == 1 && spnAddress.SelectedItemPosition == 0 && this.ParentScreenType != DeliveryScreenType.CheckoutBilling )
            {
                this.OnAddressSelected?.Invoke(null, new SelectedAddressType { AddressType = AddressType.PromptTitle, AddressId = 0 });
                return;
            }

            try
            {
                AddressModel address = null;
                switch (ParentScreenType)
                {
                    case DeliveryScreenType.CheckoutShipping:
                    case DeliveryScreenType.SelectNewAddress:
                        {
                            // Returns without raising any event when the shipping address model or
                            // its list is missing.
                            if (this._deliveryViewModel.DeliveryAddressModel == null
                                || this._deliveryViewModel.DeliveryAddressModel.ExistingAddresses == null)
                                return;

                            // Runs once per selection cycle: it looks for CurrentAddressId, adopts
                            // it and moves the spinner onto it. The SetSelection call raises
                            // ItemSelected again, and by then SelectedAddressId is non-zero, so
                            // the later pass reads the spinner position instead.
                            if (this.SelectedAddressId == 0 && this.CurrentAddressId > 0 )
                            {
                                //Select Current Address                                
                                address = this._deliveryViewModel.DeliveryAddressModel.ExistingAddresses.FirstOrDefault(address => address.Id == this.CurrentAddressId);
                                if (address != null)
                                {
                                    int spinSelected = 0;

                                    try
                                    {
                                        spinSelected = this._deliveryViewModel.DeliveryAddressModel.ExistingAddresses.IndexOf(address);

                                        this.SelectedAddressId = this.CurrentAddressId;

                                        this.SelectedServiceAreaId = address.ServiceAreaId;

                                        if (this._deliveryViewModel.AddressItems != null
                                            && spinSelected >= 0
                                            && this._deliveryViewModel.AddressItems.Count > spinSelected)
                                        {
                                            // Extra is added here because ExistingAddresses
                                            // indexes sit Extra rows below spinner positions.
                                            spnAddress.SetSelection(spinSelected + Extra);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // The dialog text carries the spinner index and the three
                                        // list counts, so a mismatch between lists shows up in the
                                        // report.
                                        DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.setExistingAddress.checkoutshipping.0_spinSelectedIndex: " + spinSelected.ToString()
                                                                                               + " _spinCount: " + spnAddress.Count.ToString()
                                                                                               + " _modelAddressItemCount: " + _deliveryViewModel.AddressItems.Count.ToString()
                                                                                               + " _existingAddressCount : " + this._deliveryViewModel.DeliveryAddressModel.ExistingAddresses.Count );
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Used when CurrentAddressId is not in the list. The
                                        // selected row is mapped back to an address by subtracting
                                        // Extra. An out-of-range result is caught and shown in a
                                        // dialog with the counts.
                                        address = this._deliveryViewModel.DeliveryAddressModel.ExistingAddresses[this.spnAddress.SelectedItemPosition - Extra];

                                        this.SelectedAddressId = address.Id;

                                        this.SelectedServiceAreaId = address.ServiceAreaId;
                                    }
                                    catch (Exception ex)
                                    {
                                        DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.setExistingAddress.checkoutshipping.1_spinSelectedIndex: " + this.spnAddress.SelectedItemPosition.ToString()
                                                                                               + " _spinCount: " + spnAddress.Count.ToString()
                                                                                               + " _existingAddressCount : " + this._deliveryViewModel.DeliveryAddressModel.ExistingAddresses.Count);
                                    }
                                }
                            }
                            else
                            {
                                //Select default or previous position 
                                try
                                {
                                    // Used once an address id is already held or no current id is
                                    // set. For example, position 3 with Extra 1 reads
                                    // ExistingAddresses[2].
                                    address = this._deliveryViewModel.DeliveryAddressModel.ExistingAddresses[this.spnAddress.SelectedItemPosition - Extra];

                                    this.SelectedAddressId = address.Id;

                                    this.SelectedServiceAreaId = address.ServiceAreaId;
                                }
                                catch (Exception ex)
                                {
                                    DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.setExistingAddress.checkoutshipping.2_spinSelectedIndex: " + this.spnAddress.SelectedItemPosition.ToString()
                                                                                               + " _spinCount: " + spnAddress.Count.ToString()
                                                                                               + " _existingAddressCount : " + this._deliveryViewModel.DeliveryAddressModel.ExistingAddresses.Count);
                                }
                            }

                            break;
                        }
                    case DeliveryScreenType.CheckoutBilling:
                        {
                            // Billing addresses are read from PaymentInfoModel.BilingAddresses,
                            // and the method returns silently if that model or list is null.
                            if (this._checkoutViewModel.PaymentInfoModel == null
                                || this._checkoutViewModel.PaymentInfoModel.BilingAddresses == null)
                                return;

                            if (this.SelectedAddressId == 0 && this.CurrentAddressId > 0)
                            {
                                //Select Current Address
                                address = this._checkoutViewModel.PaymentInfoModel.BilingAddresses.FirstOrDefault(address => address.Id == this.CurrentAddressId);
                                if (address != null)
                                {
                                    int spinSelected = 0;

                                    try
                                    {
                                        // Unlike the shipping branch, billing spinner positions
                                        // match BilingAddresses indexes directly, so no Extra
                                        // offset is added or subtracted.
                                        spinSelected = this._checkoutViewModel.PaymentInfoModel.BilingAddresses.IndexOf(address);

                                        this.SelectedAddressId = this.CurrentAddressId;

                                        this.SelectedServiceAreaId = address.ServiceAreaId;

                                        if (this._checkoutViewModel.BillingAddressItems != null
                                            && spinSelected >= 0 
                                            && this._checkoutViewModel.BillingAddressItems.Count > spinSelected)
                                        {
                                            this.spnAddress.SetSelection(spinSelected);
                                        }
                                    }
                                    catch(Exception ex)
                                    {
                                        DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.setExistingAddress.checkoutBilling.0_spinSelectedIndex: " + spinSelected.ToString()
                                                                                               + " _spinCount: " + this.spnAddress.Count.ToString()
                                                                                               + " _modelAddressItemCount: " + _checkoutViewModel.BillingAddressItems.Count.ToString()
                                                                                               + "  _billingAddressCount " + this._checkoutViewModel.PaymentInfoModel.BilingAddresses.Count );
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Used when CurrentAddressId is not found among the
                                        // billing addresses; the spinner position itself is used
                                        // as the index.
                                        address = this._checkoutViewModel.PaymentInfoModel.BilingAddresses[this.spnAddress.SelectedItemPosition];

                                        this.SelectedAddressId = address.Id;

                                        this.SelectedServiceAreaId = address.ServiceAreaId;
                                    }
                                    catch (Exception ex)
                                    {
                                        DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.setExistingAddress.checkoutBilling.1_spinSelectedIndex: " + this.spnAddress.SelectedItemPosition.ToString()
                                                                                               + " _spinCount: " + this.spnAddress.Count.ToString()
                                                                                               + " _billingAddressCount " + this._checkoutViewModel.PaymentInfoModel.BilingAddresses.Count);
                                    }
                                }
                            }
                            else
                            {
                                //Select default or previous position 
                                try
                                {
                                    // Selects the billing address at the spinner's current
                                    // position whenever an id is already held or there is no
                                    // current id.
                                    address = this._checkoutViewModel.PaymentInfoModel.BilingAddresses[this.spnAddress.SelectedItemPosition];

                                    this.SelectedAddressId = address.Id;

                                    this.SelectedServiceAreaId = address.ServiceAreaId;
                                }
                                catch (Exception ex)
                                {
                                    DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.setExistingAddress.checkoutBilling.2_spinSelectedIndex: " + this.spnAddress.SelectedItemPosition.ToString()
                                                                                               + " _spinCount: " + this.spnAddress.Count.ToString()
                                                                                               + " _billingAddressCount " + this._checkoutViewModel.PaymentInfoModel.BilingAddresses.Count);
                                }
                            }

                            break;
                        }
                }

                // Raised after either branch, even when an inner catch showed a dialog. In that
                // case it carries whatever SelectedAddressId held before.
                this.OnAddressSelected?.Invoke(null, new SelectedAddressType { AddressType = AddressType.ExistingAddress, AddressId = this.SelectedAddressId });
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "SelectAddressFragment.setExistingAddress");
            }
        }

    }
}
