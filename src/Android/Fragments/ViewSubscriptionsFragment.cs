/*
 * Shows the customer's subscription in an Android fragment and lets the user cancel or renew it.
 * OnCreateView inflates the layout, initControls looks up the views and hooks the scroll, back and
 * button events, and syncData then loads the subscription and switches between the details block
 * and the no-subscriptions text. The button handler calls the view model to cancel or renew,
 * depending on IsCanceled, and passes the returned model back into syncData. syncData therefore
 * needs _view set and the controls found by initControls before it runs. Back events from the
 * hosting MyAccountActivity finish the activity until that activity raises its unbind event.
 */
using System.Threading.Tasks;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using System;
using System.Text;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class ViewSubscriptionsFragment : BaseFragment
    {
        /// <summary>
        /// Taken from the shared MyAccountViewModel.Instance in syncData, which runs in
        /// OnCreateView, so it is set before the button handler uses it.
        /// </summary>
        private MyAccountViewModel _accountViewModel;

        private LinearLayout subscriptionsLayout;
        private TextView txtSubscriptionTypeText;
        private TextView txtSubscriptionTypeValue;
        private TextView txtSubscriptionStatusText;
        private TextView txtSubscriptionStatusValue;
        private TextView txtSubscriptionExpireOnText;
        private TextView txtSubscriptionExpireOnValue;
        private TextView txtNoSubscriptions;
        private Button btnUpdateSubscription;

        /// <summary>
        /// Last model that was loaded or returned by cancel or renew; while it is null the button
        /// handler does nothing.
        /// </summary>
        private CustomerSubscriptionModel subscription;

        /// <summary>
        /// Copied from the subscription in syncData; it picks both the button label and which
        /// view-model call the button makes.
        /// </summary>
        public bool IsCanceled { get; set; }
        /// <summary>
        /// Kept so syncData can reach a Context for the string resources of the button label.
        /// </summary>
        View _view;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            _view = inflater.Inflate(Resource.Layout.fragment_my_account_view_subscription, container, false);

            initControls(_view);
            syncData();

            return _view;
        }

        /// <summary>
        /// With no argument, this fetches the subscription through the view model on a worker task
        /// and waits on Result before touching any views. With an argument, it uses the given model
        /// as is. For example, when cancel returns a model with HasSubscription true and IsCanceled
        /// true, the details stay visible and the button shows the renew text.
        /// </summary>
        void syncData(CustomerSubscriptionModel _subscription = null)
        {
            _accountViewModel = MyAccountViewModel.Instance;

            if (_subscription == null)
            {
                var getSubscriptionTask = Task.Run(() =>
                {
                    var thTaskResult = _accountViewModel.GetCustomerSubscription();
                    return thTaskResult;
                });
                subscription = getSubscriptionTask.Result;
            }
            else
            {
                subscription = _subscription;
            }

            // A null model and a false flag both lead to the empty state below.
            if (subscription != null && subscription.HasSubscription == true)
            {
                btnUpdateSubscription.Visibility = ViewStates.Visible;
                subscriptionsLayout.Visibility = ViewStates.Visible;
                txtNoSubscriptions.Visibility = ViewStates.Gone;

                txtSubscriptionTypeValue.Text = subscription.Name;
                txtSubscriptionStatusValue.Text = subscription.Status;
                txtSubscriptionExpireOnValue.Text = subscription.ExpireOn;

                // Only updated in this branch; in the empty state it keeps its earlier value, but
                // the button is hidden then.
                IsCanceled = subscription.IsCanceled;
                if (IsCanceled)
                {
                    btnUpdateSubscription.Text = _view.Context.GetString(Resource.String.fragment_my_account_view_subscription_button_renew);
                }
                else
                {
                    btnUpdateSubscription.Text = _view.Context.GetString(Resource.String.fragment_my_account_view_subscription_button_cancel);
                }
            }
            else
            {
                btnUpdateSubscription.Visibility = ViewStates.Gone;
                subscriptionsLayout.Visibility = ViewStates.Gone;
                txtNoSubscriptions.Visibility = ViewStates.Visible;
            }
        }

        void initControls(View view)
        {
            try
            {
                // Overlay, scroll view and move-to-top button are members of BaseFragment, wired
                // here with its own handlers.
                LoadingOverlay = view.FindViewById(Resource.Id.loadingOverlay);
                SclContent = view.FindViewById<Custom.UsefulScrollView>(Resource.Id.sclContent);
                SclContent.ScrollEventHandler += SclContent_ScrollChange;
                InitClearFocus();
                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btnMoveTop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                subscriptionsLayout = view.FindViewById<LinearLayout>(Resource.Id.subscriptionsLayout);
                txtSubscriptionTypeText = view.FindViewById<TextView>(Resource.Id.txtSubscriptionTypeText);
                txtSubscriptionTypeValue = view.FindViewById<TextView>(Resource.Id.txtSubscriptionTypeValue);
                txtSubscriptionStatusText = view.FindViewById<TextView>(Resource.Id.txtSubscriptionStatusText);
                txtSubscriptionStatusValue = view.FindViewById<TextView>(Resource.Id.txtSubscriptionStatusValue);
                txtSubscriptionExpireOnText = view.FindViewById<TextView>(Resource.Id.txtSubscriptionExpireOnText);
                txtSubscriptionExpireOnValue = view.FindViewById<TextView>(Resource.Id.txtSubscriptionExpireOnValue);
                txtNoSubscriptions = view.FindViewById<TextView>(Resource.Id.txtNoSubscriptions);
                btnUpdateSubscription = view.FindViewById<Button>(Resource.Id.btnUpdateSubscription);
                // The click handler reads the subscription field, which syncData fills after this
                // method returns.
                btnUpdateSubscription.Click += BtnUpdateSubscription_Click;

                ((MyAccountActivity)ParentActivity).OnBack += Activity_OnBack;
                ((MyAccountActivity)ParentActivity).OnUnBindBack += Activity_OnUnBindBack;
            }
            catch (Exception e)
            {
                // Any exception during the lookups or event wiring is reported in an error dialog
                // tagged with this method's name, instead of being thrown out of OnCreateView.
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, e, "ViewSubscriptionsFragment.initControls");
            }
        }

        #region "Event Handlers"
        /// <summary>
        /// This event is unbinded when this fragment is replaced by new fragment
        /// </summary>
        private void Activity_OnUnBindBack(object sender, EventArgs e)
        {
            ((MyAccountActivity)ParentActivity).OnBack -= Activity_OnBack;
            ((MyAccountActivity)ParentActivity).OnUnBindBack -= Activity_OnUnBindBack;
        }

        /// <summary>
        /// Raised by the hosting activity on back; it closes the whole activity, not just this
        /// fragment.
        /// </summary>
        private void Activity_OnBack(object sender, EventArgs e)
        {
            Activity.Finish();
        }

        /// <summary>
        /// Both branches send the current subscription Id and redraw from the model that comes
        /// back. Errors are shown in a dialog, and the loading overlay is hidden whether the call
        /// succeeds or fails.
        /// </summary>
        async void BtnUpdateSubscription_Click(object sender, EventArgs e)
        {
            try
            {
                if (subscription != null)
                {
                    if (IsCanceled)
                    {
                        // The returned model replaces the field before the redraw, so the next
                        // click acts on the new state.
                        subscription = await _accountViewModel.RenewCustomerSubscription(subscription.Id);
                        syncData(subscription);
                    }
                    else
                    {
                        subscription = await _accountViewModel.CancelCustomerSubscription(subscription.Id);
                        syncData(subscription);
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ViewSubscriptionsFragment.BtnUpdateSubscription_Click");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }
        #endregion
    }
}
