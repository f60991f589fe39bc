/*
 * Shares the game to Facebook, Twitter or Instagram through static calls, with no state beyond two
 * static strings. Facebook and Twitter each log in first when no session exists. Their login
 * callbacks then re-enter the share step, so a share may finish several callbacks after the public
 * call returns. Instagram hands the image path to the native bridge and opens the store page when
 * that call reports failure.
 */
using System;
using Facebook.Unity;
using Fabric.Twitter;
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    #region Private/Protected Variables
    protected static string storeLink = "https://play.google.com/store/apps/details?id=uk.org.solrivan.stardashstudios";

    protected static string cachedImagePath = string.Empty;
    #endregion
    
    #region Public Methods
    /// <summary>
    /// If the user is not logged in, this only starts the login. The feed share happens later, from
    /// LoginCallback.
    /// </summary>
    public static void ShareImageViaFacebook()
    {
        if (!FB.IsLoggedIn)
        {
            DoFacebookLogin();
        }
        else
        {
            DoFeedShare();
        }
    }
    #endregion

    #region Protected/Private Methods
    #region Facebook Functions
    protected static void DoFacebookLogin()
    {
        // Requests publish permissions with no explicit permission list; the result arrives
        // asynchronously in LoginCallback.
        FB.LogInWithPublishPermissions(null, LoginCallback);
    }

    protected static void LoginCallback(ILoginResult result)
    {
        if (result != null)
        {
            // A cancelled login logs the error text, which may be empty, and shares nothing.
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                Debug.Log("Social Manager: " + result.Error);
                return;
            }

            DoFeedShare();
        }
        else
        {
            Debug.Log("Social Manager: Facebook login failed without error.");
        }
    }

    protected static void DoFeedShare()
    {
        if (FB.IsLoggedIn)
        {
            // The feed share uses the store link and a fixed preview image, with the other text
            // fields left empty; the outcome is only logged by FeedShareCallback.
            FB.FeedShare(
                string.Empty,
                new Uri(storeLink),
                "Star Dash Studios: Maths Games",
                string.Empty,
                string.Empty,
                new Uri("https://lh3.googleusercontent.com/xPM5z7wuMXAqyHaVDPsPCzy4G35ERpELrl6PFFPpN3H2-QIhr7jqBWXCKgCOxxK51z3g=h900-rw"),
                string.Empty,
                FeedShareCallback);
        }
        else
        {
            // Loops back to LoginCallback, which calls DoFeedShare again. Repeated login failures
            // end in LoginCallback's early return, not in a loop.
            FB.LogInWithPublishPermissions(null, LoginCallback);
        }
    }

    protected static void FeedShareCallback(IResult result)
    {
        if (result != null)
        {
            if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
            {
                Debug.Log("SocialManager: Facebook share error = " + result.Error);
                return;
            }

            Debug.Log("Social Manager: Facebook share completed successfully.");
        }
        else
        {
            Debug.Log("Social Manager: Facebook share failed without error.");
        }
    }
    #endregion

    #region Twitter Methods
    public static void ShareImageViaTwitter(string imagePath)
    {
        cachedImagePath = imagePath;
        if (!cachedImagePath.StartsWith("file://"))
        {
            cachedImagePath = "file://" + cachedImagePath;
        }

        if (Twitter.Session == null)
        {
            // On success the handler calls this method again, which then takes the compose branch
            // because a session now exists.
            Twitter.LogIn(TwitterSuccessHandler, TwitterFailureHandler);
        }
        else
        {
            // Builds an app card from the image and the Google Play id and opens the tweet
            // composer for the current session.
            Card appCard = new AppCardBuilder()
                .ImageUri(cachedImagePath).GooglePlayId("uk.org.solrivan.stardashstudios");
            Twitter.Compose(Twitter.Session, appCard);
        }
    }

    protected static void TwitterSuccessHandler(TwitterSession currentSession)
    {
        if (currentSession != null)
        {
            //Do share twitter action
            ShareImageViaTwitter(cachedImagePath);
        }
    }

    protected static void TwitterFailureHandler(ApiError error)
    {
        if (error != null)
        {
            Debug.Log("Twitter LogIn error " + error.code + ": " + error.message);
        }
    }
    #endregion

    #region Instagram Methods
    public static void ShareImageViaInstagram(string imagePath)
    {
        bool openedInstagram = NativeBridge.ShareViaInstagram(imagePath);
        if (!openedInstagram)
        {
            //Not opened means not already on phone. so go to market to get it.
            Application.OpenURL("market://details?id=com.instagram.android");
        }
    }
    #endregion

    #endregion
}
