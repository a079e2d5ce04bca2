using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>  
/// This Script Is Responsible For Handeling Player Role Button May Be It Is Small Blind Button,  
/// Big Blind Button Or Delar Button.  
/// </summary>  
public class PlayerRoleButtonManager : MonoBehaviour {

	public static PlayerRoleButtonManager Instance;
	public GameObject[] playerRoleButtons;
	IEnumerator moveButton;

	private void Awake () {
		Instance = this;
	}

	/// <summary>  
	/// Method For Activating Or Deactivating The Small Blind and Big Blind Button  
	/// </summary>
	public void ActivateBlindButtons (bool isActive, int index = 0)
	{
		playerRoleButtons [index].SetActive (isActive);
	}

	/// <summary>  
	/// Method For Passing The Delar Performing Player  
	/// </summary> 
	public void PassPlayerRoleButtonToPlayer (int roleIndex, GameObject player)
	{
		ActivateBlindButtons (true, 0);
		// The seat's "ButtonPosition" child is looked up once and cached on the player.
		if (player.GetComponent<PlayerClass> ().playerRoleButtonTransform == null) {
			player.GetComponent<PlayerClass> ().playerRoleButtonTransform = player.GetComponent<PlayerClass> ().playerSeat.Find ("ButtonPosition");
		}
		// Only roleIndex 0 moves a button. A running move is stopped first so two coroutines never
		// drive the same button at once.
		if (roleIndex == 0) {
			if (moveButton != null)
				StopCoroutine (moveButton);
			moveButton = MoveButtonToPlayer (playerRoleButtons [roleIndex], player.GetComponent<PlayerClass> ().playerRoleButtonTransform.position);
			StartCoroutine (moveButton);
		}
	}

	/// <summary>  
	/// Method For Changing The Small Blind and Big Blinnd Player  
	/// </summary>
	IEnumerator MoveButtonToPlayer(GameObject button, Vector3 playerRoleButtonPosition){
		// Each frame Lerp covers a Time.deltaTime fraction of the remaining gap, so the button
		// slows as it nears. It is snapped into place once within 0.1 units.
		while(Vector3.Distance(playerRoleButtonPosition, button.transform.position) > 0.1f){
			button.transform.position = Vector3.Lerp(button.transform.position, playerRoleButtonPosition, Time.deltaTime);
			if(Vector3.Distance(playerRoleButtonPosition, button.transform.position) <= 0.1f){
				button.transform.position = playerRoleButtonPosition;
				yield break;
			}
			yield return null;
		}
	}
}
