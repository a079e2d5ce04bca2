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
        throw new System.NotImplementedException("issue 5");
    }

    public void FBCustomAppRequest(string id)
    {
        throw new System.NotImplementedException("issue 5");
    }

    public void FBCustommFeedShare(string id)
    {
        throw new System.NotImplementedException("issue 5");
    }
}
