// Stand-in for the Fabric Twitter plug-in: sign-in that always succeeds and is remembered, and a
// compose that is recorded in Twitter.Composed.
using System;
using System.Collections.Generic;

namespace Fabric.Twitter
{
    public static class Twitter
    {
        public static readonly List<Card> Composed = new List<Card>();

        public static TwitterSession Session { get; private set; }

        // The success callback runs at once, with the new (or remembered) session.
        public static void LogIn(Action<TwitterSession> success, Action<ApiError> failure)
        {
            if (Session == null)
            {
                Session = new TwitterSession();
            }
            success?.Invoke(Session);
        }

        // Forgets the session, so tests can start signed out.
        public static void LogOut()
        {
            Session = null;
        }

        public static void Compose(TwitterSession session, Card card)
        {
            Composed.Add(card);
        }
    }

    public class TwitterSession
    {
    }

    public class ApiError
    {
        public int code;
        public string message;
    }

    public class Card
    {
        public string ImageUri { get; internal set; }
        public string GooglePlayId { get; internal set; }
    }

    public class AppCardBuilder
    {
        readonly Card card = new Card();

        public AppCardBuilder ImageUri(string uri)
        {
            card.ImageUri = uri;
            return this;
        }

        public AppCardBuilder GooglePlayId(string id)
        {
            card.GooglePlayId = id;
            return this;
        }

        public static implicit operator Card(AppCardBuilder builder)
        {
            return new Card { ImageUri = builder.card.ImageUri, GooglePlayId = builder.card.GooglePlayId };
        }
    }
}
