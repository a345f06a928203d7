/*
 * Shows the shipping methods held by the shared CheckoutViewModel in a spinner, along with any
 * warnings, and saves the chosen one when the user taps Continue. SyncData must be called after
 * the view exists; it remembers the address id and binds the list. A successful save opens
 * PaymentInformationActivity carrying that id, while a failed save shows the latest order error in
 * a dialog. The loading overlay is shown around each step and hidden again in finally blocks.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class ShippingMethodFragment : BaseFragment
    {
        MyAccountViewModel _accountViewModel;
        CheckoutViewModel _checkoutViewModel;

        TextView txtError;
        Spinner spnShippingMethods;
        Button btnContinue;

        /// <summary>
        /// Address passed on to the payment screen. Only positive ids from SyncData replace it, so
        /// otherwise it keeps its previous value, which starts at 0.
        /// </summary>
        int addressId;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            View view = inflater.Inflate(Resource.Layout.layout_shipping_method, container, false);
            initControls(view);
            return view;
        }

        void initControls(View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.loadingContainer);

                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.sclContent);
                SclContent.ScrollEventHandler += SclContent_ScrollChange;
                InitClearFocus();

                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btnMoveToTop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                spnShippingMethods = view.FindViewById<Spinner>(Resource.Id.spnShippingMethods);

                txtError = view.FindViewById<TextView>(Resource.Id.txtError);
                txtError.Text = "";

                btnContinue = view.FindViewById<Button>(Resource.Id.btnContinue);
                btnContinue.Visibility = ViewStates.Visible;
                btnContinue.Click += BtnContinue_Click;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "ShippingMethodFragment.initControls");
            }
        }

        /// <summary>
        /// Binds the current checkout shipping data to the controls. Nothing is bound if the view
        /// model or its ShippingMethodModel is null.
        /// </summary>
        public void SyncData(int addressId)
        {
            try
            {
                _accountViewModel = MyAccountViewModel.Instance;

                ShowLoadingOverlay();

                _checkoutViewModel = CheckoutViewModel.Instance;
                if (addressId > 0)
                {
                    this.addressId = addressId;
                }

                if (_checkoutViewModel != null && _checkoutViewModel.ShippingMethodModel != null)
                {
                    if (_checkoutViewModel.ShippingMethodModel.Warnings != null && _checkoutViewModel.ShippingMethodModel.Warnings.Count > 0)
                    {
                        // Warnings are joined with HTML line breaks and rendered as formatted
                        // text, one per line.
                        txtError.TextFormatted = Helpers.StringHelper.GetHtml(string.Join("<br/>", _checkoutViewModel.ShippingMethodModel.Warnings));
                    }
                    else
                    {
                        txtError.Text = "";
                    }

                    showCards();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "ShippingMethodFragment.SyncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        void showCards()
        {
            try
            {
                // The adapter takes its list straight from ShippingMethodModel, so spinner
                // positions match the indices into ShippingMethods that saveShippingMethod uses.
                ShippingMethodAdapter adapter = new ShippingMethodAdapter(Activity, Resource.Layout.row_spinner, _checkoutViewModel.ShippingMethodModel.ShippingMethods);
                spnShippingMethods.Adapter = adapter;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "ShippingMethodFragment.showCards");
            }
        }

        void BtnContinue_Click(object sender, EventArgs e)
        {
            saveShippingMethod();
        }

        /// <summary>
        /// Declared async void so the click handler can start it; exceptions are caught here
        /// because they cannot reach the caller.
        /// </summary>
        async void saveShippingMethod()
        {
            try
            {
                ShowLoadingOverlay();

                if (_checkoutViewModel.ShippingMethodModel.ShippingMethods == null)
                {
                    HideLoadingOverlay();
                    return;
                }

                // ElementAtOrDefault returns null for a position outside the list, including -1
                // when nothing is selected, so a missing choice just ends the save.
                var selectedShippingMethod = _checkoutViewModel.ShippingMethodModel.ShippingMethods.ElementAtOrDefault(spnShippingMethods.SelectedItemPosition);
                if (selectedShippingMethod == null)
                {
                    HideLoadingOverlay();
                    return;
                }

                // The method is sent as one string, with the name and the rate computation system
                // name separated by three underscores; for example, name A with system name B
                // becomes A___B.
                bool isValid = await _checkoutViewModel.SaveShippingMethod(string.Format("{0}___{1}", selectedShippingMethod.Name, selectedShippingMethod.ShippingRateComputationMethodSystemName));
                HideLoadingOverlay();

                if (isValid)
                {
                    Intent intent = new Intent(ParentActivity, typeof(PaymentInformationActivity));
                    // The address id travels under the extra key AddressId.
                    intent.PutExtra("AddressId", addressId);
                    StartActivity(intent);
                }
                else
                {
                    if (_checkoutViewModel.OrderPlacedErrors != null && _checkoutViewModel.OrderPlacedErrors.Count > 0)
                    {
                        // Only the last error in OrderPlacedErrors is shown; when there are none,
                        // a generic Error text appears.
                        DialogHelper.ShowNormalDialog(ParentActivity, _checkoutViewModel.OrderPlacedErrors[_checkoutViewModel.OrderPlacedErrors.Count - 1]);
                    }
                    else
                    {
                        DialogHelper.ShowNormalDialog(ParentActivity, "Error");
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "ShippingMethodFragment.saveShippingMethod");
            }
            finally
            {
                // Hides the overlay on every exit path, including after the explicit hides above.
                HideLoadingOverlay();
            }
        }

        void OnCardCallStarted(object sender, string e)
        {
            ShowLoadingOverlay();
        }
    }
}
