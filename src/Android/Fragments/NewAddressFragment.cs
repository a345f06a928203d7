/*
 * Edits one customer address in an Android fragment. The host first sets an edit mode with
 * UpdateViewsStatus, then supplies data through UpdateAddressData or the Add/Edit loaders, which
 * fill the text fields and the country and state spinners. Picking a country switches the zip
 * field between a 5-character numeric form and a 7-character text form that is regrouped with
 * spaces, and reloads that country's states from MyAccountViewModel. Saving checks the fields
 * locally, copies them into the shared edit model, asks the view model to verify the address, then
 * adds or updates it depending on the mode. Results reach the host only through the public event
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// Holds one address at a time: _addressDetail is what is shown, and _address wraps it for the
    /// save calls.
    /// </summary>
    public class NewAddressFragment : BaseFragment
    {
        /// <summary>
        /// Holds 5 or 7, matching the length filter set on the zip field. EtZip_TextChanged also
        /// reads it as the switch that turns on space grouping, which only the value 7 enables.
        /// </summary>
        int maxLengthOfZip = 5;
        /// <summary>
        /// Raised with an empty string just before the form's values are copied into the model and
        /// sent for verification.
        /// </summary>
        public EventHandler<string> OnAddressCallStarted;
        /// <summary>
        /// Carries the save outcome: an empty string on success, the service's message, "Cancelled"
        /// when the user declines an unverified address, or an exception message.
        /// </summary>
        public EventHandler<string> OnAddressSaved;
        /// <summary>
        /// Raised with the currently shown model and a null sender. The deletion itself is left to
        /// the listener.
        /// </summary>
        public EventHandler<AddressModel> OnAddressDeleteRequested;
        /// <summary>
        /// Receives the zip text after each change, already regrouped when the 7-character form is
        /// active.
        /// </summary>
        public EventHandler<string> OnZipCodeChanged;
        DeliveryViewModel _deliveryViewModel;
        MyAccountViewModel _accountViewModel;
        /// <summary>
        /// Set by UpdateAddressData and supplies the country and state lists. After that call it is
        /// the same object as _address.Address, so a state list refilled here is also what
        /// SaveAddress reads.
        /// </summary>
        AddressModel _addressDetail;
        /// <summary>
        /// The wrapper passed to AddAddress and SaveEditAddress. SaveAddress and validateInputs
        /// read it, so it must be set before either runs.
        /// </summary>
        CustomerAddressEditModel _address;
        /// <summary>
        /// Chosen by UpdateViewsStatus. It decides whether UpdateAddressData fills or clears the
        /// fields, and whether a save edits or adds.
        /// </summary>
        AddressEditType _editType;
        EditText etFirstname, etLastname, etStreet1, etStreet2, etCity, etZip, etEmail, etPhone;
        /// <summary>
        /// True only while EtZip_TextChanged rewrites the zip text itself. This lets the nested
        /// TextChanged that the rewrite raises recognise its own change.
        /// </summary>
        bool isZipFormatting = false;
        TextView txtCountry;
        Spinner spnCountry;
        Spinner spnProvince;
        LinearLayout buttonsLayout;
        Button btnDelete;
        Button btnAddAddress;
        Button btnSave;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        /// Both view-model singletons are fetched before initControls, so every handler wired there
        /// can use them.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_address, container, false);
            _deliveryViewModel = DeliveryViewModel.Instance;
            _accountViewModel = MyAccountViewModel.Instance;

            //UI initialization
            initControls(view);
            return view;
        }
        /// <summary>
        /// Looks up every control and attaches the zip, button and country handlers; these are the
        /// fragment's only links to user input. A failure is shown in a dialog instead of being
        /// thrown, so OnCreateView still returns the view.
        /// </summary>
        void initControls(View view)
        {
            try
            {
                etFirstname = view.FindViewById<EditText>(Resource.Id.etFirstNameAddress);
                etLastname = view.FindViewById<EditText>(Resource.Id.etLastNameAddress);
                etStreet1 = view.FindViewById<EditText>(Resource.Id.etStreet1Address);
                etStreet2 = view.FindViewById<EditText>(Resource.Id.etStreet2Address);
                etCity = view.FindViewById<EditText>(Resource.Id.etCityAddress);
                etZip = view.FindViewById<EditText>(Resource.Id.etZipAddress);
                etZip.TextChanged += EtZip_TextChanged;
                etEmail = view.FindViewById<EditText>(Resource.Id.etEmailAddress);
                etPhone = view.FindViewById<EditText>(Resource.Id.etPhoneAddress);
                spnProvince = view.FindViewById<Spinner>(Resource.Id.spnStateAddress);
                buttonsLayout = view.FindViewById<LinearLayout>(Resource.Id.buttonsLayout);
                btnSave = view.FindViewById<Button>(Resource.Id.btnSaveAddress);
                btnSave.Click += BtnSave_Click;
                btnDelete = view.FindViewById<Button>(Resource.Id.btnDeleteAddress);
                btnDelete.Click += BtnDelete_Click;
                btnAddAddress = view.FindViewById<Button>(Resource.Id.btnAddAddress);
                btnAddAddress.Click += BtnAddAddress_Click;
                txtCountry = view.FindViewById<TextView>(Resource.Id.txtCountryAddress);
                spnCountry = view.FindViewById<Spinner>(Resource.Id.spnCountryAddress);
                spnCountry.ItemSelected += SpnCountry_ItemSelected;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "NewAddressFragment.initControls");
            }
        }

        private void EtZip_TextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {

            // The event's text is copied into a string. Only the plain 5-character path forwards
            // it, because the formatting path reads the field again after rewriting it.
            string txt = new String(e.Text.ToArray());
            // The guard stops the nested TextChanged from reformatting again; that nested call
            // forwards nothing, since the outer call forwards the formatted text.
            if (maxLengthOfZip == 7 && !isZipFormatting)
            {
                isZipFormatting = true;
                txt = etZip.Text;
                // Spaces are removed first, so text that is already grouped is regrouped from
                // scratch rather than receiving extra separators.
                String text = Regex.Replace(txt, @" ", "");
                // The space-free text goes to StringHelper.chunkFormatted with a space separator
                // and a chunk size of 3.
                String format = StringHelper.chunkFormatted(text, " ", 3);
                etZip.Text = format;
                // Assigning Text moves the cursor, so it is put back at the end to let typing
                // continue after the last character.
                etZip.SetSelection(etZip.Text.Length);

                OnZipCodeChanged?.Invoke(sender, format);
                // The flag is cleared only after the event is forwarded. A handler that assigns
                // etZip.Text during the forward therefore gets no regrouping.
                isZipFormatting = false;
            }
            else if (!isZipFormatting)
            {
                OnZipCodeChanged?.Invoke(sender, txt);
            }

        }

        /// <summary>
        /// Nothing is removed here; only the request is forwarded.
        /// </summary>
        private void BtnDelete_Click(object sender, EventArgs e)
        {
            OnAddressDeleteRequested?.Invoke(null, _addressDetail);
        }
        /// <summary>
        /// The save and add buttons share SaveAddress. Whether it edits or adds depends on
        /// _editType, not on which button was pressed.
        /// </summary>
        private void BtnSave_Click(object sender, EventArgs e)
        {
            SaveAddress();
        }
        private void BtnAddAddress_Click(object sender, EventArgs e)
        {
            SaveAddress();
        }

        private async void SpnCountry_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                // The list position maps straight to AvailableCountries, so the spinner's adapter
                // must be built from that same list, as showCountries does. Value is parsed as an
                // integer id.
                int countryId = Convert.ToInt32(_addressDetail.AvailableCountries[e.Position].Value);
                // The country is stored in the model here, at selection time. validateInputs and
                // SaveAddress depend on this value and never read the country spinner.
                _address.Address.CountryId = countryId; _address.Address.CountryName=_addressDetail.AvailableCountries[e.Position].Text;
                // Country id 2 gets the 7-character text form, and every other id gets the
                // 5-character numeric form.
                if (countryId == 2)
                {
                    maxLengthOfZip = 7;
                    // SetFilters replaces any earlier filter list, so switching countries never
                    // stacks length limits.
                    etZip.SetFilters(new IInputFilter[]
                    {
                        new InputFilterLengthFilter(7)
                    });
                    // Plain text input type so letters can be typed into the 7-character form.
                    etZip.InputType = InputTypes.ClassText;

                }
                else
                {
                    maxLengthOfZip = 5;
                    etZip.SetFilters(new IInputFilter[]
                   {
                        new InputFilterLengthFilter(5),

                   });
                    etZip.InputType = InputTypes.ClassNumber;
                    // Leaving the text form can leave letters behind. For example "A1B2C3" is
                    // cleared, while "12345" stays.
                    if (!etZip.Text.All(char.IsDigit))
                    {
                        etZip.Text = string.Empty;
                    }

                }

                // The existing list object is cleared in place rather than replaced. This keeps it
                // shared with _address.Address, which SaveAddress reads.
                if (_addressDetail.AvailableStates == null)
                    _addressDetail.AvailableStates = new SelectList();
                else
                    _addressDetail.AvailableStates.Clear();
                // The lookup uses the raw Value string of the selected country, not the parsed id.
                var newStates = await _accountViewModel.GetStates(_addressDetail.AvailableCountries[e.Position].Value);
                // A later country choice has taken over the list; its own call fills it.
                if (spnCountry.SelectedItemPosition != e.Position)
                    return;
                // Reached only by the call whose country is still selected, so its result fills
                // the emptied list.
                _addressDetail.AvailableStates.AddRange(newStates);
                // A new adapter is built over the refilled list, and the stored StateProvinceId is
                // selected when it appears in it.
                showStates();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CustomerInformationFragment.SpnContact_ItemSelected");
            }
        }

        /// <summary>
        /// Must be called before UpdateAddressData, which reads _editType to decide whether to show
        /// the model's values or blank fields.
        /// </summary>
        public void UpdateViewsStatus(AddressEditType type)
        {
            _editType = type;
            switch (_editType)
            {
                case AddressEditType.CreateBillingAddress:
                    buttonsLayout.Visibility = ViewStates.Gone;
                    btnAddAddress.Visibility = ViewStates.Gone;
                    break;
                case AddressEditType.CreateShippingAddress:
                case AddressEditType.SaveNewCustomerAddress:
                    buttonsLayout.Visibility = ViewStates.Gone;
                    btnAddAddress.Visibility = ViewStates.Visible;
                    break;
                case AddressEditType.EditExistingCustomerAddress:
                    buttonsLayout.Visibility = ViewStates.Visible;
                    btnAddAddress.Visibility = ViewStates.Gone;
                    break;
                // Any other type is still stored but leaves both visibilities as they were.
                default:
                    break;
            }
        }
        /// <summary>
        /// A null model clears _addressDetail and touches nothing else, leaving the fields and
        /// spinners as they were.
        /// </summary>
        public void UpdateAddressData(AddressModel address)
        {
            try
            {
                _addressDetail = address;
                if (address != null)
                {
                    // Only the edit mode shows the model's values. Every create mode blanks the
                    // fields but still uses the model's lists and ids for the spinners.
                    if (_editType == AddressEditType.EditExistingCustomerAddress)
                    {
                        etFirstname.Text = address.FirstName;
                        etLastname.Text = address.LastName;
                        etStreet1.Text = address.Address1;
                        etStreet2.Text = address.Address2;
                        etCity.Text = address.City;
                        etZip.Text = address.ZipPostalCode;
                        etEmail.Text = address.Email;
                        etPhone.Text = address.PhoneNumber;
                    }
                    else
                    {
                        etFirstname.Text = string.Empty;
                        etLastname.Text = string.Empty;
                        etStreet1.Text = string.Empty;
                        etStreet2.Text = string.Empty;
                        etCity.Text = string.Empty;
                        etZip.Text = string.Empty;
                        etEmail.Text = string.Empty;
                        etPhone.Text = string.Empty;
                    }
                    // Selecting a country here leads to SpnCountry_ItemSelected, which resets the
                    // zip form and reloads the states asynchronously.
                    showCountries();
                    // Shows the states the model arrived with straight away, before the country
                    // handler replaces them.
                    showStates();
                    // Set when absent or holding another model; the Add and Edit loaders assign
                    // _address themselves before calling here with its own Address.
                    if (_address == null || _address.Address != address)
                    {
                        _address = new CustomerAddressEditModel
                        {
                            Address = address
                        };
                    }

                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "NewAddressFragment.UpdateAddressData");
            }
        }
        /// <summary>
        /// Builds the country adapter over the model's list and selects the entry whose parsed
        /// Value equals CountryId. For example, with CountryId 2 and values "1","2","3", position 1
        /// is selected. Without a match the spinner stays where the adapter left it.
        /// </summary>
        private void showCountries()
        {
            try
            {

                var countryAdapter = new DeliverOnDropdownListAdapter(ParentActivity, _addressDetail.AvailableCountries);
                spnCountry.Adapter = countryAdapter;

                SelectListItem selectedCountry = _addressDetail.AvailableCountries.FirstOrDefault(x => Convert.ToInt32(x.Value) == _addressDetail.CountryId);
                if (selectedCountry != null)
                {
                    var index = _addressDetail.AvailableCountries.IndexOf(selectedCountry);
                    if (index >= 0)
                    {
                        spnCountry.SetSelection(index);
                    }
                }

            }
            catch (Exception ex)
            {
                // Rewrapped with the spinner name in the message, then caught by the caller's
                // handler, such as the one in UpdateAddressData. A non-numeric Value, which makes
                // Convert.ToInt32 throw, ends up here.
                throw new Exception("DeliverOnDropdownListAdapter spnCountry " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Mirrors showCountries for states, matching the parsed Value against StateProvinceId. An
        /// empty list yields an empty spinner with no selection.
        /// </summary>
        private void showStates()
        {
            try
            {

                var provinceAdapter = new DeliverOnDropdownListAdapter(ParentActivity, _addressDetail.AvailableStates);
                spnProvince.Adapter = provinceAdapter;
                SelectListItem selectedState = _addressDetail.AvailableStates.FirstOrDefault(x => Convert.ToInt32(x.Value) == _addressDetail.StateProvinceId);

                if (selectedState != null)
                {
                    var index = _addressDetail.AvailableStates.IndexOf(selectedState);
                    if (index >= 0)
                    {
                        spnProvince.SetSelection(index);
                    }
                }

            }
            catch (Exception ex)
            {
                // Rewrapped and passed up the same way as in showCountries. From the country
                // handler it reaches that handler's own error dialog.
                throw new Exception("DeliverOnDropdownListAdapter spnProvince " + ex.Message, ex);
            }
        }
        /// <summary>
        /// Loads a fresh add-model from the view model. _address is assigned before
        /// UpdateAddressData, so that call finds its own Address already wrapped and keeps the
        /// loaded wrapper.
        /// </summary>
        public async Task AddNewCustomerAddress()
        {
            try
            {
                _address = await _accountViewModel.GetAddAddress();
                if (_address != null)
                    UpdateAddressData(_address.Address);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "NewAddressFragment.AddNewCustomerAddress");
            }
        }
        /// <summary>
        /// Makes no service call. The given model is wrapped in a new CustomerAddressEditModel
        /// unless _address already holds that exact object.
        /// </summary>
        public void AddNewCustomerAddress(AddressModel NewAddressModel)
        {
            UpdateAddressData(NewAddressModel);
        }
        /// <summary>
        /// Same pattern as the add loader, using GetEditAddress. _editType should already be
        /// EditExistingCustomerAddress so the fields are filled rather than blanked.
        /// </summary>
        public async Task EditExistingCustomerAddress(AddressModel address)
        {
            try
            {
                _address = await _accountViewModel.GetEditAddress(address);
                if (_address != null)
                    UpdateAddressData(_address.Address);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "NewAddressFragment.EditExistingCustomerAddress");
            }
        }
        /// <summary>
        /// Every check runs without an early return, so all invalid fields are marked at once.
        /// Backgrounds are reset first so fields corrected since the last attempt lose their red
        /// border. Street2 is the only optional text field.
        /// </summary>
        bool validateInputs()
        {
            bool result = true;
            try
            {
                var firstName = etFirstname.Text;
                var lastName = etLastname.Text;
                var street1 = etStreet1.Text;
                var street2 = etStreet2.Text;
                var city = etCity.Text;
                var zip = etZip.Text;
                var email = etEmail.Text;
                var phone = etPhone.Text;
                etFirstname.SetBackgroundResource(Resource.Drawable.BlackBorderLineEditText);
                etLastname.SetBackgroundResource(Resource.Drawable.BlackBorderLineEditText);
                etStreet1.SetBackgroundResource(Resource.Drawable.BlackBorderLineEditText);
                etStreet2.SetBackgroundResource(Resource.Drawable.BlackBorderLineEditText);
                etCity.SetBackgroundResource(Resource.Drawable.BlackBorderLineEditText);
                etZip.SetBackgroundResource(Resource.Drawable.BlackBorderLineEditText);
                etEmail.SetBackgroundResource(Resource.Drawable.BlackBorderLineEditText);
                etPhone.SetBackgroundResource(Resource.Drawable.BlackBorderLineEditText);

                if (string.IsNullOrEmpty(firstName))
                {
                    etFirstname.Error = "Enter first name";
                    result = false;
                    etFirstname.SetBackgroundResource(Resource.Drawable.RedBorderLineInput);
                }
                if (string.IsNullOrEmpty(lastName))
                {
                    etLastname.Error = "Enter last name";
                    result = false;
                    etLastname.SetBackgroundResource(Resource.Drawable.RedBorderLineInput);
                }
                // The check reads the id stored by the country handler. The error is shown on the
                // spinner's selected view, cast to TextView.
                if (_address.Address.CountryId == null || _address.Address.CountryId == 0)
                {
                    ((TextView)spnCountry.SelectedView).Error = "Select country";
                    result = false;
                }

               
                if (string.IsNullOrEmpty(street1))
                {
                    etStreet1.Error = "Enter street1";
                    result = false;
                    etStreet1.SetBackgroundResource(Resource.Drawable.RedBorderLineInput);
                }
                if (string.IsNullOrEmpty(city))
                {
                    etCity.Error = "Enter city";
                    result = false;
                    etCity.SetBackgroundResource(Resource.Drawable.RedBorderLineInput);
                }
                if (string.IsNullOrEmpty(zip))
                {
                    etZip.Error = "Enter zip code";
                    result = false;
                    etZip.SetBackgroundResource(Resource.Drawable.RedBorderLineInput);
                }
                if (string.IsNullOrEmpty(email))
                {
                    etEmail.Error = "Enter email";
                    result = false;
                    etEmail.SetBackgroundResource(Resource.Drawable.RedBorderLineInput);
                }
                else if (!global::Android.Util.Patterns.EmailAddress.Matcher(email).Matches())
                {
                    etEmail.Error = "Wrong email";
                    result = false;
                    etEmail.SetBackgroundResource(Resource.Drawable.RedBorderLineInput);
                }
                if (string.IsNullOrEmpty(phone))
                {
                    etPhone.Error = "Enter phone number";
                    result = false;
                    etPhone.SetBackgroundResource(Resource.Drawable.RedBorderLineInput);
                }
                else if (phone.Length < 10)
                {
                    etPhone.Error = "The phone should have at least 10 numbers";
                    result = false;
                    etPhone.SetBackgroundResource(Resource.Drawable.RedBorderLineInput);
                }
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Runs as async void from the buttons, so its result reaches callers only through the
        /// events. Local validation failure returns silently, before OnAddressCallStarted is
        /// raised.
        /// </summary>
        public async void SaveAddress()
        {

            try
            {
                if (!validateInputs())
                    return;
                // A model with no wrapper or no Address raises no events at all, even after
                // validation passes.
                if (_address != null && _address.Address != null)
                {
                    OnAddressCallStarted?.Invoke(null, "");
                    _address.Address.FirstName = etFirstname.Text;
                    _address.Address.LastName = etLastname.Text;
                    _address.Address.Address1 = etStreet1.Text;
                    _address.Address.Address2 = etStreet2.Text;
                    _address.Address.City = etCity.Text;
                    _address.Address.ZipPostalCode= etZip.Text;
                    _address.Address.Email = etEmail.Text;
                    _address.Address.PhoneNumber = etPhone.Text;

                    // The state is copied only when the spinner position is a valid index. For
                    // example, with 3 states, position 2 is used, while position -1 keeps the
                    // earlier StateProvinceId. The country was already stored at selection time.
                    if (_address.Address.AvailableStates != null && _address.Address.AvailableStates.Count > 0
                        && spnProvince.SelectedItemPosition >= 0
                        && _address.Address.AvailableStates.Count > spnProvince.SelectedItemPosition)
                    {
                        _address.Address.StateProvinceId = Convert.ToInt32(_address.Address.AvailableStates[spnProvince.SelectedItemPosition].Value);
                        _address.Address.StateProvinceName = _address.Address.AvailableStates[spnProvince.SelectedItemPosition].Text;
                    }

                    // A failed verification does not stop the save. It hands the choice to the
                    // user.
                    if (await _accountViewModel.ValidateAddress(_address.Address))
                        saveValidatedAddress();
                    else
                    {
                        var alert = new AlertDialog.Builder(ParentActivity);
                        alert.SetTitle("");
                        alert.SetMessage("This address cannot be verified. Are you sure that you want to continue?");
                        // Not cancelable, so the dialog closes only through Yes or No, and each of
                        // those leads to an OnAddressSaved.
                        alert.SetCancelable(false);
                        alert.SetPositiveButton("Yes", (sender, args) =>
                        {
                            saveValidatedAddress();
                        });
                        alert.SetNegativeButton("No", (sender, args) =>
                        {
                            OnAddressSaved?.Invoke(null, "Cancelled");
                        });
                        alert.Show();
                    }

                }

            }
            catch (Exception ex)
            {
                // An exception after the call started still reports an outcome to the listener.
                OnAddressSaved?.Invoke(null, ex.Message);
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "NewAddressFragment.SaveAddress");
            }
        }
        /// <summary>
        /// Sends _address to SaveEditAddress, keyed by the address Id, in edit mode, or to
        /// AddAddress otherwise. A returned string is treated as an error message.
        /// </summary>
        async void saveValidatedAddress()
        {
            try
            {
                string result = "";
                if (_editType == AddressEditType.EditExistingCustomerAddress)
                {
                    result = await _accountViewModel.SaveEditAddress(_address.Address.Id, _address);
                }
                else
                {
                    result = await _accountViewModel.AddAddress(_address);
                }
                // An empty result means success. The form is then reset for another entry.
                if (string.IsNullOrEmpty(result))
                {
                    etFirstname.Text = "";
                    etLastname.Text = "";
                    etStreet1.Text = "";
                    etStreet2.Text = "";
                    etCity.Text = "";
                    // Moving the country spinner to position 0 leads to its handler, which stores
                    // that country, reapplies its zip form and reloads the states.
                    spnCountry.SetSelection(0);
                    spnProvince.SetSelection(0);
                    etZip.Text = "";
                    etEmail.Text = "";
                    etPhone.Text = "";
                }
                else
                {
                    DialogHelper.ShowNormalDialog(ParentActivity, result);
                }

                // Raised for both outcomes. Listeners tell success from failure by the empty
                // string.
                OnAddressSaved?.Invoke(null, result);
            }
            catch (Exception ex)
            {
                OnAddressSaved?.Invoke(null, ex.Message);
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "NewAddressFragment.saveValidatedAddress");
            }
        }

        /// <summary>
        /// Builds a separate AddressModel from the form without touching _address. It returns null
        /// only when the visible form fails validation. A hidden form yields an empty model, and an
        /// exception yields whatever had been filled before it.
        /// </summary>
        public AddressModel GetAddressModel()
        {
            var newAddress = new AddressModel();
            try
            {
                // View is the fragment's root view, so a hidden form is neither validated nor
                // read.
                if(View.Visibility==ViewStates.Visible)
                {
                    if (!validateInputs())
                        return null;

                    newAddress.FirstName = etFirstname.Text;
                    newAddress.LastName = etLastname.Text;
                    newAddress.City = etCity.Text;
                    newAddress.Address1 = etStreet1.Text;
                    newAddress.Address2 = etStreet2.Text;
                    newAddress.Email = etEmail.Text;
                    newAddress.PhoneNumber = etPhone.Text;

                    // Unlike SaveAddress, the country comes from the spinner's current position
                    // rather than the id stored at selection time. Both values go through the same
                    // bounds check as the state.
                    if (_address != null)
                    {
                        if (_address.Address.AvailableCountries != null && _address.Address.AvailableCountries.Count > 0
                            && spnCountry.SelectedItemPosition >= 0
                            && _address.Address.AvailableCountries.Count > spnCountry.SelectedItemPosition)
                        {
                            newAddress.CountryId = Convert.ToInt32(_address.Address.AvailableCountries[spnCountry.SelectedItemPosition].Value);
                            newAddress.CountryName = _address.Address.AvailableCountries[spnCountry.SelectedItemPosition].Text;
                        }
                        if (_address.Address.AvailableStates != null && _address.Address.AvailableStates.Count > 0
                        && spnProvince.SelectedItemPosition >= 0
                        && _address.Address.AvailableStates.Count > spnProvince.SelectedItemPosition)
                        {
                            newAddress.StateProvinceId = Convert.ToInt32(_address.Address.AvailableStates[spnProvince.SelectedItemPosition].Value);
                            newAddress.StateProvinceName = _address.Address.AvailableStates[spnProvince.SelectedItemPosition].Text;
                        }
                    }
                    newAddress.ZipPostalCode = etZip.Text;
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "NewAddressFragment.GetAddressModel");
            }
            return newAddress;
        }
    }


}
