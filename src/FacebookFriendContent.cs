using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One friend row that sends either an app request or a feed share to that friend.
/// </summary>
public class FacebookFriendContent : MonoBehaviour
{
	public Image profilePicture;

	public Text profileName;

	public Text txtContentType;

	public string id;

	public string imageUrl;

	public GameObject content;

	public bool isAprequest = true;

	public void Awake()
	{
		// Only a renderer is told when it becomes visible; a row made of UI elements keeps its
		// content shown.
		content.SetActive(GetComponent<Renderer>() == null);
	}

	public void Invite()
	{
		if (isAprequest)
			FacebookController.instance.FBCustomAppRequest(id);
		else
			FacebookController.instance.FBCustommFeedShare(id);
	}

	/// <summary>
	/// Content is only active while the row is on screen, which limits drawing in long friend
	/// lists.
	/// </summary>
	private void OnBecameInvisible()
	{
		content.SetActive(false);
	}

	private void OnBecameVisible()
	{
		content.SetActive(true);
	}
}
