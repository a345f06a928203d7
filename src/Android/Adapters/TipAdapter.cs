/*
 * A RecyclerView adapter over a list of TipAmountModel. Each holder is created with the adapter's
 * OnClick, so a tap on a row raises ItemClick with that row's position. The adapter never changes
 * IsSelected itself. To move the mark, a subscriber must update the models and notify the adapter.
 * Binding errors show an error dialog through the context cast to Activity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Tip amounts to choose from; the selected one is marked, and a tap reports its position.
    /// </summary>
    public class TipAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> ItemClick;
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        List<TipAmountModel> _tips;

        public TipAdapter(Context context, int layoutResourceId, List<TipAmountModel> tips)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _tips = tips;
        }

        /// <summary>
        /// A null list gives zero items.
        /// </summary>
        public override int ItemCount => _tips == null ? 0 : _tips.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
            return new TipAdapterViewHolder(itemView, OnClick);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            try
            {
                TipAdapterViewHolder tipHolder = holder as TipAdapterViewHolder;
                TipAmountModel tip = _tips[position];
                // A non-custom tip shows a dollar sign followed by TipAmount's default text form.
                tipHolder.txtTip.Text = tip.IsCustom ? "Custom" : $"${tip.TipAmount}";
                // The row view's own selected state carries the mark, so it follows whatever the
                // layout draws for that state.
                tipHolder.ItemView.Selected = tip.IsSelected;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "TipAdapter.OnBindViewHolder");
            }
        }

        void OnClick(int position)
        {
            // With no subscriber, a tap does nothing.
            if (ItemClick != null)
                ItemClick(this, position);
        }
    }

    class TipAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView txtTip { get; set; }

        public TipAdapterViewHolder(View itemView, Action<int> listener) : base(itemView)
        {
            txtTip = itemView.FindViewById<TextView>(Resource.Id.txtTip);

            itemView.Click += delegate
            {
                // The position is read at tap time, so it reflects moves since binding; it is -1
                // while the holder is being removed.
                listener.Invoke(AdapterPosition);
            };
        }
    }
}
