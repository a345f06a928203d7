/*
 * Lists saved cards in a ListView adapter that recycles rows through a holder kept in each row's
 * Tag. GetView inflates and wires a row only once and afterwards only refreshes the holder's
 * position and the card text. Deleting is left to OnCardDelete's subscriber: the button's Tag
 * holds the row holder, whose position names the card at the moment of the tap.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// The customer's saved cards: type and number of each, and a delete button that raises
    /// OnCardDelete with itself as sender and the row's holder in its Tag.
    /// </summary>
    public class CardAdapter : BaseAdapter<CreditCardModels>
    {
        public event EventHandler OnCardDelete;
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        IList<CreditCardModels> _cards;

        public CardAdapter(Context context, int layoutResourceId, IList<CreditCardModels> cards)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _cards = cards;
        }

        /// <summary>
        /// Swaps the backing list; the caller calls NotifyDataSetChanged.
        /// </summary>
        public void SetCardsData(IList<CreditCardModels> cards)
        {
            _cards = cards;
        }

        /// <summary>
        /// A null list shows no rows.
        /// </summary>
        public override int Count => _cards == null ? 0 : _cards.Count;

        public override CreditCardModels this[int position] => _cards[position];

        public override long GetItemId(int position)
        {
            // Ids are positions, so they shift when a card is removed.
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A convertView with no CardAdapterViewHolder in its Tag is not reused, and a
                // fresh row is inflated.
                CardAdapterViewHolder holder = convertView?.Tag as CardAdapterViewHolder;
                if (holder == null)
                {
                    holder = new CardAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.txtCardType = convertView.FindViewById<TextView>(Resource.Id.txtCardType);
                    holder.txtCardNumber = convertView.FindViewById<TextView>(Resource.Id.txtCardNumber);
                    holder.btnDelete = convertView.FindViewById<Button>(Resource.Id.btnDelete);
                    holder.btnDelete.Tag = holder;
                    // Subscribed once per inflated row, so a reused row does not stack handlers.
                    // The event is read at tap time, so subscribers added later still fire.
                    holder.btnDelete.Click += (sender, e) => OnCardDelete?.Invoke(sender, e);
                    convertView.Tag = holder;
                }

                // Refreshed on every bind because a reused row, and so the holder in its button's
                // Tag, may now show a different card.
                holder.position = position;
                CreditCardModels card = this[position];
                holder.txtCardType.Text = card.CCType;
                // Number and expiry share one line, with month and year joined by a slash and no
                // zero padding.
                holder.txtCardNumber.Text = $"{card.CCNumber} {card.CCExpirationMonth}/{card.CCExpirationYear}";
            }
            catch (Exception ex)
            {
                // The context is cast to Activity, so the adapter must be created with an
                // Activity.
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "CardAdapter.GetView");
            }

            return convertView;
        }
    }

    /// <summary>
    /// Kept in the row's and the delete button's Tag, so the delete handler finds the row.
    /// </summary>
    public class CardAdapterViewHolder : Java.Lang.Object
    {
        public TextView txtCardType { get; set; }
        public TextView txtCardNumber { get; set; }
        public Button btnDelete { get; set; }
        public int position { get; set; }
    }
}
