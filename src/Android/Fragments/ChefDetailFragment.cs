/*
 * Shows a chef's profile (name, HTML description and photo) fetched by id from the store. The
 * layout is inflated with all three views hidden. SyncData then loads the details behind the
 * loading overlay and, when the result is non-null, fills and reveals the views. SyncData depends
 * on initControls having run, because updateChefDetail writes to the view fields. Errors in setup
 * or loading are shown in an error dialog.
 */
using System;
using Android.App;
using Android.OS;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;
using Com.Bumptech.Glide.Load.Engine;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class ChefDetailFragment : BaseFragment
    {
        /// <summary>
        /// Set by SyncData before the fetch, so it holds the requested id even if the load fails.
        /// </summary>
        public long ChefId;
        /// <summary>
        /// Holds the last non-null result; a null fetch leaves it and the views unchanged.
        /// </summary>
        private RecipeAuthorDetailsModel _details;

        private TextView txtName, txtDescription;
        private ImageView imgPhoto;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = inflater.Inflate(Resource.Layout.view_chef_detail, container, false);
            initControls(view);
            return view;
        }

        private void initControls(View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.loading_overlay);

                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.sclContent);
                SclContent.ScrollEventHandler += SclContent_ScrollChange;
                InitClearFocus();

                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btnMoveTop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                txtName = view.FindViewById<TextView>(Resource.Id.txtName);
                // The content views stay hidden until data arrives, so empty fields never show.
                txtName.Visibility = ViewStates.Gone;

                txtDescription = view.FindViewById<TextView>(Resource.Id.txtDescription);
                txtDescription.Visibility = ViewStates.Gone;
                // Lets links inside the HTML description respond to taps.
                txtDescription.MovementMethod = LinkMovementMethod.Instance;

                imgPhoto = view.FindViewById<ImageView>(Resource.Id.imgPhoto);
                imgPhoto.Visibility = ViewStates.Gone;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ChefDetailFragment.initControls");
            }
        }

        /// <summary>
        /// Being async void, callers cannot await it, so every exception is caught here and the
        /// overlay is hidden in finally on success or failure.
        /// </summary>
        public async void SyncData(long chefId)
        {
            try
            {
                ChefId = chefId;
                ShowLoadingOverlay();
                var details = await StoreClient.Instance.GetChefDetailAsync(ChefId);
                if (details != null)
                {
                    _details = details;
                    updateChefDetail();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "ChefDetailFragment.SyncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        private void updateChefDetail()
        {
            txtName.Text = _details.Name;
            txtName.Visibility = ViewStates.Visible;

            // Clearing the text as well as hiding the view drops any description left from an
            // earlier load.
            if (string.IsNullOrEmpty(_details.Description))
            {
                txtDescription.Text = "";
                txtDescription.Visibility = ViewStates.Gone;
            }
            else
            {
                txtDescription.TextFormatted = StringHelper.GetHtml(_details.Description);
                txtDescription.Visibility = ViewStates.Visible;
            }

            // The photo loads with the theme placeholder, is cropped to a square, and its source
            // data is cached on disk.
            Glide.With(ParentActivity).Load(ImageHelper.GetImageUrl(_details.PictureUrl)).Apply(
                RequestOptions
                    .PlaceholderOf(CustomThemes.Instance.PlaceHolder)
                    .Transform(new SquareTransform((Activity)ParentActivity))
                    .InvokeDiskCacheStrategy(DiskCacheStrategy.Data)
            ).Into(imgPhoto);
            imgPhoto.Visibility = ViewStates.Visible;

            // A page view is tracked on every successful update, including repeat loads.
            AnalyticsHelper.Instance.TrackRecipeChefPageView(_details.Name);
        }
    }
}
