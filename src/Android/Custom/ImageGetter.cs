/*
 * Resolves image sources for Html text by loading each source as a stream from the store client
 * and decoding it into a drawable at its natural size.
 */
using Android.Graphics.Drawables;
using Android.Text;
using QUARENEX.Mobiles.Store;
using System.IO;
using System.Threading.Tasks;

namespace QUARENEX.Mobiles.Android.Custom
{
    public class ImageGetter : Java.Lang.Object, Html.IImageGetter
    {
        public Drawable GetDrawable(string source)
        {
            string name = Path.GetFileNameWithoutExtension(source);
            // Blocks until the store call finishes; the stream is disposed once the method
            // returns.
            using var stream = Task.Run(() => { return StoreClient.Instance.GetStream(source); }).Result;

            Drawable drawable = Drawable.CreateFromStream(stream, name);
            drawable?.SetBounds(0, 0, drawable.IntrinsicWidth, drawable.IntrinsicHeight);

            return drawable;
        }
    }
}
