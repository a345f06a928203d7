/*
 * Shows a list of UserMenuType entries in rows inflated from the given layout, each with a holder
 * kept in its Tag. Every bind sets the title from GetTitle. For My Account and Select Store only,
 * it also sets a detail line read from the shared WorkContext at that moment. Because those values
 * are read on each bind, the list must be rebound after a sign-in or a store change to show new
 * ones. Binding errors show an error dialog through the context cast to Activity.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Enums;
using QUARENEX.Mobiles.Services.Contexts;

namespace QUARENEX.Mobiles.Android.Adapters
{
    /// <summary>
    /// The main screen's user menu: one row per entry, with the signed-in name on My Account and
    /// the current store on Select Store.
    /// </summary>
    internal class UserMenuAdapter : BaseAdapter<UserMenuType>
    {
        Context _context;
        LayoutInflater _layoutInflater;
        int _layoutResourceId;
        IList<UserMenuType> _items;

        public UserMenuAdapter(Context context, int layoutResourceId, IList<UserMenuType> items)
        {
            _context = context;
            _layoutInflater = LayoutInflater.From(_context);
            _layoutResourceId = layoutResourceId;
            _items = items;
        }

        /// <summary>
        /// A null item list gives zero rows.
        /// </summary>
        public override int Count => _items == null ? 0 : _items.Count;

        public override UserMenuType this[int position] => _items[position];

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            try
            {
                // A row of another adapter (the list's previous one) is not reused.
                UserMenuAdapterViewHolder holder = convertView?.Tag as UserMenuAdapterViewHolder;
                if (holder == null)
                {
                    holder = new UserMenuAdapterViewHolder();
                    convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);
                    holder.txtTitle = convertView.FindViewById<TextView>(Resource.Id.txtTitle);
                    holder.txtDetail = convertView.FindViewById<TextView>(Resource.Id.txtDetail);
                    convertView.Tag = holder;
                }

                UserMenuType type = this[position];
                holder.txtTitle.Text = GetTitle(type);

                // Every other entry keeps a null detail, which also clears any text a recycled row
                // still held.
                string detail = null;
                if (type == UserMenuType.MyAccount)
                {
                    // When no customer is signed in, this is null and the detail line is hidden.
                    detail = WorkContext.Instance.Customer?.Name;
                }
                else if (type == UserMenuType.SelectStore)
                {
                    detail = WorkContext.Instance.StoreName;
                }
                holder.txtDetail.Text = detail;
                // Gone removes the detail line from layout, so an entry without one takes no space
                // for it.
                holder.txtDetail.Visibility = string.IsNullOrEmpty(detail) ? ViewStates.Gone : ViewStates.Visible;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(_context, (Activity)_context, ex, "UserMenuAdapter.GetView");
            }

            return convertView;
        }

        /// <summary>
        /// Maps each entry to its displayed title; an enum value without a case here shows its own
        /// name.
        /// </summary>
        private static string GetTitle(UserMenuType type)
        {
            switch (type)
            {
                case UserMenuType.LogIn: return "Log In";
                case UserMenuType.Register: return "Register";
                case UserMenuType.DeliveryMan: return "Delivery Man";
                case UserMenuType.MyAccount: return "My Account";
                case UserMenuType.DeliverOn: return "Delivery / Pickup Time";
                case UserMenuType.SelectStore: return "Select Store";
                case UserMenuType.AboutUs: return "About Us";
                case UserMenuType.ContactUs: return "Contact Us";
                case UserMenuType.DeliveryInformation: return "Delivery Information";
                case UserMenuType.Kashrus: return "Kashrus";
                case UserMenuType.Settings: return "Settings";
                case UserMenuType.DeliMenu: return "Deli Menu";
                case UserMenuType.FAQ: return "FAQ";
                default: return type.ToString();
            }
        }
    }
}
