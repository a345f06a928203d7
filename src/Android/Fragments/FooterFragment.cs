/*
 * Footer whose only control is a contact button; tapping it opens ApiUrl.CloudUrl through an
 * ActionView intent, letting the system choose the app that handles the link. Errors while wiring
 * the button are shown in the shared error dialog.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class FooterFragment : BaseFragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            View view = inflater.Inflate(Resource.Layout.fragment_footer, container, false);
            initControls(view);
            return view;
        }

        void initControls(View view)
        {
            try
            {
                Button btnContact = view.FindViewById<Button>(Resource.Id.btnContact);
                btnContact.Click += (a, b) =>
                {
                    // The URL is parsed on each tap, so the value of ApiUrl.CloudUrl at click time
                    // is used, not one captured when the view was built.
                    global::Android.Net.Uri uri = global::Android.Net.Uri.Parse(ApiUrl.CloudUrl);
                    Intent intent = new Intent(Intent.ActionView, uri);
                    StartActivity(intent);
                };
            }
            catch (System.Exception e)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, e, "FooterFragment.initControls");
            }
        }
    }
}
