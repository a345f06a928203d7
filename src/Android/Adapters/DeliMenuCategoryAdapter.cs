/*
 * Binds a list of deli menus to list cells that show each menu's picture, name, description and
 * availability range. Cells are recycled through a view holder kept in the view's Tag. Pictures
 * are loaded with Glide using the adapter's context and a themed placeholder. An error while
 * binding a cell is shown in an error dialog, and the view is still returned to the list.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;
using Object = Java.Lang.Object;

namespace QUARENEX.Mobiles.Android.Adapters
{
    class DeliMenuCategoryAdapter : BaseAdapter
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        List<DeliMenu> _deliMenu;

        public DeliMenuCategoryAdapter(
            Context context,
            int layoutResourceId,
            List<DeliMenu> deliMenu)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _deliMenu = deliMenu;
        }

        /// <summary>
        /// GetView reads menus straight from the list by position, so this returns no item object.
        /// </summary>
        public override Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                DeliMenuAdapterViewHolder holder;
                if (convertView == null)
                {
                    holder = new DeliMenuAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.imgIcon = convertView.FindViewById<ImageView>(Resource.Id.imgIcon);
                    holder.txtName = convertView.FindViewById<TextView>(Resource.Id.txtName);
                    holder.layoutItem = convertView.FindViewById<LinearLayout>(Resource.Id.menu_category_item_layout);
                    holder.txtDescription = convertView.FindViewById<TextView>(Resource.Id.txtDescription);
                    holder.txtValid = convertView.FindViewById<TextView>(Resource.Id.txtValid);

                    // The description view is hidden once when the cell is created, yet its text
                    // is still filled on every bind.
                    holder.txtDescription.Visibility = ViewStates.Gone;
                    convertView.Tag = holder;
                }
                else
                {
                    holder = convertView.Tag as DeliMenuAdapterViewHolder;
                }

                // The position must be below Count because the list is indexed directly.
                var item = _deliMenu[position];

                // Glide.With on the adapter's context ties the request to that context's
                // lifecycle. A new listener is attached on each bind for the cell's current image
                // view.
                Glide.With(_context)
                   .Load(ImageHelper.GetImageUrl(item.PictureUrl))
                   .Listener(new MyImageListener() { imageView = holder.imgIcon })
                   .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder))
                   .Into(holder.imgIcon);

                holder.txtName.Text = item.Name;
                // TextFormatted keeps the styled text produced from the description instead of
                // plain characters.
                holder.txtDescription.TextFormatted = StringHelper.GetHtml(item.Description);
                // Each date uses the current culture's abbreviated month name followed by a
                // two-digit day.
                holder.txtValid.Text = $"Available From " +
                    $"{item.ValidFromUtc.ToString("MMM dd")} To " +
                    $"{item.ValidToUtc.ToString("MMM dd")}";

            }
            catch (Exception ex)
            {
                // The cast requires an activity context, and the dialog label names a different
                // adapter than this one.
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "UserMenuAdapter.GetView");
            }

            return convertView;
        }

        public override int Count
        {
            get
            {
                // A null list yields an empty view instead of throwing.
                if (_deliMenu == null)
                {
                    return 0;
                }
                return _deliMenu.Count;
            }
        }

        public class MyImageListener : Object, IRequestListener
        {
            public ImageView imageView { get; set; }

            /// <summary>
            /// Returning false lets Glide handle the failure for the target as usual.
            /// </summary>
            public bool OnLoadFailed(GlideException p0, Object p1, ITarget p2, bool p3)
            {
                return false;
            }

            public bool OnResourceReady(Object p0, Object p1, ITarget p2, global::Com.Bumptech.Glide.Load.DataSource p3, bool p4)
            {
                // Any resource image is cleared before the loaded picture is set, and returning
                // false lets Glide still place the picture into the view.
                imageView.SetImageResource(0);
                return false;
            }
        }

        /// <summary>
        /// It extends Java.Lang.Object so it can be kept in the cell's Tag between binds.
        /// </summary>
        class DeliMenuAdapterViewHolder : Object
        {
            public LinearLayout layoutItem { get; set; }
            public ImageView imgIcon { get; set; }
            public TextView txtName { get; set; }
            public TextView txtValid { get; set; }
            public TextView txtDescription { get; set; }
        }
    }

}
