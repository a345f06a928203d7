/*
 * Crops each bitmap Glide hands it to its centred square, with a side equal to the shorter edge.
 * It ignores the requested output size and does not use the bitmap pool.
 */
using System;
using System.Text;
using Android.Content;
using Com.Bumptech.Glide.Load.Engine.BitmapRecycle;
using Com.Bumptech.Glide.Load.Resource.Bitmap;
using Java.Security;
using Bitmap = Android.Graphics.Bitmap;

namespace QUARENEX.Mobiles.Android.Custom
{
    /// <summary>
    /// Glide transformation that crops an image to its centred square.
    /// </summary>
    public class SquareTransform : BitmapTransformation
    {
        /// <summary>
        /// Hashed into the disk cache key, so results cached by this transformation are kept apart
        /// from other transformations' results.
        /// </summary>
        private const string Id = "QUARENEX.Mobiles.Android.Custom.SquareTransform";

        public SquareTransform(Context context)
        {
        }

        protected override Bitmap Transform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight)
        {
            int size = Math.Min(toTransform.Width, toTransform.Height);
            if (toTransform.Width == toTransform.Height)
            {
                // A bitmap that is already square is returned unchanged.
                return toTransform;
            }
            // For 800x600, size is 600, the left offset is 100 and the top offset is 0.
            return Bitmap.CreateBitmap(toTransform, (toTransform.Width - size) / 2, (toTransform.Height - size) / 2, size, size);
        }

        public override void UpdateDiskCacheKey(MessageDigest messageDigest)
        {
            messageDigest.Update(Encoding.UTF8.GetBytes(Id));
        }
    }
}
