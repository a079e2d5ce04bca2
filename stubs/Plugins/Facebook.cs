// Stand-in for the Facebook SDK, a sign-in service: never logged in, so every app request and
// feed share is answered with a refusal that names what was asked.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
    }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        class Refusal : IResult
        {
            public string Error { get; set; }
        }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void AppRequest(string message, IEnumerable<string> to, FacebookDelegate<IResult> callback)
        {
            callback(new Refusal { Error = "not logged in, app request to " + string.Join(",", to) + " refused" });
        }

        public static void FeedShare(string toId, string linkName, FacebookDelegate<IResult> callback)
        {
            callback(new Refusal { Error = "not logged in, feed share to " + toId + " refused" });
        }
    }
}
