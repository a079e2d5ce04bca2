/*
 * Holds a seat's identity, chip balance and avatar, and registers the seat on every client. In
 * Start, each copy of the networked player object sends a buffered AddMeToPlayerList RPC: the
 * owner sends its profile image source, buy-in and leaderboard uid, and other copies send empty
 * values. The handler parents the seat, downloads the avatar, takes chips and uid from the owner's
 * call, adds the seat to PlayerManager's lists with a sequence ID, and refreshes the master-client
 * ID and the waiting message. The Has/Can methods compare the balance with the gap between the
 * table's highest bet and this seat's pile.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using System.Collections;
using System;

public class PlayerAccountManager : Photon.MonoBehaviour
{
    public string playerName;
    public int totalAvailableChips;
    public InGameChipManager inGameChips;
    public int chipsWonFromCurrentRound;
    public Text playerNameText;
    public Text totalAvailableChipsText;
    public int playerID;
    public Image profilePicture;
    public int chipsWonInTournament;
    /// <summary>
    /// -1 means no uid has been taken yet; AddMeToPlayerList relies on this to accept the owner's
    /// data only once.
    /// </summary>
    public int playerUID = -1;
    public void InitPlayerAccountInfo(int ID)
    {
        // Only the owner resets the balance to the buy-in and sets the user name, but every copy
        // refreshes the balance text.
        if (GetComponent<PhotonView>().isMine)
        {
            totalAvailableChips = PlayerManager.Instance.buyInAmount;
            GetComponent<PlayerClass>().UserName = LogInManager._instance.userName;
        }
        totalAvailableChipsText.text = totalAvailableChips.ToString();
    }

    void Start()
    {

        if (photonView.isMine)
        {
            profilePicture.sprite = UIManager.Instance.profileImage.sprite;
            if (PhotonNetwork.isMasterClient)
            {
                PlayerInfo.instance.isLeader = true;
                GetComponent<PlayerClass>().isMasterClient = true;
            }
            inGameChips = GetComponent<InGameChipManager>();
            string tempFUID = string.Empty;

            // A Facebook login sends the Facebook user ID; otherwise the leaderboard image URL is
            // sent. AddMeToPlayerList tells the two apart by whether the string contains "http".
            if (FacebookController.instance.GetLoginStatus())
            {
                tempFUID = FacebookController.instance.userID;

            }
            else
            {
                tempFUID = LeaderboardManager._instance.userImageUrl;
            }
            // AllBuffered keeps the call for players who join later, so they also receive this
            // seat's data.
            photonView.RPC("AddMeToPlayerList", PhotonTargets.AllBuffered, tempFUID, PlayerManager.Instance.buyInAmount, LeaderboardManager._instance.uid);

        }
        else
        {
            // Copies that are not the owner send empty values, and the handler skips the avatar
            // for an empty string and ignores uid -1.
            photonView.RPC("AddMeToPlayerList", PhotonTargets.AllBuffered, string.Empty, 0, -1);
        }

        Debug.Log(this);
    }

    [PunRPC]
    public IEnumerator AddMeToPlayerList(string fUID, int chips, int uid)
    {

        if (!photonView.isMine)
        {
            Debug.LogError(fUID);
        }
        playerID = photonView.ownerId;
        transform.localScale = new Vector3(0.9f, 0.9f, 1);
        transform.parent = GameObject.Find("PlayerHolder").transform;

        // Only remote copies download an avatar. A string without "http" is treated as a Facebook
        // ID and turned into a Graph API picture URL, and any other string is downloaded as given.
        // The local avatar comes from UIManager in Start.
        if (!photonView.isMine && fUID != string.Empty && !fUID.Contains("http"))
        {

            StartCoroutine(ProfilePictureDownload("https://graph.facebook.com/" + fUID + "/picture?type=large"));
        }
        else if (!photonView.isMine && fUID != string.Empty)
        {

            StartCoroutine(ProfilePictureDownload(fUID));
        }

        // Every copy of the seat sends this RPC, so the handler runs several times. Only the first
        // call that carries a real uid, which is the owner's, sets chips and uid. A chips value of
        // 0 leaves the balance untouched.
        if (playerUID == -1 && uid != -1)
        {
            if (chips != 0)
            {
                totalAvailableChips = chips;
                totalAvailableChipsText.text = chips.ToString();
            }
            playerUID = uid;
            Debug.Log("uid " + uid);
            InitPlayerAccountInfo(playerID);
        }

        // The Contains checks stop repeated calls from adding the seat twice.
        if (!PlayerManager.Instance.AllPlayersBackup.Contains(gameObject))
        {
            PlayerManager.Instance.AllPlayersBackup.Add(gameObject);
        }
        if (!PlayerManager.Instance.AllPlayers.Contains(gameObject))
        {
            if (GameStateManager.instance.isTournament)
            {
                // The prize pool grows by one buy-in each time a seat is newly added to AllPlayers
                // on this client.
                TournamentManager._instance.totalPrize += TournamentManager._instance.selectedTournament.buyIn;

            }

            Debug.LogWarning("Sequence ID : " + gameObject.GetComponent<PlayerClass>().SequenceID + " Player ID : " + playerID + " From Photon View : " + photonView.ownerId);
            gameObject.GetComponent<PlayerClass>().SequenceID = GetSequence();

            PlayerManager.Instance.AllPlayers.Add(gameObject);
            PlayerManager.Instance.playersEnteredTime[gameObject] = (int)Time.time;
        }
        // Takes the owner ID of the first seat flagged isMasterClient and copies it to all seats;
        // the value stays 0 if no seat is flagged.
        int masterClientID = 0;
        for (int i = 0; i < PlayerManager.Instance.AllPlayers.Count; i++)
        {
            if (PlayerManager.Instance.AllPlayers[i].GetComponent<PlayerClass>().isMasterClient)
            {
                masterClientID = PlayerManager.Instance.AllPlayers[i].GetComponent<PhotonView>().ownerId;
                break;
            }
        }
        for (int i = 0; i < PlayerManager.Instance.AllPlayers.Count; i++)
        {
            PlayerManager.Instance.AllPlayers[i].GetComponent<PlayerClass>().masterClientID = masterClientID;
        }
        if (photonView.isMine)
        {
            PlayerManager.Instance.ArrangeAllPlayers(true);
        }
        else
        {
            PlayerManager.Instance.ArrangeAllPlayers(false);
        }

        // In tournaments the waiting message is hidden on any join. Otherwise it is hidden once
        // two seats are listed and shown again when only one remains.
        if (GameStateManager.instance.isTournament && UIManager.Instance.waitingMessage.gameObject.activeSelf)
        {
            UIManager.Instance.waitingMessage.gameObject.SetActive(false);
        }
        else if (PlayerManager.Instance.AllPlayers.Count >= 2 && UIManager.Instance.waitingMessage.gameObject.activeSelf)
        {
            UIManager.Instance.waitingMessage.gameObject.SetActive(false);

        }
        else if (!UIManager.Instance.waitingMessage.gameObject.activeSelf && PlayerManager.Instance.AllPlayers.Count == 1)
        {
            UIManager.Instance.waitingMessage.gameObject.SetActive(true);
        }

        yield return null;

        PhotonNetwork.UnAllocateViewID(photonView.viewID);

    }

    /// <summary>
    /// Derives a seat number from the last digit of the Photon owner ID, with 0 mapped to 1: ID 7
    /// gives 7 and ID 20 gives 1. Only IDs above 9 are then moved past taken seats. For example, ID
    /// 23 starts at 3, becomes 4 if 3 is used, and becomes 5 if 4 is also used, for at most as many
    /// steps as there are listed seats.
    /// </summary>
    private int GetSequence()
    {
        int seq = 1;
        if (playerID % 10 == 0)
        {
            seq = 1;
        }
        else
        {
            seq = playerID % 10;
        }
        if (playerID > 9)
        {
            List<int> ints = new List<int>();
            for (int i = 0; i < PlayerManager.Instance.AllPlayers.Count; i++)
            {
                ints.Add(PlayerManager.Instance.AllPlayers[i].GetComponent<PlayerClass>().SequenceID);
            }
            for (int i = 0; i < ints.Count; i++)
            {
                if (ints.Contains(seq))
                {
                    seq++;
                }
                else
                {
                    break;
                }
            }
        }
        return seq;
    }

    
    IEnumerator ProfilePictureDownload(string url)
    {
        var www = new WWW(url);
        yield return www;
        // Builds the sprite from the whole downloaded texture, with its pivot at the bottom-left
        // corner.
        profilePicture.sprite = Sprite.Create(www.texture, new Rect(Vector2.zero, new Vector2(www.texture.width, www.texture.height)), Vector2.zero);

    }

    /// <summary>
    /// The cost of a call is the table's highest bet minus this seat's pile: with a highest bet of
    /// 100 and 40 already placed, the cost is 60. A balance of 61 or more counts as enough, exactly
    /// 60 satisfies HasSameAmountOfChipsForCall, and less satisfies
    /// HasLessAmountOfChipsThanCallAmount, so exactly one of the three holds.
    /// </summary>
    public bool HasEnoughChipsToCall()
    {
        bool hasEnough = false;
        if (totalAvailableChips > OnBoardGameManager.Instance.highestBetAmount - inGameChips.currentChipsCountOnTable)
        {
            hasEnough = true;
        }
        return hasEnough;
    }

    public bool HasSameAmountOfChipsForCall()
    {
        bool hasSame = false;
        if (totalAvailableChips == OnBoardGameManager.Instance.highestBetAmount - inGameChips.currentChipsCountOnTable)
        {
            hasSame = true;
        }
        return hasSame;
    }

    public bool HasLessAmountOfChipsThanCallAmount()
    {
        bool hasLess = false;
        if (totalAvailableChips < OnBoardGameManager.Instance.highestBetAmount - inGameChips.currentChipsCountOnTable)
        {
            hasLess = true;
        }
        return hasLess;
    }

    public bool HasNoChips()
    {
        bool hasNoChips = false;
        if (totalAvailableChips == 0)
        {
            hasNoChips = true;
        }
        return hasNoChips;
    }

    /// <summary>
    /// Checking is allowed once this seat's pile has reached the highest bet, for example 100
    /// placed against a highest bet of 100.
    /// </summary>
    public bool CanCheck()
    {
        bool canCheckBool = false;
        if (inGameChips.currentChipsCountOnTable >= OnBoardGameManager.Instance.highestBetAmount)
        {
            canCheckBool = true;
        }
        return canCheckBool;
    }
}
