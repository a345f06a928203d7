using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.ChatUI.views;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.ChatUI
{
    /// <summary>
    /// The messages about an order, oldest first, and a field to write a new one. A message the
    /// customer sends shows at once and OnNewMessageSent hands its text on; the store's copy then
    /// replaces it through updateLastMessage.
    /// </summary>
    public class ChatView : LinearLayout
    {
        public event EventHandler<string> OnNewMessageSent;

        readonly ViewBuilderInterface viewBuilder = new MessageViewBuilder();
        LinearLayout chatMessages;
        EditText etChatMessage;
        MessageView lastMessageView;

        public ChatView(Context context) : base(context)
        {
            initViews(context);
        }

        public ChatView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            initViews(context);
        }

        void initViews(Context context)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.chat_view, this, true);
            chatMessages = FindViewById<LinearLayout>(Resource.Id.chatMessages);
            etChatMessage = FindViewById<EditText>(Resource.Id.etChatMessage);
            FindViewById<Button>(Resource.Id.btnChatSend).Click += BtnChatSend_Click;
        }

        public void clearMessages()
        {
            chatMessages.RemoveAllViews();
            lastMessageView = null;
        }

        public void addMessages(List<MessageItemModel> messages)
        {
            if (messages == null)
            {
                return;
            }
            foreach (var message in messages)
            {
                addMessage(message);
            }
        }

        /// <summary>
        /// A null model (the send failed) leaves the shown message as it is.
        /// </summary>
        public void updateLastMessage(MessageItemModel message)
        {
            if (message != null && lastMessageView != null)
            {
                lastMessageView.SetMessage(message);
            }
        }

        /// <summary>
        /// The customer's own messages have no manager.
        /// </summary>
        void addMessage(MessageItemModel message)
        {
            lastMessageView = message.ManagerId == null ? viewBuilder.buildSentView(Context) : viewBuilder.buildRecvView(Context);
            lastMessageView.SetMessage(message);
            chatMessages.AddView(lastMessageView);
        }

        void BtnChatSend_Click(object sender, EventArgs e)
        {
            string text = etChatMessage.Text?.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            etChatMessage.Text = string.Empty;
            addMessage(new MessageItemModel { Message = text, CreatedOnUtc = DateTime.UtcNow, CreatedOnText = DateTime.Now.ToString("MMM d, h:mm tt") });
            OnNewMessageSent?.Invoke(this, text);
        }

        class MessageViewBuilder : ViewBuilderInterface
        {
            public MessageView buildRecvView(Context context) => new MessageView(context, false);

            public MessageView buildSentView(Context context) => new MessageView(context, true);
        }
    }
}
