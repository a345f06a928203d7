// Stand-in for Plugin.StoreReview: the review page is asked of the store app with a view intent, as the plugin does on Android.
using Android.Content;

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        void OpenStoreReviewPage(string appId);
    }

    public class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReviewImplementation();

        sealed class StoreReviewImplementation : IStoreReview
        {
            public void OpenStoreReviewPage(string appId)
            {
                var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + appId));
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);
            }
        }
    }
}
