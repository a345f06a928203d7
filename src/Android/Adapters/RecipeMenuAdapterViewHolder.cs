/*
 * Java-backed holder that caches one menu TextView.
 */
using System;
using Android.Widget;
using Java.Lang;

namespace QUARENEX.Mobiles.Android.Adapters
{
    class RecipeMenuAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtMenu { get; set; }
    }
}
