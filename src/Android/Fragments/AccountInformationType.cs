/*
 * Lists the sections of account information: customer details, addresses, credit or debit cards,
 * orders, password change and subscription viewing.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;

using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Fragments;

using Xamarin.Facebook;
using Xamarin.Facebook.Login;

namespace QUARENEX.Mobiles.Android.Fragments {
    public enum AccountInformationType {
        CustomerInformation,
        Addresses,
        CreditDebitCards,
        YourOrders,
        ChangePassword,
        ViewSubscription
    }
}
