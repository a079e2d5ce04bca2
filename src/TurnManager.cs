/*
 * Chooses whose turn it is and shows it. Turns are indices into PlayerManager's list of joined
 * players. GetCurrentTurnPlayerID either picks the opening seat from the blinds or steps to the
 * next index, and returns that seat's sequence ID. StartTurn and SwitchPlayersTurn use that ID to
 * light up the matching seat and enable the local buttons, and CheckForPhaseChange decides when a
 * betting round is over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TurnManager : MonoBehaviour
{
    public static TurnManager Instance;

    public int turnCount;    // requied for iterating through the playerlist
    public int currentTurnNumber;
    public int startTurnNumber;
    public bool isOneRoundCompleted;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Setting the property on the master client also sends SetStartTurnNumber to the other
    /// clients, buffered for late joiners. Writing startTurnNumber directly skips that RPC.
    /// </summary>
    public int StartTurnNumber
    {
        get
        {
            return startTurnNumber;
        }
        set
        {
            startTurnNumber = value;
            if (PhotonNetwork.isMasterClient)
                GameStateManager.instance.thisPhotonView.RPC("SetStartTurnNumber", PhotonTargets.OthersBuffered, StartTurnNumber);
        }
    }

    public int GetCurrentTurnPlayerID(bool isStartID)
    {
        Debug.Log("Get Current Turn ID Called" + isStartID);

        List<GameObject> players = PlayerManager.Instance.GetAllJoinedPlayers();

        if (isStartID)
        {
            for (int i = 0; i < players.Count; i++)
            {
                // With three or more players, the small blind opens.
                if (players.Count > 2 && players[i].GetComponent<PlayerClass>().pRole == Utils.PlayerRole.SMALL_BLIND)
                {
                    StartTurnNumber = i;                // Start Turn Number is the Small blind
                    currentTurnNumber = StartTurnNumber;

                    break;
                }
                else if (players.Count == 2 && players[i].GetComponent<PlayerClass>().pRole == Utils.PlayerRole.DEALER)
                {
                    // Heads-up, the dealer opens preflop and the other seat opens later streets:
                    // with the dealer at index 1 of 2, later streets wrap to index 0. This branch
                    // writes the backing field, so no RPC is sent for it.
                    if (PhaseManager.Instance.ePhase != Utils.Phase.PREFLOP)
                    {
                        startTurnNumber = i + 1;
                        if (StartTurnNumber >= players.Count)
                        {
                            startTurnNumber = 0;
                        }
                    }
                    else
                    {
                        StartTurnNumber = i;
                    }
                    currentTurnNumber = StartTurnNumber;

                    break;
                }
            }
            Debug.Log("Start Turn Number = " + currentTurnNumber);
        }
        else
        {
            Debug.Log("ingame turn change - Before" + currentTurnNumber);

            // Moves one index forward and wraps: with 4 players, index 3 goes back to 0.
            currentTurnNumber++;

            if (currentTurnNumber >= players.Count)        // ensuring that the the Turn Number resets when it goes beyond the number of players
            {
                currentTurnNumber = 0;
            }
        }

        // If no seat matched in the start case, currentTurnNumber keeps its previous value.
        return players[currentTurnNumber].GetComponent<PlayerClass>().SequenceID;

    }

    /// <summary>
    /// Switches the turn only when ID belongs to a joined seat; an unknown ID changes nothing.
    /// </summary>
    public void StartTurn(int ID)
    {
        List<GameObject> players = PlayerManager.Instance.GetAllJoinedPlayers();

        bool foundPlayer = false;
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].GetComponent<PlayerClass>().SequenceID == ID)
            {
                SwitchPlayersTurn(ID);
                foundPlayer = true;
                break;
            }
        }

    }

    public void SetCurrentTurn(int turnNumber)
    {
        currentTurnNumber = turnNumber;
    }

    public void SetTurnCount(int count)
    {

        turnCount = count;
    }


    public void SwitchPlayersTurn(int ID)
    {

        // Buttons are enabled here only for the local seat; this method does not disable them when
        // another seat takes the turn.
        if (ID == PlayerInfo.instance.thisPlayer.SequenceID)
        {
            PlayerInfo.instance.IsMyTurn = true;
            GameplayUI.instance.SetActionButtonInteactive(true);
        }
        else
        {
            PlayerInfo.instance.IsMyTurn = false;
        }

        List<GameObject> allPlayers = PlayerManager.Instance.GetAllJoinedPlayers();
        for (int i = 0; i < allPlayers.Count; i++)
        {
            if (allPlayers[i].GetComponent<PlayerClass>().SequenceID == ID)
            {

                allPlayers[i].GetComponent<PlayerTurn>().ActivateTurn(true);
            }
            else
            {
                allPlayers[i].GetComponent<PlayerTurn>().ActivateTurn(false);
            }
        }

        // isAutomaticCallDone is cleared before AutomaticCall, so each of the local player's turns
        // starts with it unset.
        if (PlayerInfo.instance.IsMyTurn)
        {
            PlayerInfo.instance.isAutomaticCallDone = false;
            PlayerInfo.instance.thisPlayer.GetComponent<PlayerActionManager>().AutomaticCall();
        }
    }

    /// <summary>
    /// Returns true when every active player has finished their turn and either all bets are equal
    /// or no player is left without an all-in. An empty active list passes the first test.
    /// </summary>
    public bool CheckForPhaseChange()
    {

        List<GameObject> activePlayers = new List<GameObject>();
        activePlayers = PlayerManager.Instance.GetActivePlayer();

        bool isChangePhase = true;
        bool status = false;

        // check if all the active players has completed their turn
        for (int i = 0; i < activePlayers.Count; i++)
        {
            if (!activePlayers[i].GetComponent<PlayerClass>().isTurnCompleted)
            {
                isChangePhase = false;
                break;
            }
        }

        if (isChangePhase)
        {
            if (PlayerManager.Instance.GetPlayerWithNoAllIn().Count != 0)
            {
                if (OnBoardGameManager.Instance.CheckIfAllBetAmountEqual())
                {
                    status = true;
                }
            }
            else
            {
                status = true;
            }
        }

        return status;
    }

    /// <summary>
    /// Resets the index to 0 and turns off every seat's turn indicator; StartTurnNumber is left
    /// unchanged.
    /// </summary>
    public void ResetTurn()
    {
        currentTurnNumber = 0;

        List<GameObject> allPlayers = PlayerManager.Instance.GetAllJoinedPlayers();
        for (int i = 0; i < allPlayers.Count; i++)
        {
            allPlayers[i].GetComponent<PlayerTurn>().ActivateTurn(false);
        }
    }
}
