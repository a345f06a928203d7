/*
 * Shows one chef's detail page. The author id from the launching intent is handed to the layout's
 * ChefDetailFragment through SyncData, and the back button finishes the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.App;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Fragments;
using System;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ChefDetailActivity : BaseActivity
    {
        ImageButton btnBack;
        ChefDetailFragment chefDetailFragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_chef_detail);

            initControls();
        }

        void initControls()
        {
            // If the intent has no "AuthorId" extra, the id is 0, and that value is still passed
            // to SyncData.
            var authorId = this.Intent.GetLongExtra("AuthorId", 0);

            // Relies on SetContentView having already run, since the fragment is declared in the
            // activity_chef_detail layout.
            chefDetailFragment = SupportFragmentManager.FindFragmentById(Resource.Id.chefDetailFragment) as ChefDetailFragment;
            chefDetailFragment.SyncData(authorId);

            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            this.Finish();
        }
    }
}
