// Stand-in for the Facebook SDK plug-in: login that always succeeds and is remembered, and a feed
// share that is recorded in FB.Shared and answered with a successful result.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public sealed record FeedShareRecord(string ToId, Uri Link, string LinkName, string LinkCaption,
        string LinkDescription, Uri Picture, string MediaSource);

    public static class FB
    {
        public static readonly List<FeedShareRecord> Shared = new List<FeedShareRecord>();

        public static bool IsLoggedIn { get; private set; }

        // Callbacks run at once.
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            IsLoggedIn = true;
            callback?.Invoke(new Result());
        }

        // Forgets the login, so tests can start logged out.
        public static void LogOut()
        {
            IsLoggedIn = false;
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
            Uri picture, string mediaSource, FacebookDelegate<IResult> callback)
        {
            Shared.Add(new FeedShareRecord(toId, link, linkName, linkCaption, linkDescription, picture, mediaSource));
            callback?.Invoke(new Result());
        }

        sealed class Result : ILoginResult
        {
            public bool Cancelled
            {
                get { return false; }
            }

            public string Error
            {
                get { return null; }
            }
        }
    }
}
