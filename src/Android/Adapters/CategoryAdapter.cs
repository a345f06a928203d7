/*
 * Binds a list of category holders to a grid, one cell per category, and loads each category
 * picture with Glide. The constructor works out how many blank cells are needed to fill the last
 * grid row for the given mode, and Count adds them. GetView therefore receives positions past the
 * end of the list and hides those cells instead of indexing the collection. Cells are recycled
 * through a view holder kept in the view's Tag, so every visual property set for one category must
 * be set again on each bind. Any error while binding is shown in an error dialog instead of
 * propagating.
 */
using System;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Services.Contexts;
using Xamarin.Essentials;
using CardView = AndroidX.CardView.Widget.CardView;
using Object = Java.Lang.Object;

namespace QUARENEX.Mobiles.Android.Adapters
{
    public class CategoryAdapter : BaseAdapter<CategoryItemHolder>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        ObservableCollection<CategoryItemHolder> _categoryHolders;
        /// <summary>
        /// True only when the list is non-empty and the last row needs filling; GetView and Count
        /// both check it before treating positions past the list as padding.
        /// </summary>
        readonly bool DisplayHiddenCategoryItem;
        /// <summary>
        /// Number of invisible padding cells added after the last category, zero when the category
        /// count is already a multiple of the mode.
        /// </summary>
        readonly int DisplayHiddenCategoryItemCount;
        private int _mode = 2;

        public CategoryAdapter(
            Context context,
            int layoutResourceId,
            ObservableCollection<CategoryItemHolder> categoryHolders, int mode = 2)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _categoryHolders = categoryHolders;
            _mode = mode;

            // Example: mode 2 with 5 categories gives 2 - (5 % 2) = 1 padding cell, so Count is 6.
            // With 4 categories it gives 2 - 0 = 2, which equals the mode and is reset to 0 below.
            DisplayHiddenCategoryItemCount = mode - (_categoryHolders.Count % mode);
            if (DisplayHiddenCategoryItemCount == mode)
            {
                DisplayHiddenCategoryItemCount = 0;
            }

            // An empty list gets no padding even though the formula above would first yield the
            // mode.
            DisplayHiddenCategoryItem = _categoryHolders.Count > 0 && DisplayHiddenCategoryItemCount != 0;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                CategoryAdapterViewHolder holder;

                var displayInfo = DeviceDisplay.MainDisplayInfo;
                var screenWidth = displayInfo.Width;
                var numColumn = ((GridViewWithHeaderAndFooter)parent).NumColumns;

                // A new cell is inflated and its child views are looked up once, while a recycled
                // cell reuses the holder stored in its Tag.
                if (convertView == null)
                {
                    holder = new CategoryAdapterViewHolder();
                    // Passing false for attachToRoot lets the grid add the view itself while the
                    // parent's layout parameters are still applied.
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    if (convertView != null)
                    {
                        holder.categoryItemLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.category_item_layout);
                        holder.imgCategory = convertView.FindViewById<ImageView>(Resource.Id.imgCategory);
                        holder.txtCategoryName = convertView.FindViewById<TextView>(Resource.Id.txtCategoryName);
                        holder.txtYellowCategoryName = convertView.FindViewById<TextView>(Resource.Id.txtYellowCategoryName);
                        holder.layoutImage = convertView.FindViewById<RelativeLayout>(Resource.Id.category_item_image_layout);
                        holder.cvCategoryCircle = convertView.FindViewById<CardView>(Resource.Id.cv_category_circle);
                        holder.imgCategoryCircle = convertView.FindViewById<ImageView>(Resource.Id.img_category_circle);
                        holder.cvCategoryRadius = convertView.FindViewById<CardView>(Resource.Id.cv_category_radius);
                        holder.imgCategoryRadius = convertView.FindViewById<ImageView>(Resource.Id.img_category_radius);
                    }
                    convertView.Tag = holder;
                }
                else
                {
                    holder = convertView.Tag as CategoryAdapterViewHolder;
                }

                // Padding positions are made invisible rather than gone so they keep their grid
                // slot, and they return before this[position] would index past the end of the
                // collection.
                if (DisplayHiddenCategoryItem && position >= _categoryHolders.Count)
                {
                    holder.categoryItemLayout.Visibility = ViewStates.Invisible;
                    return convertView;
                }
                // Visibility is restored because a recycled cell may have been hidden as padding
                // before.
                holder.categoryItemLayout.Visibility = ViewStates.Visible;
                CategoryListItemModel item = null;
                try
                {
                    var cHolder = this[position];
                    item = cHolder.Item;
                }
                catch (Exception ex)
                {
                    // The wrapped exception keeps the original as its inner exception and is
                    // caught by the outer handler, which shows the dialog.
                    throw new Exception("Category inititialize excepion. " + ex.Message, ex);
                }

                if (item != null)
                {
                    if (!string.IsNullOrEmpty(item.iU))
                    {
                        // Using the application context ties the request to the app's lifetime
                        // rather than to an activity, and the themed placeholder shows until the
                        // picture arrives.
                        Glide.With(Application.Context)
                               .Load(ImageHelper.GetImageUrl(item.iU))
                               .Listener(new MyImageListener() { imageView = holder.imgCategory })
                               .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder))
                               .Into(holder.imgCategory);
                    }
                    else
                    {
                        // A recycled cell drops the picture of the category it showed before.
                        Glide.With(Application.Context).Clear(holder.imgCategory);
                    }

                    // Pictures are dimmed to 35% opacity when a signed-in user's catalog has
                    // delivery set but the cutoff time is not enough. Otherwise full opacity is
                    // set again so a recycled cell does not stay dimmed.
                    if (WorkContext.Instance.IsAuthenticated && ProductCatalogViewModel.Instance.Catalog.DeliveryOnSet && !ProductCatalogViewModel.Instance.Catalog.CutoffTimeEnough)
                    {
                        holder.imgCategory.Alpha = 0.35f;
                    }
                    else
                    {
                        holder.imgCategory.Alpha = 1;
                    }

                    holder.txtCategoryName.Text = item.N;
                    holder.txtYellowCategoryName.Text = item.N;

                    // The yellow name and both card picture frames are hidden, so the cell shows
                    // only the plain picture and the name.
                    holder.imgCategory.Visibility = ViewStates.Visible;
                    holder.txtYellowCategoryName.Visibility = ViewStates.Gone;

                    holder.cvCategoryCircle.Visibility = ViewStates.Gone;
                    holder.cvCategoryRadius.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                // The cast requires the adapter to be built with an activity as its context.
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "CategoryAdapter.GetView");
            }

            return convertView;
        }

        public override int Count
        {
            get
            {
                // Example: 7 categories in mode 3 report 7 + 2 = 9 positions.
                int c = _categoryHolders != null ? _categoryHolders.Count : 0;
                if (DisplayHiddenCategoryItem)
                {
                    c += DisplayHiddenCategoryItemCount;
                }
                return c;
            }
        }

        public override CategoryItemHolder this[int position]
        {
            get
            {
                // Valid only below the real category count, because GetView filters out padding
                // positions before it calls this indexer.
                return _categoryHolders[position];
            }
        }

        /// <summary>
        /// It derives from Java.Lang.Object so it can be stored in a view's Tag.
        /// </summary>
        class CategoryAdapterViewHolder : Object
        {
            public RelativeLayout categoryItemLayout { get; set; }
            public ImageView imgCategory { get; set; }
            public TextView txtCategoryName { get; set; }
            public TextView txtYellowCategoryName { get; set; }
            public RelativeLayout layoutImage { get; set; }
            public CardView cvCategoryCircle { get; set; }
            public ImageView imgCategoryCircle { get; set; }
            public CardView cvCategoryRadius { get; set; }
            public ImageView imgCategoryRadius { get; set; }
        }

        public class MyImageListener : Object, IRequestListener
        {
            public ImageView imageView { get; set; }

            public bool OnLoadFailed(GlideException p0, Object p1, ITarget p2, bool p3)
            {
                // Returning false lets Glide carry on with its normal failure handling for the
                // target.
                return false;
            }

            public bool OnResourceReady(Object p0, Object p1, ITarget p2, Com.Bumptech.Glide.Load.DataSource p3, bool p4)
            {
                // Any resource image is cleared from the view before the loaded picture is set,
                // and returning false lets Glide still deliver the picture into the target.
                imageView.SetImageResource(0);
                return false;
            }
        }
    }
}
