/*
 * Binds shoppable recipes to a RecyclerView, each card showing a square recipe picture, an HTML
 * title and an HTML description. Each view holder attaches one click handler to its whole card
 * when it is created. That handler forwards the holder's current adapter position through the
 * adapter's OnClick to the public ItemClick event. SetHolders swaps the backing collection without
 * notifying the RecyclerView, so callers must request a refresh themselves.
 */
using System;
using System.Collections.ObjectModel;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Com.Bumptech.Glide;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /**
     * Adapter for shoppable recipes
     **/
    public class ShoppableRecipeAdapter: RecyclerView.Adapter
    {
        /// <summary>
        /// Raised with the adapter position of the tapped card. When nothing is subscribed, taps
        /// are ignored.
        /// </summary>
        public event EventHandler<int> ItemClick;
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        ObservableCollection<RecipeProductItemHolder> _recipeHolders;

        public ShoppableRecipeAdapter(Context context, int layoutResourceId, ObservableCollection<RecipeProductItemHolder> recipeHolders)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            // The caller's collection is stored by reference. Its later changes appear on the next
            // bind, once the RecyclerView is told to refresh.
            _recipeHolders = recipeHolders;
        }

        public void SetHolders(ObservableCollection<RecipeProductItemHolder> recipeHolders)
        {
            // Replaces the backing collection without calling any NotifyDataSet method.
            _recipeHolders = recipeHolders;
        }

        public ObservableCollection<RecipeProductItemHolder> GetHolders()
        {
            return _recipeHolders;
        }

        public override int ItemCount => _recipeHolders == null ? 0 : _recipeHolders.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            try
            {
                View itemView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                // Passes OnClick as the listener, so the holder can report clicks without holding
                // a reference to the adapter.
                ShoppableRecipeAdapterViewHolder viewHolder = new ShoppableRecipeAdapterViewHolder(itemView, OnClick);
                return viewHolder;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "ShoppableRecipeAdapter.OnCreateViewHolder");
            }
            // Reached only after the error dialog, when inflation or holder construction has
            // failed.
            return null;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                ShoppableRecipeAdapterViewHolder recipeAdapterViewHolder = holder as ShoppableRecipeAdapterViewHolder;
                // Indexes the current collection, so the position must be valid for whichever
                // collection SetHolders last installed.
                RecipeProductItemHolder recipeHolder = _recipeHolders[position];
                RecipeListItemModel itemModel = recipeHolder.Item.Catalog;

                // Uses the same image setup as the search results: theme placeholder, square
                // transform, memory cache skipped, and the request tied to Application.Context.
                Glide.With(Application.Context).Load(ImageHelper.GetImageUrl(itemModel.PictureUrl)).Apply(Com.Bumptech.Glide.Request.RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder).Transform(new Custom.SquareTransform(_context)).SkipMemoryCache(true))
                .Into(recipeAdapterViewHolder.imgProduct);

                recipeAdapterViewHolder.txtTitle.TextFormatted = StringHelper.GetHtml(itemModel.Title);
                recipeAdapterViewHolder.txtDescription.TextFormatted = StringHelper.GetHtml(itemModel.Description);
            }
            catch(Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "ShoppableRecipeAdapter.OnBindViewHolder");
            }
        }

        void OnClick(int position)
        {
            // The null check keeps a tap with no subscribers from throwing.
            if (ItemClick != null)
                ItemClick(this, position);
        }
    }

    class ShoppableRecipeAdapterViewHolder : RecyclerView.ViewHolder
    {
        public LinearLayout bestSellerContentLayout { get; set; }
        public ImageView imgProduct { get; set; }
        public TextView txtTitle { get; set; }
        public TextView txtDescription { get; set; }
        public AndroidX.CardView.Widget.CardView shoppableCardContainer { get; set; }

        public ShoppableRecipeAdapterViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            bestSellerContentLayout = itemView.FindViewById<LinearLayout>(Resource.Id.bestSellerContentLayout);
            imgProduct = itemView.FindViewById<ImageView>(Resource.Id.imgProduct);
            txtTitle = itemView.FindViewById<TextView>(Resource.Id.txtTitle);

            txtDescription = itemView.FindViewById<TextView>(Resource.Id.txtDescription);

            shoppableCardContainer = itemView.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.shoppableCardContainer);

            // Subscribed once per holder, at creation. AdapterPosition is read at tap time, so a
            // recycled holder reports the item it currently shows.
            itemView.Click += delegate
            {
                listener.Invoke(AdapterPosition);
            };
        }
    }
}
