/*
 * Builds one chat bubble as a LinearLayout holding a header TextView and a message TextView,
 * created in the constructor. SetMessage can be called again to overwrite both from a newer model.
 */
using Android.Content;
using Android.Widget;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.ChatUI.views
{
    /// <summary>
    /// One chat bubble: who wrote it and when, and the message.
    /// </summary>
    public class MessageView : LinearLayout
    {
        readonly bool _isSent;
        readonly TextView txtHeader;
        readonly TextView txtMessage;

        public MessageView(Context context, bool isSent) : base(context)
        {
            _isSent = isSent;
            txtHeader = new TextView(context);
            txtMessage = new TextView(context);
            AddView(txtHeader);
            AddView(txtMessage);
        }

        public void SetMessage(MessageItemModel message)
        {
            // A sent bubble reads "You, " followed by CreatedOnText; a received one uses the
            // model's Name in place of "You".
            txtHeader.Text = $"{(_isSent ? "You" : message.Name)}, {message.CreatedOnText}";
            txtMessage.Text = message.Message;
        }
    }
}
