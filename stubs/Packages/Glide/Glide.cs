// Stand-in for the Glide image library binding (Xamarin.Android.Glide): loads nothing and tells the request's listener so.
using Android.Content;
using Android.OS;
using Android.Widget;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;

namespace Com.Bumptech.Glide
{
    public class Glide : Java.Lang.Object
    {
        public static RequestManager With(Context context) => new RequestManager();
    }

    public class RequestManager : Java.Lang.Object
    {
        public RequestBuilder Load(string @string) => new RequestBuilder(@string);

        // Nothing is loading on this device; the view's image is cleared.
        public void Clear(Android.Views.View view) => (view as ImageView)?.SetImageResource(0);
    }

    public class RequestBuilder : BaseRequestOptions
    {
        readonly string model;
        IRequestListener listener;
        BaseRequestOptions options;

        internal RequestBuilder(string model)
        {
            this.model = model;
        }

        public RequestBuilder Apply(BaseRequestOptions requestOptions)
        {
            // Apply replaces any options given before, whereas Glide merges the given options into
            // the request's own.
            options = requestOptions;
            return this;
        }

        public RequestBuilder Listener(IRequestListener requestListener)
        {
            listener = requestListener;
            return this;
        }

        // No image is fetched on this device: the load fails, the listener hears it and the placeholder stays.
        public ViewTarget Into(ImageView view)
        {
            var target = new ViewTarget(view);
            var placeholder = (options ?? this).Placeholder;
            // Glide shows the placeholder as soon as the load starts. Here it appears only after
            // the posted failure, and only when no listener handled it.
            new Handler().Post(() =>
            {
                var handled = listener != null && listener.OnLoadFailed(new GlideException("Images are not loaded on this device: " + model), model, target, true);
                if (!handled && placeholder != 0)
                    view.SetImageResource(placeholder);
            });
            return target;
        }
    }
}

namespace Com.Bumptech.Glide.Load
{
    public interface ITransformation : Android.Runtime.IJavaObject
    {
    }

    public sealed class DataSource : Java.Lang.Object
    {
    }
}

namespace Com.Bumptech.Glide.Load.Engine
{
    public sealed class GlideException : Java.Lang.Exception
    {
        public GlideException(string message) : base(message)
        {
        }
    }

    public abstract class DiskCacheStrategy : Java.Lang.Object
    {
        public static DiskCacheStrategy Data { get; } = new Kind();

        sealed class Kind : DiskCacheStrategy
        {
        }
    }
}

namespace Com.Bumptech.Glide.Request
{
    public interface IRequestListener : Android.Runtime.IJavaObject
    {
        bool OnLoadFailed(GlideException p0, Java.Lang.Object p1, ITarget p2, bool p3);
        bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, DataSource p3, bool p4);
    }

    public abstract class BaseRequestOptions : Java.Lang.Object
    {
        internal int Placeholder;

        /// <summary>
        /// Transform, SkipMemoryCache and InvokeDiskCacheStrategy return the same options unchanged
        /// here, whereas Glide records the transformation and cache choices and applies them to the
        /// load.
        /// </summary>
        public BaseRequestOptions Transform(ITransformation transformation) => this;

        public BaseRequestOptions SkipMemoryCache(bool skip) => this;

        public BaseRequestOptions InvokeDiskCacheStrategy(DiskCacheStrategy strategy) => this;
    }

    public class RequestOptions : BaseRequestOptions
    {
        public static RequestOptions PlaceholderOf(int resourceId) => new RequestOptions { Placeholder = resourceId };
    }
}

namespace Com.Bumptech.Glide.Request.Target
{
    public interface ITarget : Android.Runtime.IJavaObject
    {
    }

    public class ViewTarget : Java.Lang.Object, ITarget
    {
        internal ViewTarget(ImageView view)
        {
            View = view;
        }

        public ImageView View { get; }
    }
}

namespace Com.Bumptech.Glide.Load.Engine.BitmapRecycle
{
    public interface IBitmapPool : Android.Runtime.IJavaObject
    {
    }
}

namespace Com.Bumptech.Glide.Load.Resource.Bitmap
{
    public abstract class BitmapTransformation : Java.Lang.Object, ITransformation
    {
        protected BitmapTransformation()
        {
        }

        protected abstract Android.Graphics.Bitmap Transform(Engine.BitmapRecycle.IBitmapPool pool, Android.Graphics.Bitmap toTransform, int outWidth, int outHeight);

        public abstract void UpdateDiskCacheKey(Java.Security.MessageDigest messageDigest);
    }
}
