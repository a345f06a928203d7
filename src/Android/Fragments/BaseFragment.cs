/*
 * Base fragment that supplies shared helpers to its subclasses. It records the hosting activity,
 * shrinks text sizes through a view tree, converts sp to pixels, and toggles a loading overlay on
 * the UI thread. It also works with a scroll view: touching it can dismiss the keyboard, and
 * scrolling past a threshold shows a move-to-top button. Subclasses must assign SclContent,
 * BtnMoveTop and LoadingOverlay themselves. They must also attach SclContent_ScrollChange and
 * BtnMoveTop_Click, since neither is subscribed here.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Fragment.App;
using QUARENEX.Mobiles.Android.Custom;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class BaseFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Refreshed from Activity in both OnCreate and OnCreateView, so it stays null until the
        /// fragment is attached.
        /// </summary>
        public FragmentActivity ParentActivity;
        public UsefulScrollView SclContent;
        public ImageButton BtnMoveTop;
        public View LoadingOverlay;

        /// <summary>
        /// Scroll offset in pixels at which the move-to-top button switches state.
        /// </summary>
        private int SCROLL_Y_OFFSET_FOR_MOVE = 200;

        public override void OnCreate(Bundle savedInstanceState)
        {
            ParentActivity = Activity;
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ParentActivity = Activity;

            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        /// <summary>
        /// Walks the tree depth-first and lowers every TextView size by deltaPixels, measured in
        /// pixels. For example, a 48px label with the default delta becomes 36px. Each call
        /// subtracts again, so repeated calls keep shrinking the text.
        /// </summary>
        public void DecreaseFontSize(ViewGroup viewGroup, int deltaPixels = 12)
        {
            int childCount = viewGroup.ChildCount;
            for (int i = 0; i < childCount; i++)
            {
                var view = viewGroup.GetChildAt(i);

                if (view is ViewGroup)
                {
                    DecreaseFontSize((ViewGroup)view, deltaPixels);
                }
                else if (view is TextView)
                {
                    TextView textView = (TextView)view;
                    float currentSizePix = textView.TextSize; // Cargar el tamaño de la fuente en px
                    var updated = currentSizePix - deltaPixels;
                    textView.SetTextSize(ComplexUnitType.Px, updated);
                }
                else if (view is Button)
                {
                    Button button = (Button)view;
                    float currentSizePix = button.TextSize; // Cargar el tamaño de la fuente en px
                    var updated = currentSizePix - deltaPixels;
                    button.SetTextSize(ComplexUnitType.Px, updated);
                }
            }
        }

        public float convertSpToPixels(Context context, float sp)
        {
            float scaledDensity = context.Resources.DisplayMetrics.ScaledDensity;
            // The 0.5 is added so that truncating the result to an int rounds it. For example,
            // 10sp at scaled density 2.75 gives 27.5 + 0.5 = 28.0.
            return sp * scaledDensity + 0.5f;

        }

        /// <summary>
        /// Makes the scroll view focusable ahead of its children so it can take focus away from a
        /// text field. Each call adds another Touch handler.
        /// </summary>
        protected void InitClearFocus()
        {
            if (SclContent == null) return;
            SclContent.Focusable = true;
            SclContent.FocusableInTouchMode = true;
            SclContent.DescendantFocusability = DescendantFocusability.BeforeDescendants;
            SclContent.Touch += SclContent_Touch;
        }

        /// <summary>
        /// When a view has focus and the input method is accepting text, hides the keyboard and
        /// moves focus to the scroll view. In every other case, including errors, Handled is set to
        /// false so the touch continues to the scroll view as usual.
        /// </summary>
        private void SclContent_Touch(object sender, View.TouchEventArgs e)
        {
            try
            {
                InputMethodManager inputManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);

                View currentFocus = Activity.CurrentFocus;
                if (currentFocus != null)
                {
                    if (inputManager.IsAcceptingText)
                    {
                        inputManager.HideSoftInputFromWindow(currentFocus.WindowToken, HideSoftInputFlags.None);
                        SclContent.RequestFocus();
                    }
                    else
                    {
                        e.Handled = false;
                    }
                }
                else
                {
                    e.Handled = false;
                }
            }
            catch (Exception ex)
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// The visibility checks make the fade animations run only on transitions. For example,
        /// scrolling to 250 fades the button in, and returning to 150 fades it out. A ScrollY of
        /// exactly 200 matches neither branch.
        /// </summary>
        public void SclContent_ScrollChange(object sender, UsefulScrollEventArgs e)
        {
            var view = sender as UsefulScrollView;

            if (view.ScrollY > SCROLL_Y_OFFSET_FOR_MOVE && BtnMoveTop.Visibility == ViewStates.Invisible)
            {
                BtnMoveTop.Visibility = ViewStates.Visible;
                Animation animation = AnimationUtils.LoadAnimation(this.ParentActivity, Resource.Animation.fadeIn);
                BtnMoveTop.StartAnimation(animation);
            }
            else if (view.ScrollY < SCROLL_Y_OFFSET_FOR_MOVE && BtnMoveTop.Visibility == ViewStates.Visible)
            {
                Animation animation = AnimationUtils.LoadAnimation(this.ParentActivity, Resource.Animation.fadeOut);
                BtnMoveTop.StartAnimation(animation);

                BtnMoveTop.Visibility = ViewStates.Invisible;
            }
        }

        public void BtnMoveTop_Click(object sender, EventArgs e)
        {
            SclContent.ScrollTo(0, 0);
        }


        /// <summary>
        /// Posts to the UI thread through ParentActivity so the method can be called from
        /// background work. Without an activity, it sets the visibility on the calling thread. Any
        /// exception, such as an unassigned LoadingOverlay, is silently ignored.
        /// </summary>
        public void ShowLoadingOverlay()
        {
            if (this.ParentActivity != null)
            {
                ParentActivity.RunOnUiThread(new Action(() =>
                {
                    try
                    {
                        LoadingOverlay.Visibility = ViewStates.Visible;
                    }
                    catch (Exception)
                    {
                        
                    }
                }));
            }
            else
            {
                try
                {
                    LoadingOverlay.Visibility = ViewStates.Visible;
                }
                catch (Exception)
                {
                    
                }
            }
        }

        /// <summary>
        /// Mirrors ShowLoadingOverlay, but uses Gone so the overlay also stops taking space in the
        /// layout.
        /// </summary>
        public void HideLoadingOverlay()
        {
            if (this.ParentActivity != null)
            {
                ParentActivity.RunOnUiThread(new Action(() =>
                {
                    try
                    {
                        LoadingOverlay.Visibility = ViewStates.Gone;
                    }
                    catch (Exception)
                    {

                    }
                }));
            }
            else
            {
                try
                {
                    LoadingOverlay.Visibility = ViewStates.Gone;
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Does nothing when no view has focus. Exceptions are ignored, for example when Activity
        /// is null because the fragment is detached.
        /// </summary>
        public void DismissKeyboard()
        {
            try
            {
                InputMethodManager inputManager = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);

                View currentFocus = Activity.CurrentFocus;
                if (currentFocus != null)
                {
                    inputManager.HideSoftInputFromWindow(currentFocus.WindowToken, HideSoftInputFlags.None);
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
