/*
 * Android fragment that shows and edits the signed-in customer's profile and can delete the
 * account. OnCreateView inflates the layout, wires the controls, then starts syncData, which
 * fetches the profile through the shared MyAccountViewModel and fills the text fields and the
 * country, province and carrier spinners. Spinner selections write their IDs into
 * _customerInfoModel as they happen. The save handler copies the text fields into that same model
 * before asking the view model to save it. Changing the country reloads the province list and
 * switches the zip field between text and numeric entry. The event handlers report failures in
 * error dialogs, while the show* helpers wrap and rethrow to their caller.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Animation;
using Android.Content.Res;

using Android.Widget;
using Android.Webkit;
using Android.Content.PM;
using Android.Net;
using Android.Util;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using Plugin.Permissions.Abstractions;
using Permission = Plugin.Permissions.Abstractions.Permission;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Fragments
{
	public class CustomerInformationFragment : BaseFragment
	{
		/// <summary>
		/// Shared singleton taken in OnCreateView; every fetch, save and delete goes through it.
		/// </summary>
		MyAccountViewModel _accountViewModel;
		/// <summary>
		/// Reference copied from the view model in updateCustomerInformation, so it is null until
		/// the first fetch completes. Spinner handlers and the save handler edit this object in
		/// place.
		/// </summary>
		CustomerInfoModel _customerInfoModel;

		LinearLayout detailLayout;
		TextView txtSaved;
		TextView txtCountry;

		EditText etFirstName;
		EditText etLastName;
		EditText etEmail;
		EditText etStreet1;
		EditText etStreet2;
		EditText etCity;
		EditText etZip;
		EditText etPhone;

		Spinner spnCountry;
		Spinner spnProvince;
		Spinner spnContact;

		Button btnSave;
		Button btnDeleteAccount;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);	

			View _this = inflater.Inflate(Resource.Layout.fragment_customer_info, container, false);

			// Must be assigned before syncData, which awaits a call on it.
			_accountViewModel = MyAccountViewModel.Instance;

			initControls(_this);
			// syncData is async void, so the view is returned before the data arrives; the fields
			// are filled in later on the same thread.
			syncData();

			return _this;
		}

		void initControls(View view)
		{
			try
			{
				LoadingOverlay = view.FindViewById<View>(Resource.Id.MainLayoutOverlay);

				SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.sclContent);
				// Runs after SclContent has been assigned.
				InitClearFocus();

				BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btnMoveTop);
				BtnMoveTop.Click += BtnMoveTop_Click;

				detailLayout = view.FindViewById<LinearLayout>(Resource.Id.detailLayout);
				txtSaved = view.FindViewById<TextView>(Resource.Id.txtSaved);
				txtSaved.Visibility = ViewStates.Gone;

				etFirstName = view.FindViewById<EditText>(Resource.Id.etFirstName);
				etLastName = view.FindViewById<EditText>(Resource.Id.etLastName);
				etEmail = view.FindViewById<EditText>(Resource.Id.etCompanyAccountsEmail);
				etStreet1 = view.FindViewById<EditText>(Resource.Id.etStreet1);
				etStreet2 = view.FindViewById<EditText>(Resource.Id.etStreet2);
				etCity = view.FindViewById<EditText>(Resource.Id.etCity);
				etPhone = view.FindViewById<EditText>(Resource.Id.etPhone);
				etZip = view.FindViewById<EditText>(Resource.Id.etZip);
				spnProvince = view.FindViewById<Spinner>(Resource.Id.spnProvince);
				spnProvince.ItemSelected += SpnProvince_ItemSelected;
				spnContact = view.FindViewById<Spinner>(Resource.Id.spnContact);
				spnContact.ItemSelected += SpnContact_ItemSelected;

				btnSave = view.FindViewById<Button>(Resource.Id.btnSave);
				btnSave.Click += BtnSave_Click;
				btnDeleteAccount = view.FindViewById<Button>(Resource.Id.btnDeleteAccount);
				btnDeleteAccount.Click += BtnDeleteAccount_Click;

				var btnBack = Activity.FindViewById<ImageButton>(Resource.Id.btnBack);

				((MyAccountActivity)ParentActivity).OnBack += Activity_OnBack;
				((MyAccountActivity)ParentActivity).OnUnBindBack += Activity_OnUnBindBack;

				txtCountry = view.FindViewById<TextView>(Resource.Id.txtCountry);
				spnCountry = view.FindViewById<Spinner>(Resource.Id.spnCountry);
				spnCountry.ItemSelected += SpnCountry_ItemSelected;

				// Stays hidden until updateCustomerInformation has a non-null model; if the fetch
				// yields null the form never appears.
				detailLayout.Visibility = ViewStates.Gone;
			}
			catch (Exception ex)
			{
				// A failure here leaves every control after the failing lookup unassigned, and
				// their handlers unsubscribed.
				DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CustomerInformationFragment.initControls");
			}
		}

		/// <summary>
		/// Removes both subscriptions that initControls added to the hosting MyAccountActivity,
		/// including this handler itself, so later back events no longer reach this fragment.
		/// </summary>
		void Activity_OnUnBindBack(object sender, EventArgs e)
		{
			try
			{
				((MyAccountActivity)ParentActivity).OnBack -= Activity_OnBack;
				((MyAccountActivity)ParentActivity).OnUnBindBack -= Activity_OnUnBindBack;
			}
			catch (Exception ex)
			{
				DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CustomerInformationFragment.Activity_OnUnBindBack");
			}
		}

		/// <summary>
		/// Back closes the whole hosting activity rather than popping this fragment.
		/// </summary>
		void Activity_OnBack(object sender, EventArgs e)
		{
			Activity.Finish();
		}

		private async void syncData()
		{
			try
			{
				// The finally block hides the overlay whether the fetch succeeds or throws.
				ShowLoadingOverlay();

				await _accountViewModel.GetCustomerInformation();
				updateCustomerInformation();

			}
			catch(Exception ex)
			{
				DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CustomerInformationFragment.syncData");
			}
			finally
			{
				HideLoadingOverlay();
			}
		}

		async void SpnCountry_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			try
			{
				// The spinner's adapter is built from AvailableCountries, so the event position
				// indexes that list directly.
				int countryId = Convert.ToInt32(_customerInfoModel.AvailableCountries[e.Position].Value);
				_customerInfoModel.CountryId = countryId;

				if(countryId == 2) /* CA Country ID */
				{
					// Country 2 allows 7 characters of free text. Any other country allows 5
					// characters with numeric input.
					etZip.SetFilters(new IInputFilter[] {
						new InputFilterLengthFilter(7)
					});
					etZip.InputType = global::Android.Text.InputTypes.ClassText;
				}
				else
				{
					etZip.SetFilters(new IInputFilter[] {
						new InputFilterLengthFilter(5)
					});
					etZip.InputType = global::Android.Text.InputTypes.ClassNumber;

					// Non-numeric zip text is cleared when switching to a numeric country, e.g.
					// "A1B 2C3" becomes empty while "12345" is kept. An empty zip passes All and
					// stays empty.
					if (!etZip.Text.All(char.IsDigit))
					{
						etZip.Text = string.Empty;
					}
				}

				// After the new country's states are fetched, showStates rebinds the province
				// spinner from AvailableStates and reselects StateProvinceId if it is still
				// listed.
				await _accountViewModel.GetStates(_customerInfoModel.AvailableCountries[e.Position].Value);
				showStates();
			}
			catch (Exception ex)
			{
				DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CustomerInformationFragment.SpnContact_ItemSelected");
			}
		}

		private void SpnContact_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			try
			{
				// Convert.ToInt32 throws on a non-numeric Value; the exception ends up in the
				// dialog and the old carrier ID is kept.
				_customerInfoModel.MobileCarrierId = Convert.ToInt32(_customerInfoModel.AvailableMobileCarriers[e.Position].Value);
			}
			catch (Exception ex)
			{
				DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CustomerInformationFragment.SpnContact_ItemSelected");
			}
		}

		private void SpnProvince_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			try
			{
				// Same pattern as the carrier handler, storing the chosen state's numeric ID.
				_customerInfoModel.StateProvinceId = Convert.ToInt32(_customerInfoModel.AvailableStates[e.Position].Value);
			}
			catch (Exception ex)
			{
				DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CustomerInformationFragment.SpnProvince_ItemSelected");
			}
		}

		private void updateCustomerInformation()
		{
			try
			{
				// Keeps the view model's model object, so later edits are visible to
				// SaveCustomerInformation through the view model.
				_customerInfoModel = _accountViewModel.CustomerInformationModel;

				if (_customerInfoModel != null)
				{
					etFirstName.Text = _customerInfoModel.FirstName;
					etLastName.Text = _customerInfoModel.LastName;
					etEmail.Text = _customerInfoModel.Email;
					etStreet1.Text = _customerInfoModel.Address1;
					etStreet2.Text = _customerInfoModel.Address2;
					etCity.Text = _customerInfoModel.City;
					etZip.Text = _customerInfoModel.ZipPostalCode;
					etPhone.Text = _customerInfoModel.PhoneNumber;

					// Countries are bound first, and a country selection then triggers its own
					// states fetch. If any helper throws, the detail layout is never made visible
					// and the wrapped message is shown.
					showCountries();
					showStates();
					showContacts();
					detailLayout.Visibility = ViewStates.Visible;
				}
			}
			catch (Exception ex)
			{
				DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CustomerInformationFragment.updateCustomerInformation");
			}
		}

		/// <summary>
		/// Builds a new adapter on each call. It preselects the country whose numeric Value equals
		/// CountryId; with no match the spinner keeps its default position.
		/// </summary>
		private void showCountries()
		{
			try
			{
				var dataAdapter = new DeliverOnDropdownListAdapter(ParentActivity,
					_customerInfoModel.AvailableCountries);

				spnCountry.Adapter = dataAdapter;

				SelectListItem selectedItem = _customerInfoModel.AvailableCountries.FirstOrDefault(x => Convert.ToInt32(x.Value) == _customerInfoModel.CountryId);

				if (selectedItem != null)
				{
					int idx = _customerInfoModel.AvailableCountries.IndexOf(selectedItem);

					if (idx >= 0)
						spnCountry.SetSelection(idx);
				}
			}
			catch(Exception ex)
			{
				// Adds the spinner name to the message and keeps the original as InnerException
				// for the caller's dialog.
				throw new Exception("CustomerInformationFragment spnCountry " + ex.Message, ex);
			}
		}

		private void showStates()
		{
			try
			{
				var dataAdapter = new DeliverOnDropdownListAdapter(ParentActivity,
					_customerInfoModel.AvailableStates);

				spnProvince.Adapter = dataAdapter;

				// A non-numeric Value in any item makes Convert.ToInt32 throw inside the lookup,
				// which lands in the catch below.
				SelectListItem selectedItem = _customerInfoModel.AvailableStates.FirstOrDefault(x => Convert.ToInt32(x.Value) == _customerInfoModel.StateProvinceId);

				if (selectedItem != null)
				{
					int idx = _customerInfoModel.AvailableStates.IndexOf(selectedItem);

					if (idx >= 0)
						spnProvince.SetSelection(idx);
				}
			}
			catch(Exception ex)
			{
				throw new Exception("CustomerInformationFragment spnProvince " + ex.Message, ex);
			}
		}

		private void showContacts()
		{
			try
			{
				var dataAdapter = new DeliverOnDropdownListAdapter(ParentActivity,
					_customerInfoModel.AvailableMobileCarriers);

				spnContact.Adapter = dataAdapter;

				// Unlike the other two helpers, this one passes selectedItem to IndexOf even when
				// nothing matched. The idx >= 0 test then skips SetSelection.
				SelectListItem selectedItem = _customerInfoModel.AvailableMobileCarriers.FirstOrDefault(x => Convert.ToInt32(x.Value) == _customerInfoModel.MobileCarrierId);

				int idx = _customerInfoModel.AvailableMobileCarriers.IndexOf(selectedItem);

				if (idx >= 0)
					spnContact.SetSelection(idx);
			}
			catch (Exception ex)
			{
				throw new Exception("CustomerInformationFragment spnContact " + ex.Message, ex);
			}
		}

		async void BtnSave_Click(object sender, EventArgs e)
		{
			try
			{
				string firstName = etFirstName.Text;
				string lastName = etLastName.Text;
				string email = etEmail.Text;
				string street = etStreet1.Text;
				string street2 = etStreet2.Text;
				string city = etCity.Text;
				string zipCode = etZip.Text;
				string phone = etPhone.Text;

				// Resets the three validated fields to the normal background first, so error
				// styling from an earlier attempt is cleared.
				etFirstName.SetBackgroundResource(Resource.Drawable.input_box_bg);
				etLastName.SetBackgroundResource(Resource.Drawable.input_box_bg);
				etEmail.SetBackgroundResource(Resource.Drawable.input_box_bg);

				// All three checks run before returning, so every failing field is marked at once.
				// Street, city, zip and phone are saved as typed without checks.
				bool isValid = true;

				if (string.IsNullOrEmpty(firstName))
				{
					etFirstName.Error = "Enter your firstname";
					isValid = false;
					etFirstName.SetBackgroundResource(Resource.Drawable.input_box_bg_error);
				}

				if (string.IsNullOrEmpty(lastName))
				{
					etLastName.Error = "Enter your lastname";
					isValid = false;
					etLastName.SetBackgroundResource(Resource.Drawable.input_box_bg_error);
				}

				if (string.IsNullOrEmpty(email))
				{
					etEmail.Error = "Enter your email";
					isValid = false;
					etEmail.SetBackgroundResource(Resource.Drawable.input_box_bg_error);
				}
				else if (!global::Android.Util.Patterns.EmailAddress.Matcher(email).Matches())
				{
					etEmail.Error = "Wrong email";
					isValid = false;
					etEmail.SetBackgroundResource(Resource.Drawable.input_box_bg_error);
				}

				// Returning here leaves the model untouched and shows no overlay.
				if (!isValid)
					return;

				_customerInfoModel.FirstName = etFirstName.Text;
				_customerInfoModel.LastName = etLastName.Text;
				_customerInfoModel.Email = etEmail.Text;
				_customerInfoModel.PhoneNumber = etPhone.Text;
				_customerInfoModel.Address1 = etStreet1.Text;
				_customerInfoModel.Address2 = etStreet2.Text;
				_customerInfoModel.City = etCity.Text;
				_customerInfoModel.ZipPostalCode = etZip.Text;

				ShowLoadingOverlay();

				var result = await _accountViewModel.SaveCustomerInformation();

				// A null result and an unsuccessful result are told apart: the second shows the
				// server's message.
				if (result != null)
				{
					if (result.Success)
					{
						DialogHelper.ShowAnimationDialog(ParentActivity, ParentActivity, "Saved", null);
					}
					else
					{
						DialogHelper.ShowAnimationDialog(ParentActivity, ParentActivity, result.Message, null);
					}
				}
				else
				{
					DialogHelper.ShowAnimationDialog(ParentActivity, ParentActivity, "Something went wrong, please try again later", null);
				}
				
			}
			catch (Exception ex)
			{
				DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CustomerInformationFragment.BtnSave_Click");
			}
			finally
			{
				HideLoadingOverlay();
			}
		}

		private void BtnDeleteAccount_Click(object sender, EventArgs e)
		{
			// CANCEL only dismisses the dialog; nothing is sent.
			string message = "This option will remove your profile entirely from the system, together with all associated data, operation is not reversible and should be done with full confidence";
			
			global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(this.ParentActivity);
			global::Android.App.AlertDialog alert = builder.Create();

			alert.SetMessage(message);
			alert.SetButton2("CANCEL", (c, ev) => {
				return;
			});

			// The confirm callback is async and has no finally, so the overlay is hidden
			// explicitly on the normal path and again in the catch.
			alert.SetButton("CONFIRM", async (c, ev) => {
				try
				{
					ShowLoadingOverlay();

					var result = await _accountViewModel.DeleteAccount();

					HideLoadingOverlay();

					if (result != null)
					{
						if (result.Success)
						{
							// Result.Ok tells the activity that started MyAccountActivity that the
							// account is gone before it closes.
							ParentActivity.SetResult(Result.Ok);
							ParentActivity.Finish();
						}
						else
						{
							// An empty or null failure message falls back to the generic text, the
							// same as a null result.
							if (!string.IsNullOrEmpty(result.Message))
							{
								DialogHelper.ShowNormalDialog(ParentActivity, result.Message);
							}
							else
							{
								DialogHelper.ShowNormalDialog(ParentActivity, "Something went wrong, please try again later");
							}
						}
					}
					else
					{
						DialogHelper.ShowNormalDialog(ParentActivity, "Something went wrong, please try again later");
					}
				}
				catch (Exception ex)
				{
					HideLoadingOverlay();
					DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CustomerInformationFragment.BtnDeleteAccount_Click");
				}
			});

			alert.Show();
		}
	}
}
