/*
 * Stores the last instance that woke in a static field and passes app requests and feed shares to
 * the Facebook SDK; a call that returns an error is only logged as a warning by OnFacebookResult.
 */
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The game's wrapper of the Facebook SDK.
/// </summary>
public class FacebookController : MonoBehaviour
{
    public static FacebookController instance;

    public string userID;

    void Awake()
    {
        instance = this;
    }

    public bool GetLoginStatus()
    {
        return FB.IsLoggedIn;
    }

    public void FBCustomAppRequest(string id)
    {
        FB.AppRequest("Come and play poker with me!", new[] { id }, OnFacebookResult);
    }

    public void FBCustommFeedShare(string id)
    {
        FB.FeedShare(id, "Poker", OnFacebookResult);
    }

    void OnFacebookResult(IResult result)
    {
        if (result.Error != null)
        {
            Debug.LogWarning("Facebook: " + result.Error);
        }
    }
}
