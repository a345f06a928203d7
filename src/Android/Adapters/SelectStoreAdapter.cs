/*
 * Lists stores as rows with a name button and a service-area line, handing the chosen store's Id
 * to the listener when its button is tapped. The click handler is attached once, when a row is
 * inflated, and reads the row's current position from the holder at tap time. A recycled row
 * therefore reports the store it now shows. The button is enabled only for stores that are enabled
 * for the current customer and not closed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Services.Contexts;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// The stores to choose from: a button with the store's name (the selected one marked) and
    /// its service area; the button hands the store to the listener.
    /// </summary>
    public class SelectStoreAdapter : BaseAdapter<StoreDTO>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        List<StoreDTO> _stores;
        ISelectStoreListener _listener;

        public SelectStoreAdapter(Context context, int layoutResourceId, List<StoreDTO> stores, ISelectStoreListener listener)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _stores = stores;
            _listener = listener;
        }

        public override int Count => _stores.Count;

        public override StoreDTO this[int position] => _stores[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                StoreViewHolder holder = convertView?.Tag as StoreViewHolder;
                if (holder == null)
                {
                    holder = new StoreViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.btnStoreName = convertView.FindViewById<Button>(Resource.Id.btnStoreName);
                    holder.txtSA = convertView.FindViewById<TextView>(Resource.Id.txtSA);
                    // Reading holder.Position at tap time, not the position captured now, keeps
                    // recycled rows correct: a row first bound to 0 and later to 3 hands over
                    // store 3's Id.
                    holder.btnStoreName.Click += async (sender, e) => await _listener.OnSelectedStore(_stores[holder.Position].Id);
                    convertView.Tag = holder;
                }

                holder.Position = position;
                StoreDTO store = this[position];
                // Compared with the store in WorkContext on every bind, so a change there shows
                // once the list redraws.
                holder.btnStoreName.Text = store.Id == WorkContext.Instance.StoreId ? $"{store.StoreName} (selected)" : store.StoreName;
                holder.btnStoreName.Enabled = store.IsEnabledForCurrentCustomer && !store.IsClosed;
                holder.txtSA.Text = store.SA;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "SelectStoreAdapter.GetView");
            }

            return convertView;
        }
    }
}
