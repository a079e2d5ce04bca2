/*
 * Tracks the betting phase of a hand as a single-instance component, moving it PREFLOP → FLOP →
 * TURN → RIVER → END in ChangePhase and acting on the new value in OnPhaseChange. For each phase
 * after PREFLOP, OnPhaseChange first closes the betting round through PerformPhaseChangedSteps.
 * That step clears blind flags, moves table chips into the pot and resets board bet state. It then
 * asks CardManager to reveal community cards or, at END, tells GameStateManager that all phases
 * are done. OnPhaseChange reads ePhase, so ChangePhase must run before it; ResetPhase puts the
 * phase back to PREFLOP for the next hand.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PhaseManager : MonoBehaviour {


	public static PhaseManager Instance;

	/// <summary>
	/// Current phase, starting at PREFLOP; ChangePhase and ResetPhase are the only writers in this
	/// class.
	/// </summary>
	public Utils.Phase ePhase = Utils.Phase.PREFLOP;

	private void Awake () {
		Instance = this;
	}

	/// <summary>  
	/// Resetting All phase as a PREFLOP.  
	/// </summary>  
	public void ResetPhase () {
		ePhase = Utils.Phase.PREFLOP;
	}

	/// <summary>  
	/// Changing the Current phase.  
	/// </summary>  
	public void ChangePhase () {
		// END has no case, so calling this again at END leaves the phase unchanged; nothing here
		// wraps back to PREFLOP.
		switch(ePhase){
			case Utils.Phase.PREFLOP : ePhase = Utils.Phase.FLOP; break;

			case Utils.Phase.FLOP : ePhase = Utils.Phase.TURN; break;

			case Utils.Phase.TURN : ePhase = Utils.Phase.RIVER; break;

			case Utils.Phase.RIVER : ePhase = Utils.Phase.END; break;
		}
	}

	/// <summary>  
	/// Triggering Action When Phase Is Changed.  
	/// </summary>  
	public void OnPhaseChange (bool newPlayer = false) {
		switch(ePhase){
			case Utils.Phase.PREFLOP : break;

			case Utils.Phase.FLOP :
				// When newPlayer is true, pot and bet state are left as they are and only the card
				// reveal or end notice runs.
				if (!newPlayer) {
					PerformPhaseChangedSteps ();
				}
				CardManager.Instance.PerformCommunityCardShow ("Flop");
			break;

			case Utils.Phase.TURN :
				if (!newPlayer) {
					PerformPhaseChangedSteps ();
				}
				CardManager.Instance.PerformCommunityCardShow ("Turn");
			break;

			case Utils.Phase.RIVER :
				if (!newPlayer) {
					PerformPhaseChangedSteps ();
				}
				CardManager.Instance.PerformCommunityCardShow ("River");
			break;

			case Utils.Phase.END :
				if (!newPlayer) {
					PerformPhaseChangedSteps ();
				}
				GameStateManager.instance.AllPhaseCompleted();
			break;
		}
	}

	/// <summary>  
	/// Performing All Necessary Task When Phase Is Changed.  
	/// </summary>  
	public void PerformPhaseChangedSteps () {
		foreach(GameObject p in PlayerManager.Instance.AllPlayers) {
			p.GetComponent<ActionManager> ().hasBetSmallBlind = false;
			p.GetComponent<ActionManager> ().hasRaisedBigBlind = false;
		}
		PotManager.instance.PutAllChipsInPot ();
		// Cleared so the next phase starts a fresh betting round with no bet recorded on the
		// board.
		OnBoardGameManager.Instance.anyBetInThisRoundYet = false; // Very Important !!
		OnBoardGameManager.Instance.ResetOnBoardBetAmount ();

		OnBoardGameManager.Instance.lastCallByPlayer = string.Empty;

		if (PlayerInfo.instance.thisPlayer != null) {

			PlayerInfo.instance.thisPlayer.GetComponent<ActionManager> ().ManageCommandButtonStatus (true);
		}
		// Both coroutines wait 0.5 seconds before hiding, and they walk AllPlayersBackup with null
		// checks rather than AllPlayers.
		StartCoroutine (HideActionMessageBoxForAll ());
		StartCoroutine (HideBetAmountHolderOnTable ());
	}

	/// <summary>  
	/// Hiding The Chips On Board Action Holder For All Players.  
	/// </summary>  
	IEnumerator HideActionMessageBoxForAll () {
		yield return new WaitForSeconds(0.5f);
		for(int i = 0; i < PlayerManager.Instance.AllPlayersBackup.Count; i++) {
			if (PlayerManager.Instance.AllPlayersBackup[i] != null) {
				PlayerManager.Instance.AllPlayersBackup[i].GetComponent<ActionManager> ().HideCommand ();
			}
		}
	}

	/// <summary>  
	/// Hiding The Chips On Table Action Holder For All Players.  
	/// </summary>  
	IEnumerator HideBetAmountHolderOnTable () {
		yield return new WaitForSeconds(0.5f);
		foreach(GameObject p in PlayerManager.Instance.AllPlayersBackup) {
			if (p != null) {
				p.GetComponent<InGameChipManager> ().ChangeOnTableChipsHolderActiveStatus (false);
			}
		}
	}
}
