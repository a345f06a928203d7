/*
 * Lists the checkout view model's subscription options as radio buttons. It reads the list afresh
 * from the view model on every call, so Count and the indexer always agree. GetView reuses a
 * RadioButton it is passed, or makes one and attaches its single CheckedChange handler. Each bind
 * stores the row's position in Tag, and the handler uses that to find the option. Checking an
 * option other than the selected one calls UpdateSubscriptionsList with its id, then
 * NotifyDataSetChanged rebinds every button so only the new selection stays checked.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Models;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// Subscription options at checkout, one radio button each; checking one makes it the
    /// checkout's selected subscription.
    /// </summary>
    public class SubscriptionAdapter : BaseAdapter<SelectSubscriptionModel.SubscriptionModel>
    {
        Context _context;
        CheckoutViewModel _checkoutViewModel;

        public SubscriptionAdapter(Context context, CheckoutViewModel checkoutViewModel)
        {
            _context = context;
            _checkoutViewModel = checkoutViewModel;
        }

        /// <summary>
        /// Without a subscription model this yields a new empty list, so Count is 0 and nothing is
        /// shown.
        /// </summary>
        List<SelectSubscriptionModel.SubscriptionModel> items => _checkoutViewModel.SubscriptionModel?.Items ?? new List<SelectSubscriptionModel.SubscriptionModel>();

        public override int Count => items.Count;

        public override SelectSubscriptionModel.SubscriptionModel this[int position] => items[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            RadioButton radioButton = convertView as RadioButton;
            if (radioButton == null)
            {
                radioButton = new RadioButton(_context) { Id = Resource.Id.rbSubscription };
                // Checking another option selects it; the check set below for the selected one
                // changes nothing.
                radioButton.CheckedChange += (sender, e) =>
                {
                    // An option with no Subscription counts as id -1.
                    int id = this[(int)((RadioButton)sender).Tag].Subscription?.Id ?? -1;
                    if (e.IsChecked && id != _checkoutViewModel.SelectedSubscription)
                    {
                        _checkoutViewModel.UpdateSubscriptionsList(id);
                        NotifyDataSetChanged();
                    }
                };
            }

            var subscription = this[position];
            // Tag is set before Checked so that a CheckedChange raised by the assignment finds
            // this row's option, not the one the recycled button showed before.
            radioButton.Tag = position;
            radioButton.Text = subscription.Name;
            radioButton.Checked = (subscription.Subscription?.Id ?? -1) == _checkoutViewModel.SelectedSubscription;
            return radioButton;
        }
    }
}
