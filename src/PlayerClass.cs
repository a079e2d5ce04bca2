using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player at the table, on every client: seat, role, cards and turn state.
/// </summary>
public class PlayerClass : Photon.MonoBehaviour, IPunObservable
{
    public int SequenceID;
    public bool isMasterClient;
    public int masterClientID;
    public bool isJoined;
    public bool isEnoughMoneyAvailable;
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

    public string UserName
    {
        get { throw new System.NotImplementedException("issue 6"); }
        set { throw new System.NotImplementedException("issue 6"); }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        throw new System.NotImplementedException("issue 6");
    }

    public void SetAvailableHands(Dictionary<string, HandDetails> availableHands)
    {
        throw new System.NotImplementedException("issue 6");
    }

    public void ShowCards()
    {
        throw new System.NotImplementedException("issue 6");
    }

    public void ReturnCardToDealer(bool isLeaving = false)
    {
        throw new System.NotImplementedException("issue 6");
    }

    public IEnumerator MoveCardFromShuffledToPlayer(int cardIndex)
    {
        throw new System.NotImplementedException("issue 6");
    }

    public void SetHoleCardTransform()
    {
        throw new System.NotImplementedException("issue 6");
    }

    public void ArrangeAllComponentsForEachPlayer()
    {
        throw new System.NotImplementedException("issue 6");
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
        throw new System.NotImplementedException("issue 6");
    }
}
