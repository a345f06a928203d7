/*
 * Collects the old, new and confirmation passwords from three text fields, checks them on the
 * device, and only when every check passes sends the old and new password to the shared
 * MyAccountViewModel. OnCreateView inflates the layout and takes the view-model singleton before
 * initControls wires the scroll view, buttons and the hosting MyAccountActivity's back events.
 * Activity_OnUnBindBack removes both back subscriptions again. A successful change hides the
 * password fields and the button and shows the server's message. A failed change shows the
 * server's error text after unescaping it.
 */
using System;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using Android.App;
using Android.OS;
using Android.Util;
using Android.Widget;
using QUARENEX.Mobiles.Helpers;

using QUARENEX.Mobiles.Android.Custom;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Plugin.CurrentActivity;

using QUARENEX.Mobiles.Android.Services;
using QUARENEX.Mobiles.Models.DTO;
using System.Text.RegularExpressions;
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using Android.Graphics;

using QUARENEX.Mobiles.Android.Adapters;
using AndroidX.RecyclerView.Widget;
using AndroidX.CardView.Widget;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class ChangePasswordFragment : BaseFragment
    {

        /// <summary>
        /// Singleton taken in OnCreateView before initControls runs; BtnChangePassword_Click
        /// depends on it being set.
        /// </summary>
        private MyAccountViewModel _accountViewModel;

        /// <summary>
        /// Container of the three password fields, hidden together with the button after a
        /// successful change.
        /// </summary>
        private LinearLayout passwordsLayout;

        private EditText etOldPassword;
        private EditText etNewPassword;
        private EditText etConfirmPassword;

		private TextView txtChanged;
		private Button btnChangePassword;

        #region Life Cycles
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
                


		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView (inflater, container, savedInstanceState);

			View root = inflater.Inflate (Resource.Layout.fragment_changepassword, container, false);
			// Fetched before initControls so the click handler wired there always has a view model
			// to call.
			_accountViewModel = MyAccountViewModel.Instance;

			initControls (root);
			syncData ();

            return root;
		}
			
		private void initControls (View view)
		{
			try{

			    // Overlay view that ShowLoadingOverlay and HideLoadingOverlay toggle while the
			    // change request is running.
			    LoadingOverlay = view.FindViewById (Resource.Id.loading_overlay);

                this.SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.scl_content);
                this.SclContent.ScrollEventHandler += SclContent_ScrollChange;
                InitClearFocus();

                // BtnMoveTop
                this.BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btn_move_top);
                this.BtnMoveTop.Click += BtnMoveTop_Click;

                this.passwordsLayout = view.FindViewById<LinearLayout>(Resource.Id.layout_passwords);
                this.etOldPassword = view.FindViewById<EditText>(Resource.Id.et_old_password);
                this.etNewPassword = view.FindViewById<EditText>(Resource.Id.et_new_password);
                this.etConfirmPassword = view.FindViewById<EditText>(Resource.Id.et_confirm_password);

				this.txtChanged = view.FindViewById<TextView> (Resource.Id.txt_changed);
				// Starts hidden.
				this.txtChanged.Visibility = ViewStates.Gone;
				
				this.btnChangePassword = view.FindViewById<Button> (Resource.Id.btn_change_password);
				btnChangePassword.Click += BtnChangePassword_Click;

				((MyAccountActivity)this.ParentActivity).OnBack += Activity_OnBack;
				((MyAccountActivity)this.ParentActivity).OnUnBindBack += Activity_OnUnBindBack;
			}
			catch(Exception ex){
				
				DialogHelper.ShowErrorDialog (this.ParentActivity, this.ParentActivity, ex, "ChangePasswordFragment.initControls");
			}
		}
			
		/// <summary>
		/// Detaches both handlers added in initControls, including this one, so a later back press
		/// is no longer routed to this fragment.
		/// </summary>
		private void Activity_OnUnBindBack (object sender, EventArgs e)
		{
			((MyAccountActivity)this.ParentActivity).OnBack -= Activity_OnBack;
			((MyAccountActivity)this.ParentActivity).OnUnBindBack -= Activity_OnUnBindBack;
		}

		void Activity_OnBack (object sender, EventArgs e)
		{
			// A back press from the host closes the whole activity, not just this fragment.
			this.Activity.Finish ();
		}

		private void syncData()
		{
		}

		#endregion

        /// <summary>
        /// Each field is checked on its own, so every failing field shows its error at once; only
        /// if none fails is the request sent.
        /// </summary>
        private async void BtnChangePassword_Click(object sender, EventArgs e)
		{
			try{
				string oldPassword = etOldPassword.Text;
				string newPassword = etNewPassword.Text;
				string confirmPassword = etConfirmPassword.Text;

				// Errors and red borders from a previous attempt are cleared first, so only the
				// current problems stay marked.
				etOldPassword.Error = null;
				etNewPassword.Error = null;
				etConfirmPassword.Error = null;

				etOldPassword.SetBackgroundResource(Resource.Drawable.textbox_edge);
				etNewPassword.SetBackgroundResource(Resource.Drawable.textbox_edge);
				etConfirmPassword.SetBackgroundResource(Resource.Drawable.textbox_edge);

				bool isValid = true;

                if (string.IsNullOrEmpty(oldPassword))
                {
                    etOldPassword.Error = "Old password is required";
                    isValid = false;
                    etOldPassword.SetBackgroundResource(Resource.Drawable.textbox_wronge_edge);
                }

				if (string.IsNullOrEmpty(newPassword))
				{
					etNewPassword.Error = "New password is required";
					isValid = false;
					etNewPassword.SetBackgroundResource (Resource.Drawable.textbox_wronge_edge);
				}
                else if (newPassword.Length < 8)
                {
                    etNewPassword.Error = "The password should have at least 8 characters";
                    isValid = false;
                    etNewPassword.SetBackgroundResource(Resource.Drawable.textbox_wronge_edge);
                }

				if (string.IsNullOrEmpty (confirmPassword)) {
					etConfirmPassword.Error = "Password is required";
					isValid = false;
					etConfirmPassword.SetBackgroundResource (Resource.Drawable.textbox_wronge_edge);
				}else if(newPassword != confirmPassword){
					etConfirmPassword.Error = "The new password and confirmation password do not match";
					isValid = false;
					etConfirmPassword.SetBackgroundResource (Resource.Drawable.textbox_wronge_edge);
				}

				// Returning here still runs the finally block, which hides an overlay that was
				// never shown.
				if (!isValid)
					return;

				ShowLoadingOverlay ();
				ResultModel result = await _accountViewModel.ChangePassword (oldPassword,newPassword);
				// A null or empty error string counts as success.
				if (string.IsNullOrEmpty (result.error)) {
					passwordsLayout.Visibility = ViewStates.Gone;

                    DialogHelper.ShowAnimationDialog(this.ParentActivity, this.ParentActivity, result.message, null);
                    this.btnChangePassword.Visibility = ViewStates.Gone;
				} else {
					// Regex.Unescape turns escape sequences in the server text into real
					// characters, e.g. a literal backslash-n becomes a line break.
					string returnString = System.Text.RegularExpressions.Regex.Unescape (result.error);
					DialogHelper.ShowNormalDialog (this.ParentActivity, returnString);
				}
			}
			catch(Exception ex){
				
				DialogHelper.ShowErrorDialog (this.ParentActivity, this.ParentActivity, ex, "ChangePasswordFragment.BtnChangePassword_Click");
			}
			finally{
				
				// Runs on every path (validation failure, success, server error or exception), so
				// the overlay never stays on screen.
				HideLoadingOverlay ();
			}
		}



    }
}
