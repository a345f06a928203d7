/*
 * Builds the enquiry screen in three steps. OnCreateView inflates the layout. initControls binds
 * the widgets and fills the store contact line. syncData then prefills the customer fields. That
 * order matters, because syncData writes into the EditText fields that initControls assigns.
 * Customer, store name, phone and store list are all read from the shared WorkContext.Instance
 * singleton. On submit, the form is validated and packed into a ContactUsModel. The model is
 * serialized to JSON and sent through StoreClient. A true result leads to a dialog whose OK closes
 * the host activity.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Fragments
{
    /// <summary>
    /// Enquiry form screen. The customer's known details are prefilled, the input is checked on
    /// submit, the message is sent to the store, and a thank-you dialog is shown once it is sent.
    /// </summary>
    public class ContactUsFragment : BaseFragment
    {
        EditText etName, etEmail, etPhone, etOrderId, etMessage;
        TextView txtContactUsDesc, txtContactMarket;
        LinearLayout extraInfoLayout;
        Button btnSubmit;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.content_contact_us, container, false);
            initControls(view);
            syncData();

            return view;
        }

        void initControls(global::Android.Views.View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.loading_panel);
                InitClearFocus();

                etName = view.FindViewById<EditText>(Resource.Id.etName);
                etEmail = view.FindViewById<EditText>(Resource.Id.etEmail);
                etMessage = view.FindViewById<EditText>(Resource.Id.etMessage);

                txtContactUsDesc = view.FindViewById<TextView>(Resource.Id.txtContactUsDesc);
                // The string resource id is taken from the current theme's string set, so the
                // description text depends on the active theme.
                txtContactUsDesc.Text = Context.Resources.GetString(Custom.CustomThemes.Instance.Strings.ContactDescr);

                txtContactMarket = view.FindViewById<TextView>(Resource.Id.txtContactMarket);
                // Picks one of three wordings. With name "Acme" and phone "555" it gives
                // "<ContactMarket> Acme at 555.". With only the name it gives "<ContactMarket>
                // Acme.". With only the phone it gives "<ContactMarket> at 555.". If both are
                // empty, the layout's own text is left in place.
                if (!string.IsNullOrEmpty(WorkContext.Instance.StoreName) && !string.IsNullOrEmpty(WorkContext.Instance.StorePhone))
                {
                    txtContactMarket.Text = Context.Resources.GetString(Resource.String.ContactMarket) + " " + WorkContext.Instance.StoreName + " at " + WorkContext.Instance.StorePhone + ".";
                }
                else if (!string.IsNullOrEmpty(WorkContext.Instance.StoreName))
                {
                    txtContactMarket.Text = Context.Resources.GetString(Resource.String.ContactMarket) + " " + WorkContext.Instance.StoreName + ".";
                }
                else if (!string.IsNullOrEmpty(WorkContext.Instance.StorePhone))
                {
                    txtContactMarket.Text = Context.Resources.GetString(Resource.String.ContactMarket) + " at " + WorkContext.Instance.StorePhone + ".";
                }

                etPhone = view.FindViewById<EditText>(Resource.Id.etPhone);

                etOrderId = view.FindViewById<EditText>(Resource.Id.etOrderId);
                extraInfoLayout = view.FindViewById<LinearLayout>(Resource.Id.extraInfoLayout);
                // The order id field sits inside this hidden block, yet its text is still read and
                // sent on submit.
                extraInfoLayout.Visibility = ViewStates.Gone;

                btnSubmit = view.FindViewById<Button>(Resource.Id.btnSubmit);
                btnSubmit.Click += BtnSubmit_Click;
            }
            catch (Exception e)
            {
                // A failure while binding is reported in a dialog tagged with this method's name,
                // and the view is still returned.
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, e, "ContactUsFragment.initControls");
            }
        }

         void syncData()
        {
            // Without a customer the fields stay blank. With one, focus moves to the message,
            // which is the only field left to fill.
            if (WorkContext.Instance.Customer != null)
            {
                etName.Text = WorkContext.Instance.Customer.Name;
                etEmail.Text = WorkContext.Instance.Customer.Email;
                etPhone.Text = WorkContext.Instance.Customer.Phone;

                etMessage.RequestFocus();
            }
        }

        async void BtnSubmit_Click(object sender, EventArgs e)
        {
            var fullName = etName.Text;
            var email = etEmail.Text;
            var phone = etPhone.Text;
            var orderId = etOrderId.Text;
            var enquiry = etMessage.Text;

            // Every field goes back to the normal background before checking, so error marks from
            // an earlier attempt are cleared. Phone is reset here but never validated.
            etName.SetBackgroundResource(QUARENEX.Mobiles.Android.Resource.Drawable.post_estimate_edit_back);
            etEmail.SetBackgroundResource(QUARENEX.Mobiles.Android.Resource.Drawable.post_estimate_edit_back);
            etPhone.SetBackgroundResource(QUARENEX.Mobiles.Android.Resource.Drawable.post_estimate_edit_back);
            etMessage.SetBackgroundResource(QUARENEX.Mobiles.Android.Resource.Drawable.post_estimate_edit_back);

            // Every check runs rather than stopping at the first failure, so all bad fields are
            // marked at once. Phone and order id are optional.
            bool isValid = true;
            if (string.IsNullOrEmpty(fullName))
            {
                etName.Error = "Enter your name";
                isValid = false;
                etName.SetBackgroundResource(QUARENEX.Mobiles.Android.Resource.Drawable.error_edit_back);
            }

            if (string.IsNullOrEmpty(email))
            {
                etEmail.Error = "Enter email";
                isValid = false;
                etEmail.SetBackgroundResource(QUARENEX.Mobiles.Android.Resource.Drawable.error_edit_back);
            }
            else if (!global::Android.Util.Patterns.EmailAddress.Matcher(email).Matches())
            {
                etEmail.Error = "Wrong email";
                isValid = false;
                etEmail.SetBackgroundResource(QUARENEX.Mobiles.Android.Resource.Drawable.error_edit_back);
            }

            if (string.IsNullOrEmpty(enquiry))
            {
                etMessage.Error = "Enter enquiry";
                isValid = false;
                etMessage.SetBackgroundResource(QUARENEX.Mobiles.Android.Resource.Drawable.error_edit_back);
            }

            if (!isValid)
            {
                return;
            }

            // Each store is scanned for the one whose Id equals StoreId, and its name is
            // upper-cased. If several match, the last one wins. With no match the name stays
            // empty, and the message reads "Thank you for contacting . We will get back…".
            var storeName = "";
            var wc = WorkContext.Instance;
            if (wc != null && wc.Stores != null)
            {
                for (var i = 0; i < wc.Stores.Count; i++)
                {
                    if (wc.Stores[i].Id == wc.StoreId)
                    {
                        storeName = wc.Stores[i].StoreName.ToUpper();
                    }
                }

            }

            var test = "Thank you for contacting " + storeName + ". We will get back to you as soon as possible.";

            var contactUs = new ContactUsModel();
            contactUs.FullName = fullName;
            contactUs.Email = email;
            contactUs.Phone = phone;
            contactUs.OrderId = orderId;
            contactUs.Enquiry = enquiry;

            // The thank-you is shown only for a sent message. A failed send is told by the client's
            // error dialog, and the form stays so the customer can send it again.
            try
            {
                // The send returns a bool. On false nothing is shown and the form stays filled.
                var result = await StoreClient.Instance.SendContactMessage(JsonHelper.Serialize(contactUs));
                if (result)
                {
                    DialogHelper.ShowConfirmDialogWithOK(ParentActivity, test, (sdr, obj) =>
                    {
                        // Pressing OK finishes the whole parent activity, not just this fragment.
                        ParentActivity.Finish();
                    });
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ContactUsFragment.BtnSubmit_Click");
            }
        }
    }
}
