/*
 * Builds the message views for received and for sent chat messages from a Context.
 */
using Android.Content;

namespace QUARENEX.Mobiles.Android.ChatUI.views
{
    public interface ViewBuilderInterface
    {
        MessageView buildRecvView(Context context);
        MessageView buildSentView(Context context);
    }
}
