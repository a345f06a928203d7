/*
 * Lists the customer's saved addresses and switches in place between that list and an embedded
 * NewAddressFragment used for adding, editing and deleting. Addresses come from the shared
 * MyAccountViewModel instance: syncData awaits GetAddresses and then updateAddresses builds an
 * AddressAdapter over CustomerAddressListModel.Addresses. Opening the editor hides the list and
 * the add button and changes the title. The child's events (call started, saved, delete requested)
 * drive the loading overlay and the return to the list. The host MyAccountActivity's OnBack event
 * is used so a back press first closes the editor and only then finishes the activity.
 */
using Android.App;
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
using System;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class AddressesFragment : BaseFragment
    {
        /// <summary>
        /// Taken from MyAccountViewModel.Instance in OnCreateView, so it is null until the view is
        /// created.
        /// </summary>
        private MyAccountViewModel _accountViewModel = null;

        /// <summary>
        /// Child fragment declared in the layout, looked up in initControls and kept hidden except
        /// while adding or editing.
        /// </summary>
        NewAddressFragment newAddressFragment;
        AddressAdapter addressAdapter;
        LinearLayout addressesLayout;
        ExpandableGridView gridAddresses;
        TextView txtTitle;
        TextView txtNoAddresses;
        Button btnAddNew;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var rootView = inflater.Inflate(Resource.Layout.addresses, container, false);
            _accountViewModel = MyAccountViewModel.Instance;

            initControls(rootView);
            syncData();

            return rootView;
        }

        private void initControls(global::Android.Views.View view)
        {
            LoadingOverlay = view.FindViewById(Resource.Id.root_loading);
            SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.scl_content);
            InitClearFocus();
            BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btn_move_top);
            BtnMoveTop.Click += BtnMoveTop_Click;

            newAddressFragment = ChildFragmentManager.FindFragmentById(Resource.Id.newAddressFragment) as NewAddressFragment;
            // The editor starts hidden so the list shows first; its three events below are how it
            // reports back to this fragment.
            newAddressFragment.View.Visibility = ViewStates.Gone;
            newAddressFragment.OnAddressCallStarted += OnAddressCallStarted;
            newAddressFragment.OnAddressSaved += OnAddressSaved;
            newAddressFragment.OnAddressDeleteRequested += OnAddressDeleteRequested;

            addressesLayout = view.FindViewById<LinearLayout>(Resource.Id.addresses_list);
            gridAddresses = view.FindViewById<ExpandableGridView>(Resource.Id.grid_addresses);
            gridAddresses.SetExpandedHeight(true);
            gridAddresses.ItemClick += GridAddresses_ItemClick;
            txtTitle = view.FindViewById<TextView>(Resource.Id.txt_title);
            txtNoAddresses = view.FindViewById<TextView>(Resource.Id.txt_no_addresses);
            txtNoAddresses.Visibility = ViewStates.Gone;
            btnAddNew = view.FindViewById<Button>(Resource.Id.btn_add_new);
            btnAddNew.Click += BtnAddNew_Click;

            ((MyAccountActivity)ParentActivity).OnBack += this.Activity_OnBack;
            ((MyAccountActivity)ParentActivity).OnUnBindBack += this.Activity_OnUnBindBack;
        }

        /// <summary>
        /// Detaches both handlers from the host, including this one, so the activity stops calling
        /// into this fragment after it fires.
        /// </summary>
        void Activity_OnUnBindBack(object sender, EventArgs e)
        {
            ((MyAccountActivity)ParentActivity).OnBack -= this.Activity_OnBack;
            ((MyAccountActivity)ParentActivity).OnUnBindBack -= this.Activity_OnUnBindBack;
        }

        /// <summary>
        /// If the editor is open, back returns to the list and resets the title to menu_address
        /// without leaving; otherwise the host activity is finished.
        /// </summary>
        void Activity_OnBack(object sender, EventArgs e)
        {
            if (newAddressFragment.View.Visibility == ViewStates.Visible)
            {
                addressesLayout.Visibility = ViewStates.Visible;
                btnAddNew.Visibility = ViewStates.Visible;
                newAddressFragment.View.Visibility = ViewStates.Gone;
                txtTitle.SetText(Resource.String.menu_address);
            }
            else
            {
                this.Activity.Finish();
            }
        }

        private void GridAddresses_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            OnAddressEdited(e.Position);
        }

        /// <summary>
        /// updateAddresses reads CustomerAddressListModel, so it runs only after GetAddresses has
        /// been awaited.
        /// </summary>
        private async void syncData()
        {
            ShowLoadingOverlay();

            await _accountViewModel.GetAddresses();

            updateAddresses();

            HideLoadingOverlay();
        }

        private void updateAddresses()
        {
            try
            {
                // A null model or list is raised as an exception so the catch below reports it in
                // the error dialog.
                if (_accountViewModel.CustomerAddressListModel is null)
                {
                    throw new ArgumentNullException("_accountViewModel.CustomerAddressListModel is null");
                }

                if (_accountViewModel.CustomerAddressListModel.Addresses is null)
                {
                    throw new ArgumentNullException("_accountViewModel.CustomerAddressListModel.Addresses is null");
                }

                // An empty list still gets an adapter; only the no-addresses text changes, e.g.
                // Count 0 shows it and Count 3 hides it.
                if (_accountViewModel.CustomerAddressListModel.Addresses.Count > 0)
                {
                    txtNoAddresses.Visibility = ViewStates.Gone;
                }
                else
                {
                    txtNoAddresses.Visibility = ViewStates.Visible;
                }

                // A new adapter is built on each refresh and kept in addressAdapter, which
                // OnAddressSaved and OnAddressDeleted later notify.
                addressAdapter = new AddressAdapter(this.ParentActivity, Resource.Layout.address_item_adapter, _accountViewModel.CustomerAddressListModel.Addresses);
                gridAddresses.Adapter = addressAdapter;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "AddressesFragment.updateAddresses");
            }
        }

        /// <summary>
        /// Switches to the editor in SaveNewCustomerAddress mode before awaiting
        /// AddNewCustomerAddress; if that throws, the overlay is still hidden in finally, but the
        /// list stays hidden.
        /// </summary>
        private async void BtnAddNew_Click(Object sender, EventArgs e)
        {
            ShowLoadingOverlay();
            try
            {
                addressesLayout.Visibility = ViewStates.Gone;
                btnAddNew.Visibility = ViewStates.Gone;

                txtTitle.SetText(Resource.String.address_add_new);
                newAddressFragment.View.Visibility = ViewStates.Visible;
                newAddressFragment.UpdateViewsStatus(AddressEditType.SaveNewCustomerAddress);

                await newAddressFragment.AddNewCustomerAddress();

            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "AddressesFragment.BtnAddNew_Click");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        /// <summary>
        /// The editor signals that a call has begun; the matching hide happens in OnAddressSaved.
        /// </summary>
        private void OnAddressCallStarted(object sender, string e)
        {
            ShowLoadingOverlay();
        }

        /// <summary>
        /// The string carries an error message: null or empty means success, so the list, add
        /// button and title are restored and the grid is notified; any other value only hides the
        /// overlay and leaves the editor open. Exceptions thrown here are caught and ignored.
        /// </summary>
        private void OnAddressSaved(object sender, string e)
        {
            try
            {
                HideLoadingOverlay();

                if (String.IsNullOrEmpty(e))
                {
                    txtTitle.SetText(Resource.String.menu_address);
                    if (addressAdapter is not null)
                    {
                        addressAdapter.NotifyDataSetChanged();
                    }
                    addressesLayout.Visibility = ViewStates.Visible;
                    btnAddNew.Visibility = ViewStates.Visible;
                    if (newAddressFragment is not null && newAddressFragment.View is not null)
                    {
                        newAddressFragment.View.Visibility = ViewStates.Gone;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletion needs confirmation: only the ok_text button runs DeleteAddress, and the cancel
        /// button just closes the dialog.
        /// </summary>
        public void OnAddressDeleteRequested(object sender, AddressModel address)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(ParentActivity);
            AlertDialog alert = builder.Create();

            alert.SetMessage(GetString(Resource.String.address_list_delete_confirm_message));

            alert.SetButton2(GetString(Resource.String.ok_text), async (c, ev) =>
            {
                try
                {
                    this.ShowLoadingOverlay();
                    await _accountViewModel.DeleteAddress(address);
                    // Success is passed as a null message so OnAddressDeleted returns to the list;
                    // on failure ex.Message is passed, which only hides the overlay, and the error
                    // dialog is also shown.
                    OnAddressDeleted(null, null);
                }
                catch (Exception ex)
                {
                    OnAddressDeleted(null, ex.Message);
                    DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "AddressesFragment.OnAddressDeleteRequested");
                }
            });

            alert.SetButton(GetString(Resource.String.cancel_text), (c, ev) =>
            {
                // Nothing happens
            });

            alert.Show();
        }

        /// <summary>
        /// Uses the same null-or-empty-means-success convention as OnAddressSaved, returning to the
        /// list and refreshing the grid.
        /// </summary>
        public void OnAddressDeleted(object sender, String e)
        {
            HideLoadingOverlay();

            if (String.IsNullOrEmpty(e))
                {
                txtTitle.SetText(Resource.String.menu_address);
                addressAdapter.NotifyDataSetChanged();
                addressesLayout.Visibility = ViewStates.Visible;
                btnAddNew.Visibility = ViewStates.Visible;
                newAddressFragment.View.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Opens the editor in EditExistingCustomerAddress mode for the tapped grid position, then
        /// hides the overlay after the load.
        /// </summary>
        public async void OnAddressEdited(int position)
        {
            ShowLoadingOverlay();
            txtTitle.SetText(Resource.String.address_edit_title);
            addressesLayout.Visibility = ViewStates.Gone;
            btnAddNew.Visibility = ViewStates.Gone;
            newAddressFragment.View.Visibility = ViewStates.Visible;
            newAddressFragment.UpdateViewsStatus(AddressEditType.EditExistingCustomerAddress);

            // The address is loaded only when position is inside the list, e.g. position 2 with 3
            // addresses loads Addresses[2]; otherwise the editor is shown without loading data.
            if (_accountViewModel.CustomerAddressListModel is not null && _accountViewModel.CustomerAddressListModel.Addresses is not null
                && _accountViewModel.CustomerAddressListModel.Addresses.Count > position)
            {
                await newAddressFragment.EditExistingCustomerAddress(_accountViewModel.CustomerAddressListModel.Addresses[position]);
            }

            HideLoadingOverlay();
        }
    }
}
