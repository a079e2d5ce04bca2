using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player at the table, on every client: seat, role, cards and turn state.
/// </summary>
public class PlayerClass : Photon.MonoBehaviour, IPunObservable
{
    public int SequenceID;
    public bool isMasterClient;
    public int masterClientID;
    public bool isJoined;
    public bool isEnoughMoneyAvailable = true;
    public bool isInitialized;
    public bool isTurnCompleted;
    public Utils.PlayerRole pRole;
    public int mySeatIndex;
    public Transform playerSeat;
    public Transform playerRoleButtonTransform;
    public Card[] holeCards = new Card[2];
    public Transform[] holeCardTransform;
    public PlayerAccountManager playerAccountManager;
    public PlayerHand playerhand = new PlayerHand();

    void Awake()
    {
        playerAccountManager = GetComponent<PlayerAccountManager>();
    }

    /// <summary>
    /// The name is kept where the chat, the winners and the results read it, and shown on the seat.
    /// </summary>
    public string UserName
    {
        get { return playerAccountManager.playerName; }
        set
        {
            playerAccountManager.playerName = value;
            playerAccountManager.playerNameText.text = value;
        }
    }

    /// <summary>
    /// Only the owner sets these; the other clients read them from the owner's stream.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(isJoined);
            stream.SendNext(isTurnCompleted);
            stream.SendNext(UserName);
        }
        else
        {
            isJoined = (bool)stream.ReceiveNext();
            isTurnCompleted = (bool)stream.ReceiveNext();
            UserName = (string)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// HandEvaluationManager gives one hand, keyed by its name. A royal flush ranks as the highest
    /// straight flush.
    /// </summary>
    public void SetAvailableHands(Dictionary<string, HandDetails> availableHands)
    {
        foreach (KeyValuePair<string, HandDetails> hand in availableHands)
        {
            playerhand.pokerHand = hand.Key == Utils.POKER_HAND_ROYALFLUSH ? Utils.PokerHands.STRAIGHT_FLUSH : (Utils.PokerHands)Enum.Parse(typeof(Utils.PokerHands), hand.Key);
            playerhand._BestHandDetails = hand.Value;
        }
    }

    public void ShowCards()
    {
        foreach (Card card in holeCards)
        {
            if (card != null && !card.isShown)
            {
                card.FlipCard(true);
            }
        }
    }

    /// <summary>
    /// The hole cards go back to the deck face down, at once, whether the player folded or left.
    /// </summary>
    public void ReturnCardToDealer(bool isLeaving = false)
    {
        foreach (Card card in holeCards)
        {
            if (card != null)
            {
                card.transform.SetParent(CardManager.Instance.CardDeckTransform, false);
                card.transform.localPosition = Vector3.zero;
                card.transform.localRotation = Quaternion.identity;
                card.FlipCard(false);
            }
        }
    }

    /// <summary>
    /// Deals one hole card to its place; it is face up only to its owner.
    /// </summary>
    public IEnumerator MoveCardFromShuffledToPlayer(int cardIndex)
    {
        Card card = holeCards[cardIndex];
        card.transform.SetParent(holeCardTransform[cardIndex], false);
        card.transform.localPosition = Vector3.zero;
        if (photonView.isMine)
        {
            card.FlipCard(true);
        }
        yield break;
    }

    public void SetHoleCardTransform()
    {
        holeCardTransform = new Transform[] { transform.Find("HoleCard1"), transform.Find("HoleCard2") };
    }

    /// <summary>
    /// What every seat needs, remote players' too: their start never joins it.
    /// </summary>
    public void ArrangeAllComponentsForEachPlayer()
    {
        playerAccountManager.inGameChips = GetComponent<InGameChipManager>();
        playerAccountManager.inGameChips.InitializeBettingCoinText(playerSeat.Find("PlayersBetChipPosition/BettingChips/AmountText").GetComponent<Text>());
    }
}

/// <summary>
/// The best hand a player holds at the showdown.
/// </summary>
public class PlayerHand
{
    public Utils.PokerHands pokerHand;
    public HandDetails _BestHandDetails;

    public void ResetPlayerAvailableHand()
    {
        pokerHand = Utils.PokerHands.NO_HAND;
        _BestHandDetails = null;
    }
}
