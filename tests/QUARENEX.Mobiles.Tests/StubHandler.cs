/*
 * A fake HTTP handler for the client tests: every request gets a new response with the test's
 * status, OK unless given, and the test's text as JSON content.
 */
using System.Net;
using System.Text;

namespace QUARENEX.Mobiles.Tests;

/// <summary>Answers every request with the text the test gives, and records what was asked.</summary>
class StubHandler : HttpMessageHandler
{
    readonly Func<HttpRequestMessage, string> _answer;
    readonly Func<HttpRequestMessage, HttpStatusCode> _status;

    public StubHandler(Func<HttpRequestMessage, string> answer, Func<HttpRequestMessage, HttpStatusCode> status = null)
    {
        _answer = answer;
        _status = status ?? (r => HttpStatusCode.OK);
    }

    public List<string> Requests { get; } = new();

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Only the path and query are recorded, so requests to different hosts can look alike.
        Requests.Add(request.RequestUri.PathAndQuery);
        return Task.FromResult(new HttpResponseMessage(_status(request))
        {
            Content = new StringContent(_answer(request), Encoding.UTF8, "application/json")
        });
    }
}
