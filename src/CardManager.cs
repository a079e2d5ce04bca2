/*
 * Owns the 52-card deck, keeps all clients on the same shuffled order and animates the deal. Each
 * card object is named from its suit's first letter and its value. SendShuffledCardsToOther relies
 * on that name to find the card matching each broadcast suit and value. StartDistributingCards
 * then takes the first CommunityCardsTransform.Length cards as community cards and two hole cards
 * per player, advancing ShuffledCardStartIndex. Coroutines animate the deal and report to the
 * master client. Community cards are revealed per street, and ShowDown hands over to
 * CardEvaluationManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static Utils;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CardManager : Photon.MonoBehaviour
{

    public static CardManager Instance;
    public GameObject emptyCardPrefab;
    private DeckOfCards cardDeck;


    /// <summary>
    /// Deck order shared across clients; filled locally by ShuffleCards, then replaced by
    /// SendShuffledCardsToOther.
    /// </summary>
    public Card[] ShuffledCards;
    public Card[] CommunityCards;
    public Transform CardDeckTransform;
    public Transform[] CommunityCardsTransform;

    /// <summary>
    /// Next undealt position in ShuffledCards.
    /// </summary>
    private int shuffledCardStartIndex;

    /// <summary>
    /// Ends the dealing loop in DistributerCardOneByOne once set.
    /// </summary>
    public bool allPlayersHaveGotCard;
    public GameObject backButtonObject;
    /// <summary>
    /// Set when a shuffle is started or received; EvaluateCards clears it.
    /// </summary>
    public bool isCardReceived = false;

    void Awake()
    {
        Instance = this;
    }

    public int ShuffledCardStartIndex
    {
        get { return shuffledCardStartIndex; }
        set { shuffledCardStartIndex = value; }
    }    
    void Start()
    {
        cardDeck = GetComponent<DeckOfCards>();
        // Generate a deck of 52 cards
        cardDeck.SetUpDeck(emptyCardPrefab);
        foreach (Card card in cardDeck.deck)
        {
            // This name is the key GameObject.Find uses in SendShuffledCardsToOther, so it must
            // stay in this format and be unique per card.
            card.name = card.CardSuit.ToString()[0] + "_" + (int)card.CardValue;
            card.transform.SetParent(CardDeckTransform);
            card.SetCardProperty();
            card.FlipCard(false);
        }    
    }

    public void ResetDeckCard()
    {
        foreach(Card card in cardDeck.deck)
        {
            card.transform.SetParent(CardDeckTransform);
            card.transform.localPosition = new Vector2(0, 0);
            card.transform.rotation = Quaternion.Euler(0,0,0);
            // Returns each card to the deck pile at its 0.6 scale, unrotated and face down.
            card.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
            card.FlipCard(false);
        }
    }
    
    [PunRPC]
    public void ShuffleCards()
    {
        Instance.isCardReceived = true;
        cardDeck.ShuffleCards();
        ShuffledCards = cardDeck.getDeck;
        
        // Keys are positions 0 to 51, and values are "Suit,value". The broadcast goes through the
        // server to all clients, including this one, so the sender also rebuilds ShuffledCards in
        // SendShuffledCardsToOther.
        Hashtable hCards = new Hashtable();
        for (int index = 0; index < ShuffledCards.Length; index++)
        {
            hCards.Add(index, ShuffledCards[index].CardSuit.ToString() + "," + ((int)ShuffledCards[index].CardValue).ToString());
        }

        GetComponent<PhotonView>().RPC("SendShuffledCardsToOther", PhotonTargets.AllViaServer, hCards);
    }

    public void InitCommunityCardsOnTable()
    {
        int iCardIndex = 0;
        CommunityCards = new Card[CommunityCardsTransform.Length];
        foreach (Transform t in CommunityCardsTransform)
        {
            // The first cards of the shuffled order become the community cards, one per slot; with
            // five slots, dealing continues from index 5.
            CommunityCards[iCardIndex] = ShuffledCards[iCardIndex];
            iCardIndex += 1;
        }

        ShuffledCardStartIndex = CommunityCardsTransform.Length;
    }

    /// <summary>
    /// Distribute card to each players one by one
    /// </summary>
    public void DistributeCardsToEachPlayer()
    {
        GameStateManager.instance.eCurrentState = GameStateMachine.CARD_DISTRIBUTION_IN_PROGRESS;

        backButtonObject.SetActive(false);

        foreach (GameObject player in PlayerManager.Instance.GetAllJoinedPlayers())
        {
            Card[] playerCards = new Card[2];
            // Each player in join order takes the next two cards. With the start index at 5 and
            // three players, they get 5–6, 7–8 and 9–10, leaving the index at 11.
            for (int i = 0; i < 2; i++)
            {
                playerCards[i] = ShuffledCards[ShuffledCardStartIndex + i];
            }
            PlayerClass playerClass = player.GetComponent<PlayerClass>();
            playerClass.holeCards = playerCards;
            ShuffledCardStartIndex += 2;
        }

        StartCoroutine(DistributerCardOneByOne());
        
    }

    public void PlaceCommunityCardsInProperPlaceForNewPlayer()
    {
        for (int index = 0; index < CommunityCardsTransform.Length; index++)
        {
            // Puts the existing community cards into their slots with the image hidden, for a
            // client joining mid-round.
            CommunityCards[index].GetComponent<Image>().enabled = false;
            CommunityCards[index].transform.position = CommunityCardsTransform[index].position;
            CommunityCards[index].transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
        }
    }

    #region CommunityCards

    public void PerformCommunityCardShow(string phase)
    {
        switch (phase)
        {
            case "Flop":
                SoundManager._instance.PlayButtonSound(SoundManager.SoundType.Flop);
                // Each street reveals from index 0 up to its count. ShowCommunityCards skips cards
                // already shown, so the turn flips only the fourth card and the river only the
                // fifth.
                StartCoroutine(ShowCommunityCards(0, 3));
                break;

            case "Turn":
                SoundManager._instance.PlayButtonSound(SoundManager.SoundType.AfterFlop);
                StartCoroutine(ShowCommunityCards(0, 4));
                break;

            case "River":
                SoundManager._instance.PlayButtonSound(SoundManager.SoundType.AfterFlop);
                StartCoroutine(ShowCommunityCards(0, 5));
                break;
        }


    }
    IEnumerator DistributerCardOneByOne()
    {
        yield return new WaitForSeconds(0.5f);


        int counter = 0;
        int cardIndex = 0;
        int startPlayerIndex = 0;
        int tempIndex = 0;
        // Dealing starts at the small blind's position. If none is found it starts at index 0, and
        // if several match the last one wins.
        foreach (GameObject player in PlayerManager.Instance.GetAllJoinedPlayers())
        {
            if (player.GetComponent<PlayerClass>().pRole == PlayerRole.SMALL_BLIND)
                startPlayerIndex = PlayerManager.Instance.GetAllJoinedPlayers().IndexOf(player);
                
        }
        tempIndex = startPlayerIndex;
        // Each pass of the for loop deals once to every player, wrapping round from the small
        // blind. counter reaches the player count after the first pass, which moves cardIndex to
        // the second hole card. Reaching twice the count sets the flag, so there are two passes.
        // With 3 players and the small blind at 1, the order is 1, 2, 0 for card 0, then 1, 2, 0
        // for card 1. If the flag is already true on entry, no card is dealt.
        while (!allPlayersHaveGotCard)
        {
            for (int i = 0; i < PlayerManager.Instance.GetAllJoinedPlayers().Count; i++)
            {
                SoundManager._instance.PlayButtonSound(SoundManager.SoundType.CardDeal);
                PlayerClass player = PlayerManager.Instance.GetAllJoinedPlayers()[tempIndex].GetComponent<PlayerClass>();
                StartCoroutine(player.MoveCardFromShuffledToPlayer(cardIndex));
                counter += 1;
                if (counter > PlayerManager.Instance.GetAllJoinedPlayers().Count * 2 - 1)
                {
                    allPlayersHaveGotCard = true;
                }
                if (counter == PlayerManager.Instance.GetAllJoinedPlayers().Count)
                {
                    cardIndex = cardIndex + 1;
                }
                
                // Half a second between cards paces the animation.
                yield return new WaitForSeconds(0.5f);
                if (tempIndex < PlayerManager.Instance.GetAllJoinedPlayers().Count - 1)
                {
                    tempIndex = tempIndex + 1;
                }
                else
                    tempIndex = 0;
            }
        }


        StartCoroutine(PlaceCommunityCardInProperPlace());
    }

    IEnumerator PlaceCommunityCardInProperPlace()
    {
        int i = 0;
        // ShuffledCards from index 0 are the same objects as CommunityCards, so this lays the
        // community cards into their slots hidden, 0.1 s apart.
        foreach (Transform t in CommunityCardsTransform)
        {
            ShuffledCards[i].GetComponent<Image>().enabled = false;
            ShuffledCards[i].transform.position = t.position;
            ShuffledCards[i].transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
            i++;
            
            yield return new WaitForSeconds(0.1f);
        }
        yield return new WaitForSeconds(1.0f);
        // The round only starts once the deal animation has finished; non-leaders then tell the
        // master client they have their cards.
        GameStateManager.instance.eCurrentState = GameStateMachine.ROUND_IN_PROGRESS;

        backButtonObject.SetActive(true);

        if (!PlayerInfo.instance.isLeader)
        {
            GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("NotifyStatusToServer", PhotonTargets.MasterClient, "all_player_got_cards");
        }
    }

    IEnumerator ShowCommunityCards(int startIndex, int endIndex)
    {
        for (int i = startIndex; i < endIndex; i++)
        {
            // Stops if the requested range runs past the end of CommunityCards.
            if (i >= CommunityCards.Length)
            {
                Debug.LogError("******Error!******Community Cards has no data.");
                break;
            }
            if (!CommunityCards[i].isShown)
            {
                yield return new WaitForSeconds(0.100f);
                CommunityCards[i].GetComponent<Image>().enabled = true;
                CommunityCards[i].FlipCard(true);

            }
        }
    }
    #endregion
    #region show-down
    /// <summary>
    /// Called by the leader when he decides to cuase a showdown
    /// </summary>
    public void ShowDown(bool show = true)
    {
        // With show false, the cards stay hidden but evaluation still runs.
        for (int iPlayerIndex = 0; iPlayerIndex < PlayerManager.Instance.GetAllJoinedPlayers().Count; iPlayerIndex++)
        {
            PlayerClass player = PlayerManager.Instance.GetAllJoinedPlayers()[iPlayerIndex].GetComponent<PlayerClass>();
            if (!PlayerManager.Instance.GetAllJoinedPlayers()[iPlayerIndex].GetComponent<ActionManager>().hasFolded && show)
            {
                player.ShowCards();
            }
        }
        CardEvaluationManager.Instance.EvaluateCards();
    }

    #endregion
    public void ResetCardComponent()
    {
        // Resets only the community cards; ResetDeckCard handles the whole deck.
        foreach (Card card in CommunityCards)
        {
            card.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            card.FlipCard(false);
            card.transform.localRotation = Quaternion.identity;
            card.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
        }
    }


    [PunRPC]
    public void StartDistributingCards()
    {
        // Ignored once a deal has started or a round is running, so a repeated call does not deal
        // again.
        if (GameStateManager.instance.eCurrentState == GameStateMachine.CARD_DISTRIBUTION_IN_PROGRESS || GameStateManager.instance.eCurrentState == GameStateMachine.ROUND_IN_PROGRESS)
            return;

        InitCommunityCardsOnTable();
        DistributeCardsToEachPlayer();
    }

    [PunRPC]
    public void SendShuffledCardsToOther(Hashtable hCards)
    {
        isCardReceived = true;
        List<Card> cards = new List<Card>();
        // Each entry's "Suit,value" is turned back into the card's object name and looked up with
        // GameObject.Find, so the card objects must be active in the scene.
        foreach (System.Collections.DictionaryEntry entry in hCards)
        {
            string suit = entry.Value.ToString().Split(","[0])[0];
            string cardValue = entry.Value.ToString().Split(","[0])[1];
            int value = int.Parse(cardValue);
            string cardInString = suit[0] + "_" + value;
            cards.Add(GameObject.Find(cardInString).GetComponent<Card>());
        }

        // Exactly 52 cards are copied, in the hashtable's enumeration order; fewer entries would
        // make cards[i] throw.
        ShuffledCards = new Card[52];
        for (int i = 0; i < 52; i++)
        {
            ShuffledCards[i] = cards[i];
        }
        // Non-leaders acknowledge receipt of the shuffle to the master client.
        if (!PlayerInfo.instance.isLeader)
        {
            GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("NotifyStatusToServer", PhotonTargets.MasterClient, "shuffle_cards_received_event");
        }
    }
}
