// Stand-in for Xamarin.Android.Net.AndroidClientHandler of Mono.Android: as with Android's Java-backed handler, a reply never completes on the caller's stack.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // A loopback reply can arrive before the caller awaits it; Android's handler hands every reply back later.
            await Task.Yield();
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
