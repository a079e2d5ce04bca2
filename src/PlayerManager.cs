/*
 * Tracks the networked poker players in a Photon room on each client. It spawns the local player,
 * seats every player relative to the local one, decides who is joined for a hand, rotates the
 * dealer and assigns dealer and blind roles, and builds the final tournament ranking. AllPlayers
 * holds the players taking part in the current round, AllPlayersBackup is the list used for ID
 * lookups and removal, and playersEnteredTime holds late arrivals who sit out until they have
 * waited long enough. Dealer rotation is driven by one client, which advances dealerIndex and
 * broadcasts UpdateRoleStatus; every client answers by sorting joined players by account ID and
 * handing out roles from that index. Chip totals are posted to the server through coroutine web
 * requests that only log the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Utils;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PlayerManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance; other classes and GetAllJoinedPlayers reach the manager
    /// through it.
    /// </summary>
    public static PlayerManager Instance;

    /// <summary>
    /// Both URLs are built once at field initialisation from LogInManager.serverPath, so a later
    /// change to that path does not reach them.
    /// </summary>
    private string playerChipsUpdateAPI = LogInManager.serverPath + "updateChips";
    private string playerChipsAddAPI = LogInManager.serverPath + "add_tournament_chips";

    public List<GameObject> AllPlayers;
    /// <summary>
    /// Used for lookups by sequence, account or role, for the end-of-game ranking and for removal;
    /// players dropped from AllPlayers for a round stay here.
    /// </summary>
    public List<GameObject> AllPlayersBackup;
    /// <summary>
    /// Maps a player object to the time it entered, compared against Time.time in RearrangePlayers;
    /// while an entry is present and no more than three seconds old, that player is kept out of
    /// AllPlayers.
    /// </summary>
    public Dictionary<GameObject, int> playersEnteredTime;
    /// <summary>
    /// Appended after the ranked players in GetWinnerAndLooserList when fewer than three are
    /// ranked.
    /// </summary>
    public List<PlayerAccountManager> removedPlayers = new List<PlayerAccountManager>();
    [HideInInspector]
    public List<int> sequenceList;

    /// <summary>
    /// Seat transforms indexed relative to the local player, who sits at index 0; see
    /// ArrangeAllPlayers.
    /// </summary>
    public Transform[] playerHolder;
    public Transform allPlayerParentTransform;

    public GameObject playerPrefab;

    /// <summary>
    /// -1 means no dealer chosen yet; the value is an index into the list sorted by account ID in
    /// UpdateRoleStatus, not a SequenceID.
    /// </summary>
    public int dealerIndex = -1;
    public int buyInAmount = 200;
    /// <summary>
    /// Cash-game players need at least twice this amount to be seated; in tournaments
    /// RearrangePlayers uses TournamentManager's small blind instead.
    /// </summary>
    public int smallBlindAmount = 1;

    private GameObject player;

    private AudioSource playerTimerAudio;

    public int playerTotalChips;

    private void Awake()
    {
        // Keeps the device screen from dimming during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Instance = this;
        playerTimerAudio = GetComponent<AudioSource>();
        // Starts with the turn-timer sound off; it is switched on only through
        // TooglePlayerTimerAudio.
        TooglePlayerTimerAudio(false);
    }

    void Start()
    {
        // The player lists and the entry-time map start empty each time the component starts.
        AllPlayers = new List<GameObject>();
        AllPlayersBackup = new List<GameObject>();
        playersEnteredTime = new Dictionary<GameObject, int>();
    }

    public void CreatePlayers()
    {
        // PhotonNetwork.Instantiate spawns the prefab by name for every client in the room, so the
        // prefab must be loadable from Resources under that name; the local client owns the
        // result.
        player = PhotonNetwork.Instantiate(playerPrefab.name, Vector3.zero, Quaternion.identity, 0); //Create Player
        // Passing false keeps the prefab's local position and rotation under the holder instead of
        // preserving its world placement.
        player.transform.SetParent(GameObject.Find("PlayerHolder").transform, false);
        player.transform.localScale = new Vector3(0.9f, 0.9f, 1);
    }

    /// <summary>
    /// Animates the waiting message while it is visible: every half second one dot is added, and
    /// after three dots the text resets to the base message. Example: base, then ".", "..", "...",
    /// then back to the base text on the fourth tick.
    /// </summary>
    void Update()
    {
        if (UIManager.Instance != null)
        {
            if (UIManager.Instance.waitingMessage.gameObject.activeSelf)
            {
                if (waitingAnimationTimer >= 0.5f)
                {
                    waitingAnimationTimer = 0;

                    if (waitingDotCounter >= 3)
                    {
                        UIManager.Instance.waitingMessage.text = "Waiting for other players";
                        waitingDotCounter = 0;
                    }
                    else
                    {
                        UIManager.Instance.waitingMessage.text += ".";
                        waitingDotCounter++;
                    }
                }
                else
                {
                    waitingAnimationTimer += Time.deltaTime;
                }
            }
        }
    }

    /// <summary>
    /// Timer and dot count for the waiting animation in Update; both persist across frames and are
    /// reset only inside that animation.
    /// </summary>
    private float waitingAnimationTimer;
    private int waitingDotCounter;

    /// <summary>
    /// Turning the sound on is skipped while the game's sound is disabled, but turning it off
    /// always goes through.
    /// </summary>
    public void TooglePlayerTimerAudio(bool val)
    {
        if (SoundManager._instance != null)
        {
            if (!SoundManager._instance.isSoundEnabled && val)
                return;
        }
        playerTimerAudio.enabled = val;
    }

    private bool isPlayerChipsAdding;
    /// <summary>
    /// Posts the local user's ID and playerTotalChips to the chip update endpoint. It must be run
    /// with StartCoroutine and waits for the request before logging the reply; on error the reply
    /// is not logged and nothing else happens.
    /// </summary>
    public IEnumerator UpdatePlayerChips()
    {
        WWWForm form = new WWWForm();
        form.AddField("user_id", LeaderboardManager._instance.uid);
        form.AddField("chips", playerTotalChips);
        WWW www = new WWW(playerChipsUpdateAPI, form);
        yield return www;
        if (www.error == null)
        {
            Debug.Log(www.text);
        }
    }

    /// <summary>
    /// Same request pattern as UpdatePlayerChips, but posts the given user ID and chip count to the
    /// tournament chip endpoint.
    /// </summary>
    public IEnumerator AddPlayerChips(int uId, int chips)
    {
        WWWForm form = new WWWForm();
        form.AddField("user_id", uId);
        form.AddField("chips", chips);
        WWW www = new WWW(playerChipsAddAPI, form);
        yield return www;
        if (www.error == null)
        {
            Debug.Log(www.text);
        }
    }

    /// <summary>
    /// Runs on the master client when another client asks for the dealer, and rebroadcasts the
    /// master's dealerIndex through UpdateRoleStatus; sending via the server delivers it to every
    /// client, the master included.
    /// </summary>
    [PunRPC]
    void GetDealerIndex()
    {
        GetComponent<PhotonView>().RPC("UpdateRoleStatus", PhotonTargets.AllViaServer, dealerIndex);
    }

    /// <summary>
    /// Clears the local player's turn-completed flag so it can act again in the next betting turn.
    /// </summary>
    [PunRPC]
    void ResetTurn()
    {
        PlayerInfo.instance.thisPlayer.isTurnCompleted = false;
    }

    /// <summary>
    /// Rebuilds the local table view. It finds the local player, drops broke players in cash games
    /// and seats everyone relative to the local player. It then syncs the dealer with the master
    /// and, when at least two players remain, starts the game or asks the master for the current
    /// game state.
    /// </summary>
    public void ArrangeAllPlayers(bool isMine = false)
    {
        Debug.LogError("ArrangeAllPlayers");
        sequenceList.Clear();
        int mySequence = 0;

        // The player whose PhotonView is local becomes PlayerInfo's thisPlayer; its SequenceID is
        // the offset every seat is computed from.
        for (int i = 0; i < AllPlayers.Count; i++)
        {
            if (AllPlayers[i].GetComponent<PhotonView>().isMine)
            {
                PlayerInfo.instance.thisPlayer = AllPlayers[i].GetComponent<PlayerClass>();
                mySequence = PlayerInfo.instance.thisPlayer.SequenceID;
            }
        }

        // Walks backwards so RemoveAt does not skip the next entry. Cash-game players below twice
        // the small blind are marked unjoined and taken out of AllPlayers for this arrangement.
        if (!GameStateManager.instance.isTournament)
        {
            for (int i = AllPlayers.Count - 1; i >= 0; i--)
            {
                PlayerClass player = AllPlayers[i].GetComponent<PlayerClass>();

                if (AllPlayers[i].GetComponent<PlayerAccountManager>().totalAvailableChips >= smallBlindAmount * 2)
                {
                    player.isEnoughMoneyAvailable = true;
                }
                else
                {
                    player.isJoined = false;
                    player.isEnoughMoneyAvailable = false;
                    AllPlayers.RemoveAt(i);
                }
            }
        }

        // All seats are hidden first, so only seats that receive a player below end up visible.
        foreach (Transform singlePlayerSeat in playerHolder)
        {
            singlePlayerSeat.gameObject.SetActive(false);
        }

      
        for (int i = 0; i < AllPlayers.Count; i++)
        {
           
                PlayerClass player = AllPlayers[i].GetComponent<PlayerClass>();
                int sequenceID = player.SequenceID;

                // Seats are rotated so the local player is at index 0 and later sequences follow.
                // Example with mySequence 3: sequenceID 5 goes to seat 2, while sequenceID 1 wraps
                // to seat MAX_CHAIR - 2.
                if (sequenceID < mySequence)
                {
                    AllPlayers[i].transform.position = playerHolder[MAX_CHAIR - (mySequence - sequenceID)].transform.position;
                    playerHolder[MAX_CHAIR - (mySequence - sequenceID)].gameObject.SetActive(true);
                    player.mySeatIndex = MAX_CHAIR - (mySequence - sequenceID);
                    player.playerSeat = playerHolder[MAX_CHAIR - (mySequence - sequenceID)];
                }
                else
                {
                    AllPlayers[i].transform.position = playerHolder[sequenceID - mySequence].transform.position;
                    playerHolder[sequenceID - mySequence].gameObject.SetActive(true);
                    player.mySeatIndex = sequenceID - mySequence;
                    player.playerSeat = playerHolder[sequenceID - mySequence];
                }
                sequenceList.Add(player.SequenceID);

                player.SetHoleCardTransform();
                player.ArrangeAllComponentsForEachPlayer();
           
        }

        sequenceList.Sort();
        // Only the master client, while still waiting for players, fixes the dealer (0 if unset)
        // and broadcasts it. In every other case the client asks the master, whose GetDealerIndex
        // answers with the same broadcast.
        if (GameStateManager.instance.eCurrentState == GameStateMachine.WAITING_FOR_OTHER_PLAYERS && PhotonNetwork.isMasterClient)
        {
            if (dealerIndex == -1)
                dealerIndex = 0;
            GetComponent<PhotonView>().RPC("UpdateRoleStatus", PhotonTargets.AllViaServer, dealerIndex);
        }
        else
        {
            GetComponent<PhotonView>().RPC("GetDealerIndex", PhotonTargets.MasterClient); //Ask for dealer Index
        }

        // A cash game can start with two players; a tournament also needs its preparation timer to
        // have run out. In a tournament with two or more players, the local player is marked
        // joined here.
        bool canStartGame = false;
        if (AllPlayers.Count >= 2 && !GameStateManager.instance.isTournament)
        {
            canStartGame = true;
        }
        else if (AllPlayers.Count >= 2 && GameStateManager.instance.isTournament)
        {
            PlayerInfo.instance.thisPlayer.isJoined = true;
            if(TournamentManager._instance.tournamentTimerController.tournamentPrepTime <= 0)
            {
                canStartGame = true;
            }
        }
        
        if (canStartGame)
        {
            switch(GameStateManager.instance.eCurrentState)
            {
                // Only the master moves the state to GAME_STARTED and tells all clients, though
                // the shuffle sound plays on every client that reaches this case.
                case GameStateMachine.WAITING_FOR_OTHER_PLAYERS:
                    {
                        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.CardShuffle);
                        if (PhotonNetwork.isMasterClient)
                        {
                            Debug.LogError("Utils.GameStateMachine.GAME_STARTED");
                            GameStateManager.instance.eCurrentState = GameStateMachine.GAME_STARTED;
                            GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("GameStarted", PhotonTargets.All);
                        }
                    }
                    break;

                default:
                    {
                        // Arrivals that are not yet joined ask the master for the current game
                        // data, sending their SequenceID under key 1.
                        if (GameStateManager.instance.eCurrentState != GameStateMachine.GAME_OVER)
                        {
                            Debug.Log("Requesting");
                            if (!PlayerInfo.instance.thisPlayer.isJoined)
                            {
                                Hashtable myObj = new Hashtable();
                                myObj.Add(1, PlayerInfo.instance.thisPlayer.SequenceID);
                                GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("RequestGameDataFromServer", PhotonTargets.MasterClient, myObj);
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Repeats the game-data request from ArrangeAllPlayers after half a second, unless the game is
    /// over by then.
    /// </summary>
    private IEnumerator RequestingData()
    {
        yield return new WaitForSeconds(0.5f);
        if (GameStateManager.instance.eCurrentState != GameStateMachine.GAME_OVER)
        {
            Hashtable myObj = new Hashtable();
            myObj.Add(1, PlayerInfo.instance.thisPlayer.SequenceID);
            GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("RequestGameDataFromServer", PhotonTargets.MasterClient, myObj);
        }
    }

    /// <summary>
    /// Rebuilds the round's player list after two seconds, then one second later asks the master
    /// client to shuffle.
    /// </summary>
    private IEnumerator WaitAndSendReset()
    {
        yield return new WaitForSeconds(2);
        RearrangePlayers();
        yield return new WaitForSeconds(1);
        CardManager.Instance.GetComponent<PhotonView>().RPC("ShuffleCards", PhotonTargets.MasterClient);
    }

    /// <summary>
    /// Sets hole-card positions and components for players not yet set up; the isInitialized flag
    /// makes repeated calls skip players already done.
    /// </summary>
    [PunRPC]
    public IEnumerator InitPlayerComponent()
    {
        Debug.Log("InitPlayerComponent");
        for (int i = 0; i < AllPlayers.Count; i++)
        {
            PlayerClass player = AllPlayers[i].GetComponent<PlayerClass>();
            if (!player.isInitialized)
            {
                player.SetHoleCardTransform();
                player.ArrangeAllComponentsForEachPlayer();
                player.isInitialized = true;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Received by every client with the dealer index chosen by the leading client. Players are
    /// sorted by account ID so that every client applies the index to the same order before roles
    /// are assigned.
    /// </summary>
    [PunRPC]
    public IEnumerator UpdateRoleStatus(int dIndex)
    {
        Debug.LogError(GameStateManager.instance.eCurrentState + " Dealer Index : " + dIndex);
        dealerIndex = dIndex;
        // With more than two players, only non-null joined players take part; otherwise null
        // entries are removed from AllPlayers itself and the whole list is used.
        if (AllPlayers.Count > 2)
        {
            List<GameObject> tempAllPlayers = new List<GameObject>();
            for (int i = 0; i < AllPlayers.Count; i++)
            {
                if (AllPlayers[i] != null)
                {
                    if (AllPlayers[i].GetComponent<PlayerClass>().isJoined)
                    {
                        tempAllPlayers.Add(AllPlayers[i]);
                    }
                }
            }
            SortAllPlayer(tempAllPlayers);
            UpdateRoleNew(dIndex, tempAllPlayers);
        }
        else
        {
            for (int i = AllPlayers.Count - 1; i >= 0; i--)
            {
                if (AllPlayers[i] == null)
                {
                    AllPlayers.RemoveAt(i);
                }
            }
            List<GameObject> tempAllPlayers = new List<GameObject>(AllPlayers);
            SortAllPlayer(tempAllPlayers);
            UpdateRoleNew(dIndex, tempAllPlayers);
        }
        yield return null;
    }

    /// <summary>
    /// Orders players by ascending account ID with pairwise swaps. Example: IDs [7, 3, 5] become
    /// [3, 7, 5] after the first pass and [3, 5, 7] after the second.
    /// </summary>
    void SortAllPlayer(List<GameObject> targetPlayers)
    {
        for (int i = 0; i < targetPlayers.Count - 1; i++)
        {
            for (int j = i + 1; j < targetPlayers.Count; j++)
            {
                if (targetPlayers[i].GetComponent<PlayerClass>().playerAccountManager.playerID > targetPlayers[j].GetComponent<PlayerClass>().playerAccountManager.playerID)
                {
                    GameObject temp = targetPlayers[i];
                    targetPlayers[i] = targetPlayers[j];
                    targetPlayers[j] = temp;
                }
            }
        }
    }

    /// <summary>
    /// Prepares the player list for the next hand. It re-adds waiting players, flags who can afford
    /// the blinds, holds back recent arrivals and drops unjoined cash-game players; on the client
    /// that leads, it also advances the dealer.
    /// </summary>
    public void RearrangePlayers()
    {
        Debug.LogError("RearrangePlayers");
        // Keys are copied to an array first because entries are removed from the dictionary inside
        // the loop.
        GameObject[] keys = playersEnteredTime.Keys.ToArray();

        for (int i = 0; i < keys.Length; i++)
        {
            // A destroyed player object compares equal to null in Unity, so its stale entry is
            // dropped instead of being re-added.
            if (keys[i] != null)
            {
                if (!AllPlayers.Contains(keys[i]))
                {
                    AllPlayers.Add(keys[i]);
                }
            }
            else
            {
                playersEnteredTime.Remove(keys[i]);
            }
        }

        // Players need twice the small blind to count as able to pay, using the tournament's blind
        // in tournaments. Example: a small blind of 1 requires 2 chips.
        int totalBet = 0;
        if (GameStateManager.instance.isTournament)
        {
            totalBet = TournamentManager._instance.smallBlindAmount * 2;
        }
        else
        {
            totalBet = smallBlindAmount * 2;
        }

        for (int i = 0; i < AllPlayers.Count; i++)
        {
            PlayerClass player = AllPlayers[i].GetComponent<PlayerClass>();
            if (PlayerInfo.instance.thisPlayer == player)
            {
                // If the local player was not joined, the dealer is reset to -1, so the next
                // increment on the leading client starts again at 0.
                if (!player.isJoined)
                {
                    dealerIndex = -1;
                }
            }

            if (AllPlayers[i].GetComponent<PlayerAccountManager>().totalAvailableChips >= totalBet)
            {
                player.isEnoughMoneyAvailable = true;
            }
            else
            {
                player.isEnoughMoneyAvailable = false;
            }

            // Entries older than three seconds are removed; younger ones stay, and those players
            // are taken out of AllPlayers in the next loop. Example: a player who entered at 10 s
            // still sits out at 12 s; at 14 s the entry is removed and the player stays.
            if (playersEnteredTime.ContainsKey(AllPlayers[i]) && Time.time - playersEnteredTime[AllPlayers[i]] > 3) // This time is Exp time.
            {
                playersEnteredTime.Remove(AllPlayers[i]);
            }
            else
            {
                Debug.LogError("time less than 4");
            }
        }

        // Joined now simply mirrors whether the player can pay the blinds.
        for (int i = AllPlayers.Count - 1; i >= 0; i--)
        {
            Debug.LogError(i);
            PlayerClass player = AllPlayers[i].GetComponent<PlayerClass>();
            if (player.isEnoughMoneyAvailable)
            {
                player.isJoined = true;
            }
            else
            {
                player.isJoined = false;
            }

            if (playersEnteredTime.ContainsKey(AllPlayers[i]))
            {
                AllPlayers.RemoveAt(i);
                continue;
            }
        }

        // In cash games, players who cannot pay are removed from the round, and the local player
        // is told when it is one of them.
        if (!GameStateManager.instance.isTournament)
        {
            for (int i = AllPlayers.Count - 1; i >= 0; i--)
            {
                if (!AllPlayers[i].GetComponent<PlayerClass>().isJoined)
                {
                    AllPlayers.RemoveAt(i);
                    continue;
                }
            }

            if (!PlayerInfo.instance.thisPlayer.isEnoughMoneyAvailable)
            {
                AlertManager._instance.ShowError("You have not enough chips to play this game.");
            }
        }

        Debug.LogError(AllPlayers.Count + " GetDealerIndex " + dealerIndex);
        // The leading client is the first player flagged isMasterClient, or otherwise the one with
        // the lowest SequenceID. Only that client advances dealerIndex, wrapping to 0 past the
        // end, and broadcasts it. Example: with three players, dealerIndex 2 becomes 3 and wraps
        // to 0.
        if (AllPlayers.Count > 1)
        {
            PlayerClass masterClient = null;
            int indexNum = 0;
            int lowest = int.MaxValue;
            for (int i = 0; i < AllPlayers.Count; i++)
            {
                PlayerClass toCheckPlayer = AllPlayers[i].GetComponent<PlayerClass>();
                if (toCheckPlayer.isMasterClient)
                {
                    masterClient = AllPlayers[i].GetComponent<PlayerClass>();
                    break;
                }
                else
                {
                    if (lowest > toCheckPlayer.SequenceID)
                    {
                        lowest = toCheckPlayer.SequenceID;
                        indexNum = i;
                    }
                }
            }

            if (masterClient == null)
            {
                masterClient = AllPlayers[indexNum].GetComponent<PlayerClass>();
            }

            if (masterClient == PlayerInfo.instance.thisPlayer)
            {
                dealerIndex++;
                Debug.LogError("dealerIndex " + dealerIndex);
                if (dealerIndex >= AllPlayers.Count)
                    dealerIndex = 0;
                GetComponent<PhotonView>().RPC("UpdateRoleStatus", PhotonTargets.AllViaServer, dealerIndex);
            }
            SoundManager._instance.PlayButtonSound(SoundManager.SoundType.CardShuffle);
        }
        else
        {
            Debug.LogError("NewDelar " + dealerIndex);
            // With no waiting arrivals, no tournament and only this client left in the Photon
            // room, the session ends after a short delay; otherwise a cash game returns to waiting
            // for players.
            if (playersEnteredTime.Count == 0 && !GameStateManager.instance.isTournament
                 && PhotonNetwork.playerList.Length == 1)
            {
                StartCoroutine(CheckForEnd());
            }
            else
            {
                if (!GameStateManager.instance.isTournament)
                {
                    GameStateManager.instance.eCurrentState = GameStateMachine.WAITING_FOR_OTHER_PLAYERS;
                }
            }

            Debug.Log("Only one player left inside the room");
        }
    }

    /// <summary>
    /// Builds the end-of-game ranking from AllPlayersBackup: players who won tournament chips come
    /// first, highest first, then the rest by ascending account ID. When fewer than three are
    /// ranked, removed players follow at the end. Players without an account manager or with a null
    /// inGameChips are left out.
    /// </summary>
    public List<PlayerAccountManager> GetWinnerAndLooserList()
    {
        List<PlayerAccountManager> winnerList = new List<PlayerAccountManager>();
        List<PlayerAccountManager> looserList = new List<PlayerAccountManager>();

        foreach (var playerObj in AllPlayersBackup)
        {
            PlayerClass playerClass = playerObj.GetComponent<PlayerClass>();
            if (playerClass != null)
            {
                if (playerClass.playerAccountManager != null)
                {
                    if (playerClass.playerAccountManager.chipsWonInTournament > 0)
                    {
                        if (playerClass.playerAccountManager.inGameChips != null)
                        {
                            // Insertion keeps winners in descending order and places ties after
                            // earlier equal entries. Example: with [50, 20], a 30 is inserted at
                            // index 1, and a 10 reaches the last index and is appended.
                            if (winnerList.Count == 0)
                            {
                                winnerList.Add(playerClass.playerAccountManager);
                            }
                            else
                            {
                                for (int i = 0; i < winnerList.Count; i++)
                                {
                                    if (playerClass.playerAccountManager.chipsWonInTournament > winnerList[i].chipsWonInTournament)
                                    {
                                        winnerList.Insert(i, playerClass.playerAccountManager);
                                        break;
                                    }
                                    else
                                    {
                                        if (i == winnerList.Count - 1)
                                        {
                                            winnerList.Add(playerClass.playerAccountManager);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (playerClass.playerAccountManager.inGameChips != null)
                        {
                            bool isAdded = false;
                            // Losers are inserted before the first entry with a higher account ID,
                            // so the list stays in ascending ID order.
                            for (int i = 0; i < looserList.Count; i++)
                            {
                                if (looserList[i].playerID > playerClass.playerAccountManager.playerID)
                                {
                                    looserList.Insert(i, playerClass.playerAccountManager);
                                    isAdded = true;
                                    break;
                                }
                            }

                            if (!isAdded)
                            {
                                looserList.Add(playerClass.playerAccountManager);
                            }
                        }
                    }
                }
            }
        }

        if (looserList.Count != 0)
        {
            winnerList.AddRange(looserList);
        }

        // Removed players are sorted by chipsWonInTournament, highest first. Their values are then
        // negated in place on the stored objects to mark them as removed during play, so they read
        // as negative wherever else those objects are used.
        if (removedPlayers.Count != 0 && winnerList.Count < 3)
        {
            for (int i = 0; i < removedPlayers.Count - 1; i++)
            {
                for (int j = i + 1; j < removedPlayers.Count; j++)
                {
                    if (removedPlayers[i].chipsWonInTournament < removedPlayers[j].chipsWonInTournament)
                    {
                        var temp = removedPlayers[i];
                        removedPlayers[i] = removedPlayers[j];
                        removedPlayers[j] = temp;
                    }
                }
            }

            for (int i = 0; i < removedPlayers.Count; i++)
            {
                removedPlayers[i].chipsWonInTournament *= -1; //Making it - as it was removed during ACTION.
            }
            winnerList.AddRange(removedPlayers);
        }

        return winnerList;
    }

    /// <summary>
    /// Waits two seconds, then ends the session unless the local player has already gone.
    /// </summary>
    IEnumerator CheckForEnd()
    {
        yield return new WaitForSeconds(2);
        if (PlayerInfo.instance.thisPlayer == null)
        {
            yield break;
        }
        AlertManager._instance.ShowError("All Players Leaves the game.");
        UIManager.Instance.LeaveRoom();
    }

    //Resets PlayerClass comonents. like No Turn, Card returned etc
    public void ResetPlayerComponent()
    {
        // Only joined players who can pay are reset. The seat path locates that seat's betting
        // chip object, which is hidden.
        foreach (GameObject player in Instance.GetAllJoinedPlayers())
        {
            player.GetComponent<PlayerTurn>().isMyTurn = false;

            player.GetComponent<PlayerClass>().ReturnCardToDealer();
            player.GetComponent<PlayerClass>().playerhand.ResetPlayerAvailableHand();
            player.GetComponent<ActionManager>().hasFolded = false;
            player.GetComponent<ActionManager>().hasDoneAllIn = false;

            player.GetComponent<PlayerTimer>().ResetTimer();
            player.GetComponent<PlayerClass>().playerSeat.Find("PlayersBetChipPosition/BettingChips").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Walks the sorted list once, starting at the dealer index and wrapping around, giving a role
    /// at each step. Heads-up, the dealer also posts the small blind, so it shows both labels and
    /// the other player is big blind. Example with four players and index 2: player 2 is dealer, 3
    /// small blind, 0 big blind, and 1 gets no role.
    /// </summary>
    void UpdateRoleNew(int dealerIndex, List<GameObject> tempAllPlayers)
    {
        int iteration = 0;
        int dIndex = dealerIndex;
        // An index past the end, such as 5 with three players, restarts at 0.
        if (dIndex >= tempAllPlayers.Count)
            dIndex = 0;

        dealerIndex = dIndex;

        for (int i = 0; i < tempAllPlayers.Count; i++)
        {
            if (tempAllPlayers.Count <= 2)
            {
                switch (iteration)
                {
                    case 0: tempAllPlayers[dIndex].GetComponent<PlayerClass>().pRole = PlayerRole.DEALER;
                        tempAllPlayers[dIndex].GetComponent<ActionManager>().ShowCommand("Dealer");
                        tempAllPlayers[dIndex].GetComponent<ActionManager>().ShowCommand("SBlind");
                        break;
                    case 1: tempAllPlayers[dIndex].GetComponent<PlayerClass>().pRole = PlayerRole.BIG_BLIND;
                        tempAllPlayers[dIndex].GetComponent<ActionManager>().ShowCommand("BBlind");
                        break;
                }
            }
            else
            {
                switch (iteration)
                {
                    case 0:
                        tempAllPlayers[dIndex].GetComponent<PlayerClass>().pRole = PlayerRole.DEALER;
                        tempAllPlayers[dIndex].GetComponent<ActionManager>().ShowCommand("Dealer");
                        break;
                    case 1:
                        tempAllPlayers[dIndex].GetComponent<PlayerClass>().pRole = PlayerRole.SMALL_BLIND; tempAllPlayers[dIndex].GetComponent<ActionManager>().ShowCommand("SBlind");
                        break;
                    case 2: tempAllPlayers[dIndex].GetComponent<PlayerClass>().pRole = PlayerRole.BIG_BLIND;
                        tempAllPlayers[dIndex].GetComponent<ActionManager>().ShowCommand("BBlind");
                        break;
                }
            }

            // Called at every step, including steps past the three roles, with the step number as
            // the role slot.
            PlayerRoleButtonManager.Instance.PassPlayerRoleButtonToPlayer(iteration, tempAllPlayers[dIndex]);
            iteration++;
            dIndex++;
            if (dIndex >= tempAllPlayers.Count)
                dIndex = 0;
        }
    }

    #region GetPlayer
    /// <summary>
    /// Each loop step calls GetAllJoinedPlayers again, rebuilding the joined list every time;
    /// results follow AllPlayers order.
    /// </summary>
    public List<GameObject> GetPlayerWithNoFold()
    {
        List<GameObject> allNoFoldPlayer = new List<GameObject>();
        for (int i = 0; i < GetAllJoinedPlayers().Count; i++)
        {
            if (!GetAllJoinedPlayers()[i].GetComponent<ActionManager>().hasFolded)
            {
                allNoFoldPlayer.Add(GetAllJoinedPlayers()[i]);
            }
        }
        return allNoFoldPlayer;
    }

    /// <summary>
    /// Keeps joined players who have neither folded nor gone all-in, the same filter as
    /// GetActivePlayer.
    /// </summary>
    public List<GameObject> GetPlayerWithNoAllIn()
    {
        List<GameObject> allNoFoldPlayer = new List<GameObject>();
        for (int i = 0; i < GetAllJoinedPlayers().Count; i++)
        {
            if (!GetAllJoinedPlayers()[i].GetComponent<ActionManager>().hasDoneAllIn
                && !GetAllJoinedPlayers()[i].GetComponent<ActionManager>().hasFolded)
            {
                allNoFoldPlayer.Add(GetAllJoinedPlayers()[i]);
            }
        }
        return allNoFoldPlayer;
    }

    public List<GameObject> GetActivePlayer()
    {
        List<GameObject> allNoFoldPlayer = new List<GameObject>();
        for (int i = 0; i < GetAllJoinedPlayers().Count; i++)
        {
            if (!GetAllJoinedPlayers()[i].GetComponent<ActionManager>().hasFolded
                && !GetAllJoinedPlayers()[i].GetComponent<ActionManager>().hasDoneAllIn)
            {
                allNoFoldPlayer.Add(GetAllJoinedPlayers()[i]);
            }
        }
        return allNoFoldPlayer;
    }

    /// <summary>
    /// Returns joined, unfolded players who still have chips counted on the table.
    /// </summary>
    public List<GameObject> GetPlayerWithBetChipsLeftOntable()
    {
        List<GameObject> players = new List<GameObject>();
        for (int i = 0; i < GetAllJoinedPlayers().Count; i++)
        {
            if (!GetAllJoinedPlayers()[i].GetComponent<ActionManager>().hasFolded)
            {
                if (GetAllJoinedPlayers()[i].GetComponent<InGameChipManager>().currentChipsCountOnTable > 0)
                {
                    players.Add(GetAllJoinedPlayers()[i]);
                }
            }
        }
        return players;
    }

    /// <summary>
    /// Reads AllPlayers through Instance rather than this object. A player counts as joined only
    /// with both flags set, and duplicates appear once.
    /// </summary>
    public List<GameObject> GetAllJoinedPlayers()
    {
        List<GameObject> allJoinedPlayers = new List<GameObject>();
        for (int i = 0; i < Instance.AllPlayers.Count; i++)
        {
            if (Instance.AllPlayers[i].GetComponent<PlayerClass>().isJoined && Instance.AllPlayers[i].GetComponent<PlayerClass>().isEnoughMoneyAvailable)
            {
                if (!allJoinedPlayers.Contains(Instance.AllPlayers[i]))
                    allJoinedPlayers.Add(Instance.AllPlayers[i]);
            }
        }
        return allJoinedPlayers;
    }

    /// <summary>
    /// Searches AllPlayersBackup for the first player holding the role and returns its SequenceID,
    /// or -1 when none does.
    /// </summary>
    public int GetPlayerIDByRole(PlayerRole role)
    {
        for (int i = 0; i < AllPlayersBackup.Count; i++)
        {
            if (AllPlayersBackup[i].GetComponent<PlayerClass>().pRole == role)
            {
                return AllPlayersBackup[i].GetComponent<PlayerClass>().SequenceID;
            }
        }
        return -1;
    }

    /// <summary>
    /// type selects the field compared, "SequenceID" or "AccountID"; any other string matches
    /// nothing. When no player matches, a new empty GameObject is created in the scene and returned
    /// rather than null.
    /// </summary>
    public GameObject GetPlayerByID(int ID, string type = "SequenceID")
    {
        for (int i = 0; i < AllPlayersBackup.Count; i++)
        {
            if (type == "SequenceID")
            {
                if (AllPlayersBackup[i].GetComponent<PlayerClass>().SequenceID == ID)
                {
                    return AllPlayersBackup[i];
                }
            }
            if (type == "AccountID")
            {
                if (AllPlayersBackup[i].GetComponent<PlayerAccountManager>().playerID == ID)
                {
                    return AllPlayersBackup[i];
                }
            }
        }
        return new GameObject();
    }

    /// <summary>
    /// Returns the ID of the first player in AllPlayers whose turn flag is set, as SequenceID or
    /// AccountID. It returns -1 when nobody has the turn or the type string matches neither.
    /// </summary>
    public int GetLastTurnPlayerID(string IDType)
    {
        int lastID = -1;
        for (int i = 0; i < AllPlayers.Count; i++)
        {
            if (AllPlayers[i].GetComponent<PlayerTurn>().isMyTurn)
            {
                if (IDType == "SequenceID")
                    lastID = AllPlayers[i].GetComponent<PlayerClass>().SequenceID;
                if (IDType == "AccountID")
                    lastID = AllPlayers[i].GetComponent<PlayerAccountManager>().playerID;
                break;
            }
        }

        return lastID;
    }

    /// <summary>
    /// Compares account IDs across AllPlayersBackup, so players sitting out the round are still
    /// found.
    /// </summary>
    public bool CheckIfPlayerWithGivenIDExists(int ID)
    {
        bool playerFound = false;
        for (int i = 0; i < AllPlayersBackup.Count; i++)
        {
            if (AllPlayersBackup[i].GetComponent<PlayerAccountManager>().playerID == ID)
            {
                playerFound = true;
                break;
            }
        }
        return playerFound;
    }

    #endregion



    #region RemovePlayer

    /// <summary>
    /// Removes the player whose PhotonView owner matches ID, the Photon actor number. It returns
    /// that player's cards, hides its seat and removes it from all three collections. If it held
    /// SequenceID 0, the next backup entry's SequenceID is subtracted from everyone still in
    /// AllPlayers. Example: sequences 0, 1, 2 with 0 leaving become 0, 1.
    /// </summary>
    public void RemovePlayer(int ID)
    {
        for (int i = AllPlayersBackup.Count - 1; i >= 0; i--)
        {
            if (AllPlayersBackup[i].GetComponent<PhotonView>().ownerId == ID)
            {
                AllPlayersBackup[i].GetComponent<PlayerClass>().ReturnCardToDealer(true);
                playerHolder[AllPlayersBackup[i].GetComponent<PlayerClass>().mySeatIndex].gameObject.SetActive(false);
                int sequenceID = AllPlayersBackup[i].GetComponent<PlayerClass>().SequenceID;
                int newSequence = 0;
                if (sequenceID == 0)
                {
                    // The next index is read before RemoveAt and wraps to 0 for the last entry.
                    newSequence = AllPlayersBackup[((i + 1) % AllPlayersBackup.Count)].GetComponent<PlayerClass>().SequenceID;
                }

                if (playersEnteredTime.ContainsKey(AllPlayersBackup[i]))
                {
                    playersEnteredTime.Remove(AllPlayersBackup[i]);
                }
                AllPlayers.Remove(AllPlayersBackup[i]);
                AllPlayersBackup.RemoveAt(i);
                RearrangeSequence(newSequence);
                Debug.LogError("NewSequenceID " + newSequence);
            }
        }
    }

    /// <summary>
    /// Clears the whole table. Each backup entry is handled like RemovePlayer(int), but AllPlayers
    /// still holds every player during RearrangeSequence until both lists are cleared at the end.
    /// </summary>
    public void RemovePlayer()
    {
        for (int i = AllPlayersBackup.Count - 1; i >= 0; i--)
        {
            AllPlayersBackup[i].GetComponent<PlayerClass>().ReturnCardToDealer(true);
            playerHolder[AllPlayersBackup[i].GetComponent<PlayerClass>().mySeatIndex].gameObject.SetActive(false);
            int sequenceID = AllPlayersBackup[i].GetComponent<PlayerClass>().SequenceID;
            int newSequence = 0;
            if (sequenceID == 0)
            {
                newSequence = AllPlayersBackup[((i + 1) % AllPlayersBackup.Count)].GetComponent<PlayerClass>().SequenceID;
            }
            AllPlayersBackup.RemoveAt(i);
            RearrangeSequence(newSequence);
        }
        AllPlayers.Clear();
        AllPlayersBackup.Clear();
    }

    /// <summary>
    /// Shifts every AllPlayers SequenceID down by the amount and rebuilds sequenceList sorted; a
    /// deduction of 0 only rebuilds the list.
    /// </summary>
    void RearrangeSequence(int deductionAmount)
    {
        sequenceList.Clear();
        for (int i = 0; i < AllPlayers.Count; i++)
        {
            AllPlayers[i].GetComponent<PlayerClass>().SequenceID -= deductionAmount;
            sequenceList.Add(AllPlayers[i].GetComponent<PlayerClass>().SequenceID);
        }
        sequenceList.Sort();
    }

    #endregion
}
