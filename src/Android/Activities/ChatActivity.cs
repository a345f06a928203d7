/*
 * Shows the message thread for one order and lets the user post to it. OnCreate inflates the
 * layout, then initViews reads the order id from the launching intent and wires the chat view and
 * back button. Only after that does SyncData load the messages, because it depends on both OrderId
 * and chatView. A sent message goes to the store, and the returned model is handed back to the
 * view through updateLastMessage. Errors from either store call are shown with
 * DialogHelper.ShowErrorDialog.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.ChatUI;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;

namespace QUARENEX.Mobiles.Android.Activities
{
    [Activity(Theme = "@style/AppTheme.MainGF", Label = "", ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ChatActivity : Activity
    {
        /// <summary>
        /// Filled from the "OrderId" intent extra, and 0 when the extra is missing.
        /// </summary>
        public int OrderId;
        ImageButton btnBack;
        ChatView chatView;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_chat);

            initViews();

            SyncData();
        }

        public async void SyncData()
        {
            try
            {
                var messages = await StoreClient.Instance.GetMessages(OrderId);

                // Clearing first makes a repeated sync replace the shown list rather than append
                // to it.
                chatView.clearMessages();

                RunOnUiThread(() =>
                {
                    chatView.addMessages(messages);
                });
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(this, this, ex, "ChatActivity.syncData");
            }
        }

        void initViews()
        {
            OrderId = Intent.GetIntExtra("OrderId", 0);
            chatView = FindViewById<ChatView>(Resource.Id.chatView);
            // An async void handler, so its exceptions are caught here as in SyncData.
            chatView.OnNewMessageSent += async (s, text) =>
            {
                try
                {
                    var model = await StoreClient.Instance.SendNewMessage(OrderId, text);

                    chatView.updateLastMessage(model);
                }
                catch (Exception ex)
                {
                    DialogHelper.ShowErrorDialog(this, this, ex, "ChatActivity.OnNewMessageSent");
                }
            };

            btnBack = FindViewById<ImageButton>(Resource.Id.btnBack);
            btnBack.Click += BtnBack_Click;
        }

        private void BtnBack_Click(object sender, EventArgs e)
        {
            this.Finish();
        }
    }
}
