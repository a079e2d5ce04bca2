/*
 * Runs a networked poker round over Photon. The master client collects "NotifyStatusToServer"
 * reports from the other clients and counts them in playerNotificationCounter. When the count
 * reaches the threshold from GetPlayerCounterToCheckWithNotificaion, it broadcasts the next step
 * by RPC. The steps follow each other: game start creates a pot and shuffles, shuffle receipt
 * starts dealing, card receipt broadcasts the phase, phase receipt starts a turn, and table reset
 * starts a new hand. Player actions arrive as PlayerHas* RPCs and end in PlayerTurnCompleted,
 * where the master chooses between passing the turn and changing phase.
 */
using System.Collections;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;


/// <summary>
/// Implements IPunObservable so the observing PhotonView can stream eCurrentState through
/// OnPhotonSerializeView.
/// </summary>
public class GameStateManager : MonoBehaviour ,IPunObservable {


    /// <summary>
    /// Assigned in Awake, so the most recently woken instance is the one every caller of
    /// GameStateManager.instance reaches.
    /// </summary>
    public static GameStateManager instance;

    /// <summary>
    /// In this class it changes only when OnPhotonSerializeView reads the stream.
    /// SendShowDownCommandToAll and SendGameDataToNewPlayer do nothing once it is GAME_OVER.
    /// </summary>
    public Utils.GameStateMachine eCurrentState = Utils.GameStateMachine.WAITING_FOR_OTHER_PLAYERS;

    public PhotonView thisPhotonView;
    /// <summary>
    /// In tournaments, resets near the end of the timer are ignored, and a lone remaining player
    /// shows winners instead of leaving the room.
    /// </summary>
    public bool isTournament;

    #region MONOBEHAVIOUR_FUNCTIONS

    void Awake() {
        instance = this;
        // Cached because every RPC in this class is sent through this view.
        thisPhotonView = GetComponent<PhotonView>();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The state travels as its enum member name. The reader parses it case-sensitively, so
        // both sides need identical member names, and an unknown name makes Enum.Parse throw.
        if (stream.isWriting)
        {
            stream.SendNext(eCurrentState.ToString());
        }
        else
        {
            var data = stream.ReceiveNext().ToString();
            eCurrentState = (Utils.GameStateMachine)System.Enum.Parse(typeof(Utils.GameStateMachine), data, false);
        }
    }

    #endregion

    #region NOTIFICATIONS_FROM_CLIENTS

    /// <summary>
    /// Shared by all the notification handlers. Each handler increments it and zeroes it once its
    /// threshold is met, so stages must not overlap, or their reports add into one count.
    /// </summary>
    public int playerNotificationCounter = 0;

    IEnumerator waitForAutoDistribute;
    /// <summary>
    /// Handles "game_start_evnt". Example: with three joined players and a master that has enough
    /// money, the threshold is 3 - 1 = 2, so the second report starts the hand.
    /// </summary>
    void GameStartNotifationReceived()
    {
        playerNotificationCounter++;

        // The joined-player count is read when each report arrives, so a join or leave mid-stage
        // moves the target.
        if (playerNotificationCounter >= GetPlayerCounterToCheckWithNotificaion(PlayerManager.Instance.GetAllJoinedPlayers().Count > 2))
        {
            playerNotificationCounter = 0;

            // Only the master client broadcasts the new pot through the server and then shuffles
            // locally.
            if (PlayerInfo.instance.thisPlayer.isMasterClient)
            {
                thisPhotonView.RPC("CreateANewPotForAllPlayer", PhotonTargets.AllViaServer);
                CardManager.Instance.ShuffleCards();
            }
        }
    }

    /// <summary>
    /// Delays the shuffle by three seconds when run as a coroutine.
    /// </summary>
    IEnumerator WaitAndShuffleCardsAfterSometime()
    {
        yield return new WaitForSeconds(3f);
        CardManager.Instance.ShuffleCards();
    }

    /// <summary>
    /// Handles "shuffle_cards_received_event" in two separate branches. With more than two joined
    /// players the helper sets the threshold. With exactly two, a fixed threshold applies. With
    /// fewer than two, the counter only grows.
    /// </summary>
    void ReceivedShuffledCardsNotificationReceived()
    {
        playerNotificationCounter++;
        Debug.LogError("playerNotificationCounter " + playerNotificationCounter);
        if (PlayerManager.Instance.GetAllJoinedPlayers().Count > 2)
        {
            int counter = GetPlayerCounterToCheckWithNotificaion(true);
            if (playerNotificationCounter >= counter)
            {
                playerNotificationCounter = 0;
                if (PlayerInfo.instance.isLeader)
                {
                    // Sent on CardManager's own PhotonView, so the RPC reaches a method on that
                    // object rather than on this component.
                    CardManager.Instance.gameObject.GetComponent<PhotonView>().RPC("StartDistributingCards", PhotonTargets.AllViaServer);
                }
            }
        }
        if (PlayerManager.Instance.GetAllJoinedPlayers().Count == 2)
        {
            int counter = GetPlayerCounterToCheckWithNotificaion(false);
            // The helper's result is overwritten, so in a two-player game the first report starts
            // dealing.
            counter = 1;
            if (playerNotificationCounter >= counter)
            {
                playerNotificationCounter = 0;
                if (PlayerInfo.instance.isLeader)
                {
                    CardManager.Instance.gameObject.GetComponent<PhotonView>().RPC("StartDistributingCards", PhotonTargets.AllViaServer);
                }
            }
        }

    }

    /// <summary>
    /// After ten seconds, zeroes the counter and sends StartDistributingCards no matter how many
    /// reports have arrived.
    /// </summary>
    IEnumerator WaitForAutoDistribute()
    {
        yield return new WaitForSeconds(10);
        playerNotificationCounter = 0;
        CardManager.Instance.gameObject.GetComponent<PhotonView>().RPC("StartDistributingCards", PhotonTargets.AllViaServer);
    }

    /// <summary>
    /// Handles "all_player_got_cards" with the same threshold scheme. Once the threshold is met,
    /// the leader broadcasts the current phase to everyone.
    /// </summary>
    void AllPlayersHaveGotCards()
    {
        playerNotificationCounter++;
        Debug.LogError("playerNotificationCounter " + playerNotificationCounter);
        if (PlayerManager.Instance.GetAllJoinedPlayers().Count > 2)
        {
            int counter = GetPlayerCounterToCheckWithNotificaion(true);
            if (playerNotificationCounter >= counter)
            {
                playerNotificationCounter = 0;
                if (PlayerInfo.instance.isLeader)
                {
                    SetCurrentPhaseForAllPlayer();
                }
            }
        }
        if (PlayerManager.Instance.GetAllJoinedPlayers().Count == 2)
        {
            int counter = GetPlayerCounterToCheckWithNotificaion(false);
            counter = 1;
            if (playerNotificationCounter >= counter)
            {
                playerNotificationCounter = 0;
                if (PlayerInfo.instance.isLeader)
                {
                    SetCurrentPhaseForAllPlayer();
                }
            }
        }

    }

    /// <summary>
    /// Handles the PREFLOP, FLOP, TURN and RIVER names that non-leaders echo back from
    /// SendReceiveCurrentPhase. Once the threshold is met, the master starts a turn with
    /// SwitchTurnCommand(true).
    /// </summary>
    void AllPlayersHaveSetPhase()
    {
        playerNotificationCounter++;
        Debug.LogError("playerNotificationCounter " + playerNotificationCounter);
        if (PlayerManager.Instance.GetAllJoinedPlayers().Count > 2)
        {
            int counter = GetPlayerCounterToCheckWithNotificaion(true);
            if (playerNotificationCounter >= counter)
            {
                playerNotificationCounter = 0;
                if (PlayerInfo.instance.thisPlayer.isMasterClient)
                {
                    SwitchTurnCommand(true);
                }
            }
        }
        if (PlayerManager.Instance.GetAllJoinedPlayers().Count== 2)
        {
            int counter = GetPlayerCounterToCheckWithNotificaion(false);
            // A threshold of zero always passes, so in a two-player game every phase report makes
            // the master issue SwitchTurnCommand(true).
            counter = 0;
            if (playerNotificationCounter >= counter)
            {
                playerNotificationCounter = 0;
                if (PlayerInfo.instance.thisPlayer.isMasterClient)
                {
                    SwitchTurnCommand(true);
                }
            }
        }
    }

    /// <summary>
    /// Handles "reset_table_event". Unlike the other handlers, the counter is zeroed only inside
    /// the master-client branch, and the two-player case uses the helper's value of 1 or 2.
    /// </summary>
    public void AllPlayersHaveResetTable()
    {
        // In a tournament with tournamentTime at 2 or less, the report is dropped before counting,
        // so no new hand is started.
        if (instance.isTournament && TournamentManager._instance.tournamentTimerController.tournamentTime <= 2)
        {
            return;
        }
        playerNotificationCounter++;
        Debug.LogError("playerNotificationCounter " + playerNotificationCounter);
        if (PlayerManager.Instance.GetAllJoinedPlayers().Count > 2)
        {
            int counter = GetPlayerCounterToCheckWithNotificaion(true);
            Debug.Log(PlayerManager.Instance.GetAllJoinedPlayers().Count);
            if (playerNotificationCounter >= counter)
            {
                if(PlayerInfo.instance.thisPlayer.isMasterClient)
                {
                    thisPhotonView.RPC("CreateANewPotForAllPlayer", PhotonTargets.AllViaServer);
                    CardManager.Instance.ShuffleCards();
                    playerNotificationCounter = 0;
                }
            }
        }
        if (PlayerManager.Instance.GetAllJoinedPlayers().Count == 2)
        {
            int counter = GetPlayerCounterToCheckWithNotificaion(false);
            if (playerNotificationCounter >= counter)
            {
                if (PlayerInfo.instance.thisPlayer.isMasterClient)
                {
                    thisPhotonView.RPC("CreateANewPotForAllPlayer", PhotonTargets.AllViaServer);
                    CardManager.Instance.ShuffleCards();
                    playerNotificationCounter = 0;
                }
            }
        }


    }


    /// <summary>
    /// Returns how many reports the receiver must collect. With more than two players it is the
    /// joined count, minus one for a master with enough money; five joined players give 4 or 5.
    /// With two players it is 1 or 2.
    /// </summary>
    public int GetPlayerCounterToCheckWithNotificaion(bool areMoreThanTwoPlayers)
    {
        if (areMoreThanTwoPlayers)
        {
            if (PlayerInfo.instance.thisPlayer.isMasterClient && PlayerInfo.instance.thisPlayer.isEnoughMoneyAvailable)
                return PlayerManager.Instance.GetAllJoinedPlayers().Count - 1;
            return PlayerManager.Instance.GetAllJoinedPlayers().Count;
        }
        else
        {
            if (PlayerInfo.instance.thisPlayer.isMasterClient && PlayerInfo.instance.thisPlayer.isEnoughMoneyAvailable)
                return 1;
            return 2;
        }
    }

    /// <summary>
    /// Shuffles after a two-second delay when run as a coroutine.
    /// </summary>
    IEnumerator WaitAndShuffleCard()
    {
        yield return new WaitForSeconds(2f);
        CardManager.Instance.ShuffleCards();
    }



    /// <summary>
    /// Only the leader sends the showdown command, and it goes through the server to all clients.
    /// </summary>
    public void AllPhaseCompleted()
    {
        if (PlayerInfo.instance.isLeader)
        {
            thisPhotonView.RPC("SendShowDownCommandToAll", PhotonTargets.AllViaServer);
        }
    }
    #endregion

    #region COMMANDS_SENT_TO_CLIENTS

    /// <summary>
    /// Sends the leader's phase name, plus a flag set when exactly one player has not folded.
    /// Receivers use that flag to skip the river reveal on a hand won by folds.
    /// </summary>
    public void SetCurrentPhaseForAllPlayer()
    {
        string phase = PhaseManager.Instance.ePhase.ToString();
        bool isAllFolded = false;
        if (PlayerManager.Instance.GetPlayerWithNoFold().Count == 1)
        {
            isAllFolded = true;
        }
        thisPhotonView.RPC("SendReceiveCurrentPhase", PhotonTargets.AllViaServer, phase,isAllFolded);
    }

    /// <summary>
    /// The turn number goes to all clients, but turnCount only to Others, because the sender
    /// already holds it. The 0.5 s delay before the start-turn RPC sends the number and count
    /// first.
    /// </summary>
    public void SwitchTurnCommand(bool active = false)
    {
        int ID = 0;
        
        ID = TurnManager.Instance.GetCurrentTurnPlayerID(active);
        
        thisPhotonView.RPC("SetCurrentTurnNumberForAll", PhotonTargets.AllViaServer, TurnManager.Instance.currentTurnNumber);
        thisPhotonView.RPC("SetTurnCountForAll", PhotonTargets.Others, TurnManager.Instance.turnCount);
        StartCoroutine(WaitAndSwitchTurn(ID));
    }

    IEnumerator WaitAndSwitchTurn(int ID)
    {
        yield return new WaitForSeconds(0.5f);
        thisPhotonView.RPC("SendStartTurnCommandToAll", PhotonTargets.AllViaServer, ID);
    }

    #endregion

    #region RPC_METHODS

    [PunRPC]
    public void NotifyStatusToServer(string eventName)
    {
        // Routes client reports by event name, and ignores names that match no case, such as an
        // echoed "END".
        switch (eventName)
        {
            case "game_start_evnt":
                GameStartNotifationReceived();
                break;

            case "shuffle_cards_received_event":
                ReceivedShuffledCardsNotificationReceived();

                break;

            case "all_player_got_cards":
                AllPlayersHaveGotCards();
                break;
            case "PREFLOP":
            case "FLOP":
            case "TURN":
            case "RIVER":
                AllPlayersHaveSetPhase();
                break;

            case "reset_table_event":
                AllPlayersHaveResetTable();
                break;
        }
    }
    /// <summary>
    /// Each client marks itself joined. Non-leaders then report "game_start_evnt" to the master
    /// client.
    /// </summary>
    [PunRPC]

    public void GameStarted()
    {
        PlayerInfo.instance.thisPlayer.isJoined = true;
        if (!PlayerInfo.instance.isLeader)
            thisPhotonView.RPC("NotifyStatusToServer", PhotonTargets.MasterClient, "game_start_evnt");
    }

    [PunRPC]
    public void CreateANewPotForAllPlayer()
    {
        PotManager.instance.CreateANewPot();
    }

    [PunRPC]
    public void SendReceiveCurrentPhase(string phase, bool isAllFolded)
    {
        Utils.Phase previousPhase = PhaseManager.Instance.ePhase;
        // Parsed ignoring case, unlike the state stream in OnPhotonSerializeView.
        PhaseManager.Instance.ePhase = (Utils.Phase)System.Enum.Parse(typeof(Utils.Phase), phase, true);

        // When a hand jumps to END from a phase other than RIVER while more than one player is
        // still in, the river reveal runs before OnPhaseChange.
        if (PhaseManager.Instance.ePhase == Utils.Phase.END && previousPhase != Utils.Phase.RIVER && !isAllFolded)
        {
            CardManager.Instance.PerformCommunityCardShow("River");
        }
        PhaseManager.Instance.OnPhaseChange(false);

        // Non-leaders echo the phase name back to the master, which counts it in
        // AllPlayersHaveSetPhase.
        if (!PlayerInfo.instance.isLeader)
            thisPhotonView.RPC("NotifyStatusToServer", PhotonTargets.MasterClient, phase);
    }

    [PunRPC]
    public IEnumerator ClientJoined(string playerName)
    {
        // Defers the rest by one frame when run as a coroutine, then sends the host's prep and
        // game times to the other clients.
        yield return null;
        TournamentManager._instance.OnClientJoin(playerName);
        thisPhotonView.RPC("GetTournamentPrepTimeNew", PhotonTargets.Others, TournamentManager._instance.tournamentTimerController.tournamentPrepTime,
            TournamentManager._instance.tournamentTimerController.tournamentTime);
    }

    [PunRPC]
    void GetTournamentPrepTimeNew(float prepTime, float gameTime)
    {
        TournamentManager._instance.OnJoinedTournament(prepTime, gameTime);
    }

    [PunRPC]
    public void SendStartTurnCommandToAll(int ID)
    {
        Debug.LogError("SendStartTurnCommandToAll " + ID);
        // The client is treated as alone if it is the only one in the room or at most one joined
        // player remains. Outside tournaments it leaves after two seconds. In a tournament past
        // its prep time, with the main menu hidden, the timer is zeroed and winners are shown.
        if (PhotonNetwork.playerList.Length == 1 || PlayerManager.Instance.GetAllJoinedPlayers().Count <= 1)
        {
            if(instance.isTournament==false)
            {
                StartCoroutine(CheckForEnd());
            }

            else if(TournamentManager._instance.tournamentTimerController.tournamentPrepTime <= 0 && !UIManager.Instance.mainMenuPanel.activeSelf)
            {
                TournamentManager._instance.tournamentTimerController.tournamentTime = 0;
                TableManager.Instace.ShowWinners(PlayerManager.Instance.GetWinnerAndLooserList());
            }
            
            return;
        }

        // Otherwise every client starts the same turn locally.
        TurnManager.Instance.StartTurn(ID);
    }

    IEnumerator CheckForEnd()
    {
        yield return new WaitForSeconds(2f);

        // Stops if this client's player has become null during the two-second wait.
        if (PlayerInfo.instance.thisPlayer == null)
        {
            yield break;
        }
        AlertManager._instance.ShowError("All Players Leaves the game.");
        UIManager.Instance.LeaveRoom();
    }

    [PunRPC]
    public void SetCurrentTurnNumberForAll(int turnNumber)
    {
        TurnManager.Instance.SetCurrentTurn(turnNumber);
    }

    [PunRPC]
    public void SetTurnCountForAll(int turnCount)
    {
        TurnManager.Instance.SetTurnCount(turnCount);
    }

    [PunRPC]
    public void PlayerTurnCompleted(int ID)
    {
        // Reached both as an RPC and directly from CommonStepsOnActionPerformed. The 0.5 s delay
        // lets the action's own state changes land before the fold and all-in counts are read.
        StartCoroutine(WaitAndExecuteTurnCompleted(ID));

    }

    IEnumerator WaitAndExecuteTurnCompleted(int ID)
    {
        yield return new WaitForSeconds(0.5f);

        PlayerManager.Instance.GetPlayerByID(ID, "SequenceID").GetComponent<PlayerTimer>().EndTimer();

        // Every client stops the acting player's timer, but only the master decides what happens
        // next.
        if (PlayerInfo.instance.thisPlayer.isMasterClient)
        {
            bool hasPhaseChanged = TurnManager.Instance.CheckForPhaseChange();
            // When one player is active and one is unfolded, turnCount is zeroed and a phase
            // change is forced.
            if (PlayerManager.Instance.GetActivePlayer().Count == 1 && PlayerManager.Instance.GetPlayerWithNoFold().Count == 1)
            {
                TurnManager.Instance.turnCount = 0;
                hasPhaseChanged = true;
            }
            if (hasPhaseChanged)
            {
                PlayerInfo.instance.thisPlayer.isTurnCompleted = false;
                // The master clears its own flag directly and asks the other clients to reset
                // through PlayerManager's ResetTurn RPC.
                PlayerManager.Instance.photonView.RPC("ResetTurn", PhotonTargets.Others);

                // If every remaining player is all-in, the phase jumps to END. With one active
                // player but several unfolded, END is set only if that player's table chips
                // already cover the highest bet. Example: 200 on the table against a highest bet
                // of 200 gives END. Otherwise the phase is left as it is and rebroadcast.
                if (PlayerManager.Instance.GetPlayerWithNoAllIn().Count != 0)
                {
                    if (PlayerManager.Instance.GetActivePlayer().Count == 1 && PlayerManager.Instance.GetPlayerWithNoFold().Count > 1)
                    {
                        GameObject player = PlayerManager.Instance.GetActivePlayer()[0];
                        if (player.GetComponent<InGameChipManager>().currentChipsCountOnTable >= OnBoardGameManager.Instance.highestBetAmount)
                        {
                            PhaseManager.Instance.ePhase = Utils.Phase.END;
                        }
                    }
                    else if (PlayerManager.Instance.GetActivePlayer().Count == 1 && PlayerManager.Instance.GetPlayerWithNoFold().Count == 1)
                    {
                        PhaseManager.Instance.ePhase = Utils.Phase.END;
                    }
                    else
                    {
                        PhaseManager.Instance.ChangePhase();
                    }
                }
                else
                {
                    PhaseManager.Instance.ePhase = Utils.Phase.END;
                }

                // Broadcasts whatever phase the checks above left set.
                SetCurrentPhaseForAllPlayer();
            }
            else
            {
                SwitchTurnCommand();
            }

        }
    }

    [PunRPC]
    public void PlayerHasChecked(int ID)
    {
        CommonStepsOnActionPerformed(ID, "Check");
    }

    [PunRPC]
    public void PlayerHasFolded(int ID)
    {
        CommonStepsOnActionPerformed(ID, "Fold");
        // Set after CommonStepsOnActionPerformed, which only starts the delayed coroutine, so the
        // fold is recorded before the turn-completion checks run.
        PlayerManager.Instance.GetPlayerByID(ID, "SequenceID").GetComponent<ActionManager>().hasFolded = true;

        PlayerManager.Instance.GetPlayerByID(ID, "SequenceID").GetComponent<PlayerClass>().ReturnCardToDealer();
    }

    [PunRPC]
    public void PlayerHasCalled(int ID, int callAmount)
    {
        PlayerManager.Instance.GetPlayerByID(ID, "SequenceID").GetComponent<InGameChipManager>().BetChipsOnTable(callAmount, ID);
        CommonStepsOnActionPerformed(ID, "Call");
    }

    [PunRPC]
    public void PlayerHasRaised(int ID, string raiseType, int raiseAmount)
    {
        GameObject player = PlayerManager.Instance.GetPlayerByID(ID, "SequenceID");
        if (player == null)
        {
            Debug.LogError("NullReference Arised in player raised");
            return;
        }
        // The all-in flag and the chips must be set before CommonStepsOnActionPerformed, so the
        // delayed checks see them.
        if(raiseType == "All In")
        {
            player.GetComponent<ActionManager>().hasDoneAllIn = true;
        }
        player.GetComponent<InGameChipManager>().BetChipsOnTable(raiseAmount, ID);
        OnBoardGameManager.Instance.ChangeBetStatus();
        CommonStepsOnActionPerformed(ID, raiseType);
    }

    void CommonStepsOnActionPerformed(int ID = -1, string action = "")
    {
        // Blind actions show no label over the player. A default ID of -1 skips turn completion.
        if (action != "SBlind" && action != "BBlind")
            PlayerManager.Instance.GetPlayerByID(ID, "SequenceID").GetComponent<ActionManager>().ShowCommand(action);

        if (ID != -1)
        {
            PlayerTurnCompleted(ID);
        }
        // Always disables this client's command buttons after any action.
        PlayerInfo.instance.thisPlayer.GetComponent<ActionManager>().ManageCommandButtonStatus(false);
    }

    [PunRPC]
    void SetButton()
    {
        if (PlayerInfo.instance.IsMyTurn)
        {
            PlayerInfo.instance.thisPlayer.GetComponent<ActionManager>().ManageCommandButtonStatus(false);
        }
    }

    [PunRPC]
    void SetBettingAmount(int bettingAmount)
    {
        // The message shows the amount as small blind and its double as big blind; 50 gives
        // "Blinds are now 50/100". It is shown only after prep time.
        TournamentManager._instance.tournamentBetAmount = bettingAmount;
        if (PlayerInfo.instance.thisPlayer != null)
        {
            if (TournamentManager._instance.tournamentTimerController.tournamentPrepTime <= 0)
            {
                UIManager.Instance.ShowMessage("Blinds are now " + bettingAmount + "/" + bettingAmount * 2);
            }
        }
        if (PlayerInfo.instance.thisPlayer != null)
        {
            // If it is this player's turn and the raise button reads "BET", RaiseAmount is called
            // again with the new amount.
            if (PlayerInfo.instance.IsMyTurn && GameplayUI.instance.raiseButtonCommandText.text == "BET")
            {
                PlayerInfo.instance.thisPlayer.GetComponent<PlayerActionManager>().RaiseAmount();
            }
        }
    }

    [PunRPC]
    private void SetStartTurnNumber(int turnNo)
    {
        TurnManager.Instance.startTurnNumber = turnNo;
    }

    [PunRPC]
    public void SendShowDownCommandToAll()
    {
        if (eCurrentState == Utils.GameStateMachine.GAME_OVER)
        {
            return;
        }
        // Cards are shown (true) unless exactly one unfolded player remains.
        if (PlayerManager.Instance.GetPlayerWithNoFold().Count == 1)
        {
            CardManager.Instance.ShowDown(false);
        }
        else
        {
            CardManager.Instance.ShowDown(true);
        }
    }
    [PunRPC]
    public void ShowOrHide(bool show)
    {
        CardManager.Instance.ShowDown(show);
        FindObjectOfType<GameplayUI>().HidePopUp("ShowOrHideCard");
    }

    #region GAME_DATA_SYNCHRONISE

    [PunRPC]
    public void RequestGameDataFromServer(Hashtable newPlayerData)
    {
        // Key 1 must hold the joiner's ID as an int, or the cast throws. The reply goes to All,
        // and each client filters it in SendGameDataToNewPlayer.
        int _newPlayerID = (int)newPlayerData[1];
        Debug.Log(_newPlayerID);
        Hashtable playerData = InGamePlayerData.Instance.GetAllPlayersData(_newPlayerID);
        thisPhotonView.RPC("SendGameDataToNewPlayer", PhotonTargets.All, _newPlayerID, playerData, InGamePlayerData.Instance.GetCommunityCards(),
            InGamePlayerData.Instance.GetCurrentPhase());
    }

    [PunRPC]
    public IEnumerator SendGameDataToNewPlayer(int newPlayerID, Hashtable playerData, Hashtable communityCardsData, string currentPhase)
    {
        // Only the joiner applies the data, and only while the game is not over.
        if(PlayerInfo.instance.thisPlayer.SequenceID == newPlayerID && instance.eCurrentState!=Utils.GameStateMachine.GAME_OVER)
        {
            InGamePlayerData.Instance.InitializeGameData(playerData, communityCardsData, currentPhase);
        }
        yield return null;
    }

    #endregion


    [PunRPC]
    public void NewMasterClientAssigned(int masterClientID)
    {
        // Null backup entries are logged and skipped. Every other entry gets the new master ID.
        for (int i = 0; i < PlayerManager.Instance.AllPlayersBackup.Count; i++)
        {
            if (PlayerManager.Instance.AllPlayersBackup[i] != null)
                PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>().masterClientID = masterClientID;
            else
            {
                Debug.LogError("NewMasterClientAssignedError");
            }
        }
    }
    #endregion
}
