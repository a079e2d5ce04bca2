/*
 * Connects a Unity client to the Photon master server and gets it into poker rooms. The room is
 * found by a random join on a buy-in property, by creating a room when that fails, or by name once
 * the master connection is ready. Update keeps the connection alive by cancelling any attempt that
 * has not succeeded after ten seconds and trying again. Each room request that PUN accepts
 * restarts one watchdog coroutine, which gives up when the loading panel stays open too long or
 * the network drops. PUN callbacks then set up tournament or cash-game state on entry, repair
 * seats and turns when players leave, react to master client changes, and reset table, pot, chat
 * and UI state on leaving, all through shared singleton managers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// this component is responsible for establishing a connection and getting into a room.
public class ConnectAndJoinRandom : Photon.MonoBehaviour
{
    /// <summary>
    /// Seconds spent disconnected since the last reset. It is zeroed after each ten-second cycle in
    /// Update and again in OnConnectedToMaster.
    /// </summary>
    private float connectTimer = 0f;
    /// <summary>
    /// The running watchdog iterator, kept so CheckForTimeOut can stop it before starting a new
    /// one.
    /// </summary>
    private IEnumerator checkForTimeOut;

    /// <summary>
    /// When false, Update never calls ConnectUsingSettings. The ten-second timer still runs,
    /// though, and still calls Disconnect.
    /// </summary>
    public bool AutoConnect = true;
    /// <summary>
    /// Combined with the active scene's build index to form the game version string. Photon only
    /// matches clients that use the same version.
    /// </summary>
    public byte Version = 1;

    // We want to connect in the first Update() call. Singals when to do that.
    private bool ConnectInUpdate = true;

    public virtual void Start()
    {
        PhotonNetwork.autoJoinLobby = false;    // we join randomly, so there is no need to join a lobby to get the list of rooms.
    }

    public virtual void Update()
    {
        // The flag is cleared before connecting because connected stays false until the handshake
        // completes. Without that, every frame would start another connection attempt.
        if (ConnectInUpdate && AutoConnect && !PhotonNetwork.connected)
        {
            Debug.Log("Update() was called by Unity. Scene is loaded. Let's connect to the Photon Master Server. Calling: PhotonNetwork.ConnectUsingSettings();");

            ConnectInUpdate = false;
            // For example, Version 1 in scene build index 2 gives the version string "1.2".
            PhotonNetwork.ConnectUsingSettings(Version + "." + SceneManagerHelper.ActiveSceneBuildIndex);
        }

        // This branch runs on every disconnected frame, including while a connection attempt is
        // still pending, so the server-initialized flag stays false until OnConnectedToMaster sets
        // it.
        if (!PhotonNetwork.connected)
        {
            UIManager.Instance.isServerInitialized = false;

            // The timer is reset before the checks below. If the loading panel is showing over a
            // hidden login panel and there is no network, the early return skips re-arming
            // ConnectInUpdate, so no reconnect is tried in that cycle.
            if (connectTimer >= 10f)
            {
                connectTimer = 0f;
                if (UIManager.Instance.loadingPanel.activeSelf && !UIManager.Instance.loginPanel.activeSelf)
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        AlertManager._instance.ShowError("Please check your internet connection!");
                        UIManager.Instance.loadingPanel.gameObject.SetActive(false);
                        return;
                    }
                }

                // The stalled attempt is dropped and the flag is re-armed, so the next Update
                // starts a fresh ConnectUsingSettings call.
                PhotonNetwork.Disconnect();
                ConnectInUpdate = true;
            }
            else
            {
                // At 60 frames per second, about 600 frames pass before the ten-second threshold
                // is reached.
                connectTimer = connectTimer + Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Polls once per second for as long as the loading panel is active. The coroutine ends quietly
    /// as soon as something hides the panel, for example OnJoinedRoom. After 60 polls, roughly a
    /// minute, it reports a timeout and hides the panel. StopAllCoroutines then halts every
    /// coroutine running on this component, not just this one. A lost network connection also ends
    /// it with an error.
    /// </summary>
    IEnumerator CheckForTimeOutCorutine()
    {
        int secCounter = 0;
        while (UIManager.Instance.loadingPanel.activeSelf)
        {
            yield return new WaitForSeconds(1);
            secCounter++;
            if (secCounter >= 60)
            {
                AlertManager._instance.ShowError("Operation Time Out!");
                UIManager.Instance.loadingPanel.SetActive(false);
                this.StopAllCoroutines();
                yield break;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                AlertManager._instance.ShowError("Please check your internet connection!");
                UIManager.Instance.loadingPanel.gameObject.SetActive(false);
                yield break;
            }
        }
    }

    /// <summary>
    /// Stops any earlier watchdog so that overlapping requests don't run two timers. It then always
    /// builds a new iterator, because a C# iterator that has finished or been stopped cannot be
    /// rewound to its start.
    /// </summary>
    public void CheckForTimeOut()
    {
        if (checkForTimeOut == null)
        {
            checkForTimeOut = CheckForTimeOutCorutine();
        }
        else
        {
            StopCoroutine(checkForTimeOut);
            checkForTimeOut = CheckForTimeOutCorutine();
        }

        StartCoroutine(checkForTimeOut);
    }

    /// <summary>
    /// The wait condition is tested before the first delay, so a client that is already ready on
    /// the master server creates the room at once. Otherwise it checks once a second for up to 30
    /// seconds and bails out with an error on timeout or lost network. The watchdog starts only
    /// when CreateRoom reports that the request was sent.
    /// </summary>
    public IEnumerator WaitForCreate(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
    {
        int secCounter = 0;
        bool isBreak = false;
        while (PhotonNetwork.networkingPeer.Server != ServerConnection.MasterServer || !PhotonNetwork.connectedAndReady)
        {
            yield return new WaitForSeconds(1);
            secCounter++;
            if (secCounter >= 30)
            {
                AlertManager._instance.ShowError("Operation Time Out!");
                UIManager.Instance.loadingPanel.SetActive(false);
                isBreak = true;
                yield break;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                AlertManager._instance.ShowError("Please check your internet connection!");
                UIManager.Instance.loadingPanel.gameObject.SetActive(false);
                isBreak = true;
                yield break;
            }
        }

        if (!isBreak)
        {
            if (PhotonNetwork.CreateRoom(roomName, roomOptions, typedLobby, expectedUsers))
            {
                CheckForTimeOut();
            }
        }
    }

    /// <summary>
    /// Follows the same wait-then-request pattern as WaitForCreate, but issues a filtered random
    /// join instead. expectedUsers may be left null.
    /// </summary>
    public IEnumerator WaitForRandomJoin(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter, string[] expectedUsers = null)
    {
        int secCounter = 0;
        bool isBreak = false;
        while (PhotonNetwork.networkingPeer.Server != ServerConnection.MasterServer || !PhotonNetwork.connectedAndReady)
        {
            yield return new WaitForSeconds(1);
            secCounter++;

            if (secCounter >= 30)
            {
                AlertManager._instance.ShowError("Operation Time Out!");
                UIManager.Instance.loadingPanel.SetActive(false);
                isBreak = true;
                yield break;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                AlertManager._instance.ShowError("Please check your internet connection!");
                UIManager.Instance.loadingPanel.gameObject.SetActive(false);
                isBreak = true;
                yield break;
            }
        }

        if (!isBreak)
        {
            if (PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, matchingType, typedLobby, sqlLobbyFilter, expectedUsers))
            {
                CheckForTimeOut();
            }
        }
    }

    /// <summary>
    /// Follows the same wait-then-request pattern again, joining a named room.
    /// </summary>
    public IEnumerator WaitForJoin(string roomName, string[] expectedUsers)
    {
        int secCounter = 0;
        bool isBreak = false;
        while (PhotonNetwork.networkingPeer.Server != ServerConnection.MasterServer || !PhotonNetwork.connectedAndReady)
        {
            yield return new WaitForSeconds(1);
            secCounter++;
            if (secCounter >= 30)
            {
                AlertManager._instance.ShowError("Operation Time Out!");
                UIManager.Instance.loadingPanel.SetActive(false);
                isBreak = true;
                yield break;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                AlertManager._instance.ShowError("Please check your internet connection!");
                UIManager.Instance.loadingPanel.gameObject.SetActive(false);
                isBreak = true;
                yield break;
            }
        }
        if (!isBreak)
        {
            if (PhotonNetwork.JoinRoom(roomName, expectedUsers))
            {
                CheckForTimeOut();
            }
        }
    }

    /// <summary>Called when client secured the connection to MasterServer.</summary>
    /// <remarks>At this point a client can do matchmaking or join a lobby, depending on the set AutoJoinLobby.</remarks>
    public virtual void OnConnectedToMaster()
    {
        // Resetting the timer gives the next disconnect a full ten seconds before a reconnect.
        // This callback makes no room request of its own.
        connectTimer = 0f;
        UIManager.Instance.isServerInitialized = true;
        Debug.Log("OnConnectedToMaster() was called by PUN. Now this client is connected and could join a room. Calling: PhotonNetwork.JoinRandomRoom();");
    }

    /// <summary>Called after the client joined the lobby or got an update while being lobby member.</summary>
    /// <remarks>When PUN property AutoJoinLobby is false, this is not called for a new client but for old clients who connected before the var was changed. You could set your own bool value to know you are in a lobby.</remarks>
    public virtual void OnJoinedLobby()
    {
        Debug.Log("OnJoinedLobby(). This client is connected and does get a room-list, which gets stored as PhotonNetwork.GetRoomList(). This script now calls: PhotonNetwork.JoinRandomRoom();");
    }

    /// <summary>
    /// Called when JoinRandom failed. Creates a new room for the current buy-in amount.
    /// </summary>
    public virtual void OnPhotonRandomJoinFailed()
    {
        // The room stores a property keyed by the buy-in, for example "autoRandom500" with value
        // 1. That key is also listed for the lobby, because random-join filters such as the one in
        // JoinOrCreateRoom can only match lobby-visible properties.
        Debug.Log("OnPhotonRandomJoinFailed() was called by PUN. No random room available, so we create one. Calling: PhotonNetwork.CreateRoom(null, new RoomOptions() {maxPlayers = 4}, null);");


        RoomOptions _roomOptions = new RoomOptions()
        {
            MaxPlayers = Utils.MAX_CHAIR,
            IsVisible = true,
            IsOpen = true,
            CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "autoRandom" + PlayerManager.Instance.buyInAmount, 1 } },
            CustomRoomPropertiesForLobby = new string[] { "autoRandom" + PlayerManager.Instance.buyInAmount }
        };
        // If the create request is not sent, the loading panel is hidden right away; otherwise the
        // watchdog guards the wait.
        if (PhotonNetwork.CreateRoom("ChipInPoker" + System.DateTime.Now.ToString(), _roomOptions, null))
        {
            UIManager.Instance.connectAndJoinRandom.CheckForTimeOut();
        }
        else
        {
            UIManager.Instance.loadingPanel.SetActive(false);
        }
    }



    public virtual void OnPhotonCreateRoomFailed()
    {
        Debug.LogError("Error !");
        // Hiding the panel also lets any running watchdog end at its next poll.
        UIManager.Instance.loadingPanel.SetActive(false);
    }

    /// <summary>Called after disconnection from the Photon server.</summary>
    public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        // Only logs the cause. Reconnecting is left to the ten-second cycle in Update.
        Debug.LogError("Cause: " + cause);
    }

    /// <summary>Called when entering a room (by creating or joining it). Called on all clients (including the Master Client).</summary>
    /// <remarks>
    /// This method is commonly used to instantiate player characters.
    /// If a match has to be started "actively", you can instantiate a special prefab (e.g. a "Spectator" object or "Match Manager" and call RPCs/PhotonNetwork.Instantiate then.
    ///
    /// When this is called, you can usually already access the existing players in the room via PhotonNetwork.playerList.
    /// Also, all custom properties should be already available as Room.customProperties. Check Room..PlayerCount to find out if
    /// enough players are in the room to start playing.
    /// </remarks>
    public void OnJoinedRoom()
    {
        // Hiding the panel ends the watchdog at its next one-second poll. The counters are cleared
        // before CreatePlayers runs at the end.
        UIManager.Instance.loadingPanel.SetActive(false);
        GameStateManager.instance.playerNotificationCounter = 0;
        PlayerManager.Instance.dealerIndex = -1;
        Debug.Log("OnJoinedRoom() called by PUN. Now this client is in a room. From here on, your game would be running. For reference, all callbacks are listed in enum: PhotonNetworkingMessage");

        if (GameStateManager.instance.isTournament)
        {
            if (TournamentManager._instance.tournamentTimerController == null)
            {
                // Only one timer reference is kept. If none exists yet, it is created with
                // PhotonNetwork.Instantiate as a networked object in group 0.
                TournamentManager._instance.tournamentTimerController = PhotonNetwork.Instantiate("TournamentTimer", Vector3.zero, Quaternion.identity, 0).GetComponent<TournamentTimerController>();
            }
            // selectedRoom holds indices into allContent, and each join consumes its first entry.
            // Only non-master clients take that entry's play time; the master uses
            // currentGamePlayTime below.
            if (TournamentManager._instance.selectedRoom.Count > 0)
            {
                if (!PhotonNetwork.isMasterClient)
                {
                    TournamentManager._instance.UpdateBettingTime(TournamentManager._instance.allContent[TournamentManager._instance.selectedRoom[0]].gamePlayTime);
                }
                TournamentManager._instance.selectedRoom.RemoveAt(0);
            }
        }
        else
        {
            UIManager.Instance.ShowPage("GamePlayUIPanel");
            UIManager.Instance.HidePage("MainMenuPanel");
        }



        if (!PhotonNetwork.isMasterClient && GameStateManager.instance.isTournament)
        {
            // A joining tournament client shows the loading panel again and sends its user name to
            // the master client through the ClientJoined RPC.
            UIManager.Instance.loadingPanel.SetActive(true);
            GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("ClientJoined", PhotonTargets.MasterClient, LogInManager._instance.userName);

        }

        else if (PhotonNetwork.isMasterClient && GameStateManager.instance.isTournament)
        {
            // Only the master sets up the tournament. Times are held in minutes and converted to
            // seconds here, so a prep time of 5 starts a 300-second timer.
            TournamentManager._instance.UpdateBettingTime(TournamentManager._instance.currentGamePlayTime);
            TournamentManager._instance.UpdateTournamentBetAmount();
            TournamentManager._instance.InsertOrUpdateTournament();
            TournamentManager._instance.creationMenu.SetActive(false);
            TournamentManager._instance.mainMenu.SetActive(false);
            TournamentManager._instance.tournamentPanel.SetActive(true);
            TournamentManager._instance.timerMenu.SetActive(true);
            TournamentManager._instance.charitySlider.value = 0;
            TournamentManager._instance.tournamentTimerController.StartTournamentPrepTimer(TournamentManager._instance.currentPrepTime * 60);
            TournamentManager._instance.tournamentTimerController.tournamentTime = (TournamentManager._instance.currentGamePlayTime * 60);
        }

        // Seats are built last, after room state and pages have been prepared.
        PlayerManager.Instance.CreatePlayers();
    }

    /// <summary>Called when a remote player left the room or became inactive. Check otherPlayer.isInactive.</summary>
    public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        Debug.Log("Disconnected");

        bool isMasterClientSwitch = false;

        // While the tournament is still in its prep period, the leaver's buy-in is taken out of
        // the prize pool and the pool is clamped at zero. For example, a pool of 300 with a buy-in
        // of 500 becomes 0, not -200.
        if (GameStateManager.instance.isTournament && TournamentManager._instance.tournamentTimerController.tournamentPrepTime > 0)
        {
            TournamentManager._instance.totalPrize = TournamentManager._instance.totalPrize - TournamentManager._instance.selectedTournament.buyIn;

            if (TournamentManager._instance.totalPrize < 0)
            {
                TournamentManager._instance.totalPrize = 0;
            }
        }

        // In a cash game, when only this client is left, the current hand is ended, unless it is
        // already over.
        if (PhotonNetwork.playerList.Length == 1 && !GameStateManager.instance.isTournament && GameStateManager.instance.eCurrentState != Utils.GameStateMachine.GAME_OVER)
        {

            PhaseManager.Instance.PerformPhaseChangedSteps();
            CardManager.Instance.ShowDown(false);

        }

        // If the leaver was the recorded master client, the client that is now master broadcasts
        // its owner id through the server to all clients.
        if (otherPlayer.ID == PlayerInfo.instance.thisPlayer.masterClientID) {
            isMasterClientSwitch = true;
            if (PhotonNetwork.isMasterClient) {
                GameStateManager.instance.gameObject.GetComponent<PhotonView> ().RPC ("NewMasterClientAssigned", PhotonTargets.AllViaServer, PlayerInfo.instance.thisPlayer.GetComponent<PhotonView> ().ownerId);
            }

        }
        else
        {
            isMasterClientSwitch = false;
        }
        PlayerClass leftPlayer = PlayerManager.Instance.GetPlayerByID(otherPlayer.ID, "AccountID").GetComponent<PlayerClass>();
        // Losing the dealer turns off the blind buttons.
        if (leftPlayer != null && leftPlayer.pRole == Utils.PlayerRole.DEALER)
        {
            PlayerRoleButtonManager.Instance.ActivateBlindButtons(false);
        }
        // When the local player is not seated, or the tournament is still in prep, the leaver is
        // simply removed. Seats are rearranged only outside a running round and only if the leaver
        // had been seated.
        if (!PlayerInfo.instance.thisPlayer.isJoined || (GameStateManager.instance.isTournament && TournamentManager._instance.tournamentTimerController.tournamentPrepTime > 0))
        {

            PlayerManager.Instance.RemovePlayer(otherPlayer.ID);
            // Local player arrange
            // Remote player arrange
            if (GameStateManager.instance.eCurrentState != Utils.GameStateMachine.ROUND_IN_PROGRESS)
            {
                if (leftPlayer != null)
                {
                    if (leftPlayer.isJoined)
                    {
                        PlayerManager.Instance.RearrangePlayers();
                    }
                }
            }
        }
        else
        {
            // Once the tournament has started, the leaver's id, UID, name and chips won are copied
            // into removedPlayers. A chip count of zero or less is recorded as 1, so 0 becomes 1
            // while 250 stays 250.
            if (GameStateManager.instance.isTournament && TournamentManager._instance.tournamentTimerController.tournamentPrepTime <= 0)
            {
                if (leftPlayer != null)
                {
                    if (leftPlayer.playerAccountManager != null)
                    {
                        PlayerAccountManager paManager = new PlayerAccountManager();
                        paManager.playerID = leftPlayer.playerAccountManager.playerID;
                        Debug.Log(leftPlayer.playerAccountManager.playerUID);
                        paManager.playerUID = leftPlayer.playerAccountManager.playerUID;

                        if (leftPlayer.playerAccountManager.chipsWonInTournament <= 0)
                        {
                            paManager.chipsWonInTournament = 1;
                        }
                        else
                        {
                            paManager.chipsWonInTournament = leftPlayer.playerAccountManager.chipsWonInTournament;
                        }
                        paManager.playerName = leftPlayer.playerAccountManager.playerName;
                        PlayerManager.Instance.removedPlayers.Add(paManager);
                    }
                }
            }

            // Remote players turn
            int lastTurnPlayerSequenceID = PlayerManager.Instance.GetLastTurnPlayerID("SequenceID");
            // Turn data is read before RemovePlayer below, because removal drops the leaver from
            // the joined list and shifts every later index.
            int lastTurnPlayerAccountID = PlayerManager.Instance.GetLastTurnPlayerID("AccountID");
            List<GameObject>  arrangedPlayers = PlayerManager.Instance.GetAllJoinedPlayers();
            int currentTurn = TurnManager.Instance.currentTurnNumber;

            // An out-of-range turn index wraps to the first seat. With 3 joined players and turn
            // number 3, index 0 is used.
            if (currentTurn >= arrangedPlayers.Count) {
                currentTurn = 0;
            }
            int currentTurnPlayerSequenceID = arrangedPlayers[currentTurn].GetComponent<PlayerClass>().SequenceID;

            // Always to be done
            PlayerManager.Instance.RemovePlayer(otherPlayer.ID);

            // MasterClient only contributions
            if (PhotonNetwork.isMasterClient && GameStateManager.instance.eCurrentState == Utils.GameStateMachine.ROUND_IN_PROGRESS && leftPlayer != null)
            {
                // On the master during a round, a seated leaver shrinks the list, so
                // StartTurnNumber is stepped back when it now points past the end and wraps to the
                // last index if it goes negative. For example, with 4 players and StartTurnNumber
                // 3, losing one leaves a count of 3, so it becomes 2.
                if (leftPlayer.isJoined) {
                    if (TurnManager.Instance.StartTurnNumber >= PlayerManager.Instance.GetAllJoinedPlayers().Count) {
                        TurnManager.Instance.StartTurnNumber--;
                        if (TurnManager.Instance.StartTurnNumber < 0) {
                            TurnManager.Instance.StartTurnNumber = PlayerManager.Instance.GetAllJoinedPlayers().Count - 1;
                        }
                    }
                }

                // Remote player turn shift
                if (!PlayerManager.Instance.CheckIfPlayerWithGivenIDExists(lastTurnPlayerAccountID) || leftPlayer.SequenceID == currentTurnPlayerSequenceID || lastTurnPlayerSequenceID == currentTurnPlayerSequenceID)
                {
                    // The turn is moved when the last-turn player is gone, the leaver held the
                    // current turn, or the last-turn and current-turn players are the same. The
                    // turn number steps back one, wrapping from 0 to the last index, before
                    // SwitchTurnCommand is issued.
                    TurnManager.Instance.currentTurnNumber--;
                    if (TurnManager.Instance.currentTurnNumber < 0)
                    {
                        TurnManager.Instance.currentTurnNumber = PlayerManager.Instance.GetAllJoinedPlayers().Count - 1;
                    }
                    GameStateManager.instance.SwitchTurnCommand();
                }



            } // MasterClient only contribution
            else if (GameStateManager.instance.eCurrentState != Utils.GameStateMachine.ROUND_IN_PROGRESS && leftPlayer != null)
            {
                // Local player arrange
                // Remote player arrange
                if (leftPlayer.isJoined)
                {
                    // Outside a running round, every client rearranges seats when a seated player
                    // leaves.
                    PlayerManager.Instance.RearrangePlayers();
                }
            }

            if (PhotonNetwork.playerList.Length == 1 && GameStateManager.instance.isTournament && TournamentManager._instance.tournamentTimerController.tournamentPrepTime <= 0)
            {
                // When this client is the only one left in a started tournament, the clock is
                // zeroed and the hand is ended with a showdown.
                TournamentManager._instance.tournamentTimerController.tournamentTime = 0;
                PhaseManager.Instance.PerformPhaseChangedSteps();
                CardManager.Instance.ShowDown(false);
            }
        }

    }

    public virtual void OnMasterClientSwitched(PhotonPlayer p)
    {
        // The client that becomes master reshuffles only when the game is over and no cards have
        // been received yet. It then marks itself as leader and master.
        if (PhotonNetwork.isMasterClient) {
            if (GameStateManager.instance.eCurrentState == Utils.GameStateMachine.GAME_OVER && !CardManager.Instance.isCardReceived) {
                Debug.LogError ("***********OnMasterClientSwitched   ShuffleCards********************");
                CardManager.Instance.ShuffleCards ();
            }
            PlayerInfo.instance.isLeader = true;
            PlayerInfo.instance.thisPlayer.isMasterClient = true;
        }
        // A master switch during tournament prep is treated as the organizer leaving, and every
        // client returns from the tournament.
        if (GameStateManager.instance.isTournament && TournamentManager._instance.tournamentTimerController.tournamentPrepTime > 0) {
            AlertManager._instance.ShowError ("Sorry Tournament owner left!");
            TournamentManager._instance.Back ();
        }
    }

    public void JoinOrCreateRoom()
    {
        // This filter matches the buy-in key written by OnPhotonRandomJoinFailed, and FillRoom
        // fills older rooms first. If no room matches, PUN calls OnPhotonRandomJoinFailed, which
        // creates one.
        Hashtable matchingProperties = new Hashtable() { { "autoRandom" + PlayerManager.Instance.buyInAmount, 1 } };
        bool status = PhotonNetwork.JoinRandomRoom(matchingProperties, Utils.MAX_CHAIR, MatchmakingMode.FillRoom, null, null, null);
        Debug.Log("Status :- " + status);

        if (status)
        {
            // The loading panel and watchdog start only when the join request was sent.
            UIManager.Instance.loadingPanel.SetActive(true);
            UIManager.Instance.connectAndJoinRandom.CheckForTimeOut();
        }
    }

    public bool LeaveRoom()
    {
        if (PlayerInfo.instance.thisPlayer != null)
        {
            PlayerRoleButtonManager.Instance.ActivateBlindButtons(false);
            PlayerManager.Instance.RemovePlayer();
        }
        // The local player's networked objects are destroyed before leaving the room. The cleanup
        // below runs only if PUN accepts the leave request, and the result is returned to the
        // caller.
        PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
        bool response = PhotonNetwork.LeaveRoom();

        if (response)
        {
            for (int i = 0; i < PlayerManager.Instance.playerHolder.Length; ++i)
            {
                // Each seat's bet amount label is reset to "0" through a fixed child path.
                PlayerManager.Instance.playerHolder[i].Find("PlayersBetChipPosition/BettingChips/AmountText").GetComponent<Text>().text = "0";
            }
            GameplayUI.instance.ResetAllActionButtonForActiveUser();

            if (GameStateManager.instance.isTournament)
            {
                // A tournament replay record is always created. It is added to the list and
                // recording is stopped only if play had started, meaning the prep time had run
                // out.
                VideoRecorder.instance.replayStruct = new VideoRecorder.ReplayStruct();
                VideoRecorder.instance.replayStruct.isTournament = true;
                VideoRecorder.instance.replayStruct.chipsWon = PlayerInfo.instance.tournamentPayOutChips;
                VideoRecorder.instance.replayStruct.matchName = TournamentManager._instance.selectedTournament.tName;
                if (TournamentManager._instance.tournamentTimerController.tournamentPrepTime <= 0)
                {
                    VideoRecorder.instance.allReplayStruct.Add(VideoRecorder.instance.replayStruct);
                    VideoRecorder.instance.StopRecording();
                }
            }
            PlayerInfo.instance.tournamentPayOutChips = 0;
            GameStateManager.instance.playerNotificationCounter = 0;
            TableManager.Instace.ResetTable();
            PotManager.instance.ResetPotAmount();
            if (GameStateManager.instance.isTournament)
            {
                TableManager.Instace.tournamentResultDeclare = false;
                UIManager.Instance.tournamentResultPanel.SetActive(false);
                TournamentManager._instance.totalPrize = 0;
                TournamentManager._instance.isTimerStarted = false;
                TournamentManager._instance.isTournamentStarted = false;

            }

            ChatManager._intance.InputFieldChat.text = string.Empty;
            ChatManager._intance.txtMessageContent.text = string.Empty;
            if (ChatManager._intance.txtMessageContent.transform.childCount != 0)
            {
                // GetComponentInChildren<Transform> returns the message object's own Transform,
                // and enumerating a Transform yields its direct children, so each direct child
                // message is destroyed.
                foreach (Transform child in ChatManager._intance.txtMessageContent.GetComponentInChildren<Transform>())
                {
                    Destroy(child.gameObject);
                }
            }
            // The state returns to waiting and leadership is dropped, so the next room starts
            // fresh.
            GameStateManager.instance.eCurrentState = Utils.GameStateMachine.WAITING_FOR_OTHER_PLAYERS;
            PlayerInfo.instance.isLeader = false;

            UIManager.Instance.HidePage("GamePlayUIPanel");
            UIManager.Instance.ShowPage("MainMenuPanel");
        }
        Debug.Log("Ixterex " + response);
        return response;

    }
}
