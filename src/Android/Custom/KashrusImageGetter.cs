/*
 * Loads and decodes image sources for Html text like the general image getter, but gives every
 * drawable fixed bounds instead of its natural size.
 */
using Android.Graphics.Drawables;
using Android.Text;
using QUARENEX.Mobiles.Store;
using System.IO;
using System.Threading.Tasks;


namespace QUARENEX.Mobiles.Android.Custom
{
    public class KashrusImageGetter : Java.Lang.Object, Html.IImageGetter
    {
        public Drawable GetDrawable(string source)
        {
            string name = Path.GetFileNameWithoutExtension(source);
            using var stream = Task.Run(() => { return StoreClient.Instance.GetStream(source); }).Result;

            Drawable drawable = Drawable.CreateFromStream(stream, name);
            // A 300 by 400 image is still drawn into 1000 by 1200, so its proportions change.
            drawable?.SetBounds(0, 0, 1000, 1200);

            return drawable;
        }
    }
}
