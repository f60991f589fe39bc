/*
 * Internal interface to log in or out, return a TwitterSession, request email, and compose a Card.
 */
using Fabric.Twitter;

namespace Fabric.Internal.Twitter {
    internal interface ITwitter {
        void LogIn();

        void LogOut();

        TwitterSession Session();

        void RequestEmail(TwitterSession session);

        void Compose(TwitterSession session, Card card);
    }
}
