/*
 * Tracks this player's turn flag and starts its PlayerTimer when turned on.
 */
using UnityEngine;

public class PlayerTurn : MonoBehaviour {

	public bool isMyTurn;
	public void ActivateTurn(bool status)
	{
		if (status)
		{
			isMyTurn = true;
			GetComponent<PlayerTimer>().StartTimer();
		}
		else
		{
			isMyTurn = false;
		}
	}
}
