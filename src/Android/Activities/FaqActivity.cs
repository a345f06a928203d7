/*
 * Loads the FAQ list from the store and shows it in an expandable list, with one group per FAQ
 * entry headed by its Name. Tapping a question flips that question's IsOpened flag and asks the
 * adapter to redraw.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FaqActivity : BaseActivity
    {
        List<string> headers;
        List<FAQModel> faqs;
        ImageButton btnBack;
        ExpandableListView lstFaq;
        FaqAdapter adapter;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_faq);

            initControls();

            syncData();
        }

        void initControls()
        {
            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;

            lstFaq = FindViewById<ExpandableListView>(Resource.Id.lstFaq);
            lstFaq.ChildClick += LstFaq_ChildClick;
        }

        private void LstFaq_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            try
            {
                // Until syncData finishes, faqs is null and taps are ignored.
                if (faqs != null)
                {
                    // The group position indexes the FAQ entry and the child position indexes its
                    // question, matching the order in which syncData built the groups.
                    faqs[e.GroupPosition].Questions[e.ChildPosition].IsOpened = !faqs[e.GroupPosition].Questions[e.ChildPosition].IsOpened;
                    if (adapter != null)
                        adapter.NotifyDataSetChanged();
                }
            }
            catch (Exception ex)
            {
                // This handler both logs and shows the error, while syncData only shows it.
                Logger.Instance.Exception(ex);
                Helpers.DialogHelper.ShowErrorDialog(this, this, ex, "FaqActivity.LstFaq_ChildClick");
            }
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            Finish();
        }

        private async void syncData()
        {
            try
            {
                faqs = await StoreClient.Instance.GetFAQAsync();
                // Headers keep the same order as faqs, so index i in each list refers to the same
                // entry.
                headers = faqs.Select(faq => faq.Name).ToList();

                adapter = new FaqAdapter(this, headers, faqs);
                lstFaq.SetAdapter(adapter);
                // With exactly one group it is expanded at once; with two or more, all groups
                // start collapsed.
                if (headers.Count == 1)
                    lstFaq.ExpandGroup(0);
            }
            catch (Exception ex)
            {
                Helpers.DialogHelper.ShowErrorDialog(this, this, ex, "FaqActivity.syncData");
            }
        }
    }
}
