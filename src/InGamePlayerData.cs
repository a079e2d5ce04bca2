/*
 * Packs the current hand into Photon Hashtables for a player who joins mid-game, and unpacks it on
 * that player's side. Each card is encoded as its suit's enum name, a comma and the numeric value.
 * Hole cards are keyed by SequenceID and community cards by board index. GameStateManager sends
 * these tables. InitializeGameData then applies hole cards, the phase and community cards, in that
 * order, before calling OnPhaseChange(true).
 */
using System.Collections.Generic;
using UnityEngine;

using Hashtable = ExitGames.Client.Photon.Hashtable;

public class InGamePlayerData : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last woken instance is the one reached by callers.
    /// </summary>
    public static InGamePlayerData Instance;

    void Awake()
    {
        Instance = this;        
    }

    #region GET_DATA_FROM_SERVER

    /// <summary>
    /// Skips the requesting player so their own hole cards are not sent. A ":" goes only after the
    /// first card; values 12 and 5 give "SuitName,12:SuitName,5".
    /// </summary>
    public Hashtable GetAllPlayersData(int requestingPlayerID)
    {
        Hashtable allPlayers = new Hashtable();
        string cardValue = string.Empty;
        PlayerClass player;

        for (int i = 0; i < PlayerManager.Instance.AllPlayersBackup.Count; i++)
        {
            cardValue = string.Empty;
            player = PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>();
            if(player.SequenceID != requestingPlayerID)
            {
                for (int j = 0; j < player.holeCards.Length; j++)
                {
                    cardValue += player.holeCards[j].CardSuit.ToString() + "," + (int)player.holeCards[j].CardValue;
                    if(j == 0)
                    {
                        cardValue += ":";
                    }
                }

                allPlayers.Add(player.SequenceID, cardValue);
            }
        }
        return allPlayers;
    }

    /// <summary>
    /// One entry per board slot, keyed 0 to Length - 1.
    /// </summary>
    public Hashtable GetCommunityCards()
    {
        Hashtable communityCards = new Hashtable();
        string cardValue = string.Empty;
        for (int i = 0; i < CardManager.Instance.CommunityCards.Length; i++)
        {
            cardValue = string.Empty;
            cardValue += CardManager.Instance.CommunityCards[i].CardSuit.ToString() + "," + (int)CardManager.Instance.CommunityCards[i].CardValue;
            communityCards.Add(i, cardValue);
        }

        return communityCards;
    }

    public string GetCurrentPhase()
    {
        return PhaseManager.Instance.ePhase.ToString();
    }
    #endregion

    public void InitializeGameData(Hashtable playerData, Hashtable communityCardsData, string currentPhase)
    {
        InitPlayerDetail(playerData);
        // The phase name is parsed case-sensitively.
        PhaseManager.Instance.ePhase = (Utils.Phase)System.Enum.Parse(typeof(Utils.Phase), currentPhase);
        InitCommunityCards(communityCardsData);

        PhaseManager.Instance.OnPhaseChange(true);
    }

    /// <summary>
    /// Each card's scene object is found by name, made of the suit's first character, an underscore
    /// and the value. The board is rebuilt as exactly five slots, so at least five entries are
    /// needed.
    /// </summary>
    public void InitCommunityCards(Hashtable communityCardsData)
    {
        List<Card> _communityCards = new List<Card>();
        foreach (System.Collections.DictionaryEntry item in communityCardsData)
        {
            string cardSuit = item.Value.ToString().Split(',')[0];
            string cardValue = item.Value.ToString().Split(',')[1];
            int realCardValue = int.Parse(cardValue);
            string cardName = cardSuit[0] + "_" + realCardValue;
            _communityCards.Add(GameObject.Find(cardName).GetComponent<Card>());
        }
        CardManager.Instance.CommunityCards = new Card[5];
        for(int i=0;i< CardManager.Instance.CommunityCards.Length;i++)
        {
            CardManager.Instance.CommunityCards[i] = _communityCards[i];
        }
        CardManager.Instance.PlaceCommunityCardsInProperPlaceForNewPlayer();

    }

    /// <summary>
    /// Each entry's string is split at ":" into cards, and their objects are found by name. They go
    /// into the matching player's new two-slot array, then each card is moved onto that player's
    /// holeCardTransform.
    /// </summary>
    public void InitPlayerDetail(Hashtable playerData)
    {
        List<Card> _holeCards = new List<Card>();
        foreach (System.Collections.DictionaryEntry item in playerData)
        {
            int playerID = (int)item.Key;
            _holeCards = new List<Card>();
            string[] holeCards = item.Value.ToString().Split(':');
            for (int i = 0; i < holeCards.Length; i++)
            {
                string cardSuit = holeCards[i].Split(',')[0];
                string cardValue = holeCards[i].Split(',')[1];
                string cardName = cardSuit[0] + "_" + int.Parse(cardValue); ;
                _holeCards.Add(GameObject.Find(cardName).GetComponent<Card>());
            }

            // Players absent from the data keep their existing hole cards.
            for(int i=0;i<PlayerManager.Instance.AllPlayersBackup.Count;i++)
            {
                if(PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>().SequenceID == playerID)
                {
                    PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>().holeCards = new Card[2];
                    for (int j = 0; j < _holeCards.Count; j++)
                    {
                        PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>().holeCards[j] = _holeCards[j];
                    }
                }
            }

            for (int i = 0; i < PlayerManager.Instance.AllPlayersBackup.Count; i++)
            {
                if (PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>().SequenceID == playerID)
                {
                    for (int j = 0; j < PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>().holeCards.Length; j++)
                    {
                        PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>().holeCards[j].transform.position = PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>().holeCardTransform[j].position;
                        PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>().holeCards[j].transform.rotation = PlayerManager.Instance.AllPlayersBackup[i].GetComponent<PlayerClass>().holeCardTransform[j].rotation;
                    }
                }
            }

        }
    }
}
