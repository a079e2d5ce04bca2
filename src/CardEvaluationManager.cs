/*
 * Settles a finished hand: it ranks every unfolded player's hand, splits each pot among the best
 * hands, then pays out and announces the winners. EvaluateCards asks HandEvaluationManager for
 * each live player's hands, then walks PotManager's pots from last to first. Before running
 * FindResult on each pot's share holders, it stores that pot's index in currentPotIndex.
 * FindResult and three tie-breaks narrow the field in turn: hand rank, sum of the best hand,
 * highest card, then sum of other cards. Each ends in DeclareWinnerForCurrentPot, which reads
 * currentPotIndex, so they must only run inside that loop. GetChipsFromPot then moves the
 * accumulated winnings.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.UI;
using static Utils;

public class CardEvaluationManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one other scripts reach.
    /// </summary>
    public static CardEvaluationManager Instance;
    /// <summary>
    /// Index into PotManager.instance.allPots of the pot being settled; DeclareWinnerForCurrentPot
    /// pays from whichever pot this points at.
    /// </summary>
    int currentPotIndex;

    void Awake()
    {
        Instance = this;
    }

    public void EvaluateCards()
    {
        // The state is set to GAME_OVER before the check below, so the evaluation branch runs on
        // every call.
        GameStateManager.instance.eCurrentState = GameStateMachine.GAME_OVER;
        CardManager.Instance.isCardReceived = false;
        if (GameStateManager.instance.eCurrentState == GameStateMachine.ROUND_IN_PROGRESS || GameStateManager.instance.eCurrentState == GameStateMachine.GAME_OVER)
        {
            currentPotIndex = 0;
            #region Evaluate Available Hands

            // Folded players get no available hands set, and the later ranking steps skip them as
            // well.
            for (int iPlayerIndex = 0; iPlayerIndex < PlayerManager.Instance.GetAllJoinedPlayers().Count; iPlayerIndex++)
            {

                PlayerClass player = PlayerManager.Instance.GetAllJoinedPlayers()[iPlayerIndex].GetComponent<PlayerClass>();
                if (!player.gameObject.GetComponent<ActionManager>().hasFolded)
                {
                    Dictionary<string, HandDetails> dAvailableHands = HandEvaluationManager.Instance.EvaluateHand(player.holeCards, CardManager.Instance.CommunityCards);
                    player.SetAvailableHands(dAvailableHands);
                }

            }

            #endregion
            // Pots are settled from the last index down. Winnings are added with +=, so a player
            // who takes several pots ends with their sum in chipsWonFromCurrentRound.
            for (int potindex = PotManager.instance.allPots.Count - 1; potindex >= 0; potindex--)
            {
                currentPotIndex = potindex;
                FindResult(PotManager.instance.allPots[currentPotIndex].potShareHolder);
            }            

            // Payout runs once, after every pot has been credited.
            GetChipsFromPot();
            Debug.LogError("EvaluateCards");
        }
        TableManager.Instace.WinnerTakesAll();
    }

    #region Table-Evaluation

    #region Find-Result

    /// <summary>
    /// find result of the playerslist
    /// </summary>    
    public void FindResult(List<PlayerClass> playersToFindResutl)
    {
        // Pairs each non-null, unfolded share holder with their hand rank as an int. Adding the
        // same player twice would make Dictionary.Add throw, so each share holder must appear once
        // in the list.
        List<PlayerClass> playersWithHighestHand = new List<PlayerClass>();
        Dictionary<PlayerClass, int> playerWithHandCollection = new Dictionary<PlayerClass, int>();
        for (int iPlayerIndex = 0; iPlayerIndex < playersToFindResutl.Count; iPlayerIndex++)
        {
            if (playersToFindResutl[iPlayerIndex] != null)
            {
                if (!playersToFindResutl[iPlayerIndex].GetComponent<ActionManager>().hasFolded)
                {

                    PlayerClass player = playersToFindResutl[iPlayerIndex].GetComponent<PlayerClass>();
                    playerWithHandCollection.Add(player, (int)player.playerhand.pokerHand);

                }
            }
        }

        // Descending order puts the strongest rank first, treating larger enum values as stronger
        // hands. The loop keeps the first entry and every later one equal to it: ranks 7, 7, 4
        // give highHand 7 and two players, while 4 fails the >= test.
        var newPlayerWithHandCollection = playerWithHandCollection.OrderByDescending(pair => pair.Value);

        int highHand = 0;
        foreach (KeyValuePair<PlayerClass, int> st in newPlayerWithHandCollection)
        {
            if (st.Value >= highHand)
            {
                highHand = st.Value;
                playersWithHighestHand.Add(st.Key);
            }
        }

        // With only one player in the Photon room, the local player takes the pot whatever the
        // ranking.
        if (PhotonNetwork.playerList.Length == 1)
        {
            playersWithHighestHand.Clear();
            playersWithHighestHand.Add(PlayerInfo.instance.thisPlayer);
        }
        // A single top rank takes the whole pot; otherwise the tied holders are recomputed from
        // the share holders and passed to the tie-breaks.
        if (playersWithHighestHand.Count == 1)
        {
            DeclareWinnerForCurrentPot(playersWithHighestHand[0], 1);
        }
        else
        {
            List<PlayerClass> phands = GetHighestHandHolders(highHand, playersToFindResutl);
            // Empty when no share holder is both non-null and unfolded; the pot then goes to the
            // local player.
            if (phands.Count == 0)
            {
                DeclareWinnerForCurrentPot(PlayerInfo.instance.thisPlayer, 1);
                return;
            }
            CheckForSumOfHighestHand(phands);
        }

    }
    #endregion

    #region Conflict-Management

    /// <summary>
    /// cehck for highest hand
    /// </summary>
    /// <param name="highestHandHolders"></param>
    public void CheckForSumOfHighestHand(List<PlayerClass> highestHandHolders)
    {
        // SortPlayersByCondition returns the players in descending order, so index 0 holds the
        // largest sumOfAvailableHands. How many players match that sum decides whether one wins
        // outright or the tied ones move on to the highest-card check.
        PlayerClass[] arBestHand = new PlayerClass[highestHandHolders.Count];
        arBestHand = SortPlayersByCondition(highestHandHolders, arBestHand, "sumofbesthand");
        int sumOfHands = arBestHand[0].playerhand._BestHandDetails.sumOfAvailableHands;
        int ppCounterOfContinuousSumOfHand = 0;
        foreach (PlayerClass player in highestHandHolders)
        {
            if (player.playerhand._BestHandDetails.sumOfAvailableHands == sumOfHands)
            {
                ppCounterOfContinuousSumOfHand += 1;
            }
        }

        if (ppCounterOfContinuousSumOfHand == 1)
        {
            DeclareWinnerForCurrentPot(arBestHand[0]);
        }
        else
        {
            CheckForHighestCard(highestHandHolders.FindAll(player => player.playerhand._BestHandDetails.sumOfAvailableHands == sumOfHands));
        }
    }

    /// <summary>
    /// Check for highest cards
    /// </summary>
    /// <param name="highestHandHolders"></param>
    public void CheckForHighestCard(List<PlayerClass> highestHandHolders)
    {
        // Same pattern as the previous step, applied to highestCard. A unique maximum wins the
        // whole pot, and players sharing it go on to compare their other cards.
        PlayerClass[] arHighestCard = new PlayerClass[highestHandHolders.Count];
        arHighestCard = SortPlayersByCondition(highestHandHolders, arHighestCard, "highestcard");
        int highestCard = arHighestCard[0].playerhand._BestHandDetails.highestCard;
        int ppCounterOfSameHighestCard = 0;
        foreach (PlayerClass player in highestHandHolders)
        {
            if (player.playerhand._BestHandDetails.highestCard == highestCard)
            {
                ppCounterOfSameHighestCard += 1;

            }
        }
        if (ppCounterOfSameHighestCard == 1)
        {
            DeclareWinnerForCurrentPot(arHighestCard[0]);
        }
        else
        {
            CheckForSumOfOtherCards(highestHandHolders.FindAll(player => player.playerhand._BestHandDetails.highestCard == highestCard));
        }
    }

    /// <summary>
    /// Check for sum of other cards
    /// </summary>
    public void CheckForSumOfOtherCards(List<PlayerClass> highestHandHolders)
    {
        // Last tie-break, with no further fallback: every player whose other-card sum equals the
        // maximum gets an equal share.
        PlayerClass[] arOtherCardst = new PlayerClass[highestHandHolders.Count];

        arOtherCardst = SortPlayersByCondition(highestHandHolders, arOtherCardst, "sumofothercards");

        int sumOfOtherCards = SumOfCards(arOtherCardst[0]);
        List<PlayerClass> playersWithHugerCardSum = new List<PlayerClass>();
        int sameHighestCounter = 0;
        foreach (PlayerClass player in highestHandHolders)
        {
            if (SumOfCards(player) == sumOfOtherCards)
            {
                playersWithHugerCardSum.Add(player);
                sameHighestCounter += 1;
            }
        }
        foreach (PlayerClass p in playersWithHugerCardSum)
        {
            // Each tied player receives chipsInPot / sameHighestCounter, computed with integer
            // division, so a 101-chip pot split two ways pays 50 to each.
            DeclareWinnerForCurrentPot(p, sameHighestCounter);

        }
        sameHighestCounter = 0;

    }

    /// <summary>
    /// calculate sum 
    /// </summary>
    /// <param name="p"></param>
    /// <returns></returns>
    public int SumOfCards(PlayerClass p)
    {
        // Adds the numeric CardValue of each card in otherCards, so values 10 and 3 give 13; an
        // empty list gives 0.
        int sum = 0;

        foreach (Card card in p.playerhand._BestHandDetails.otherCards)
            sum += (int)card.CardValue;
        return sum;
    }
    #endregion

    #region Winner-Declaration

    public void DeclareWinnerForCurrentPot(PlayerClass player, int splitPotAmount = 1)
    {
        // Adds to the player's winnings rather than replacing them, so shares from several pots
        // accumulate. The divisor must not be 0.
        player.playerAccountManager.chipsWonFromCurrentRound += (PotManager.instance.allPots[currentPotIndex].chipsInPot / splitPotAmount);
    }
    #endregion

    public void GetChipsFromPot()
    {
        // Folded players are skipped; only unfolded players credited above are paid.
        foreach (GameObject player in PlayerManager.Instance.GetAllJoinedPlayers())
        {
            if (player.GetComponent<ActionManager>().hasFolded)
                continue;
         
            PlayerClass playerscript = player.GetComponent<PlayerClass>();
            if (playerscript.playerAccountManager.chipsWonFromCurrentRound > 0)
            {
                // Only the leader posts chat messages, since each one reaches all clients; every
                // client still runs GetAllChips below.
                if (PlayerInfo.instance.isLeader)
                {
                    string content = string.Empty;
                    // Encodes otherCards as comma-separated "suit/value" integer pairs, such as
                    // "2/10,0/3". This is the format ChatManager.GetMessage parses back into card
                    // images.
                    for (int i = 0; i < playerscript.playerhand._BestHandDetails.otherCards.Count; i++)
                    {
                        if(i != 0)
                        {
                            content +=",";
                        }
                        content += ((int)playerscript.playerhand._BestHandDetails.otherCards[i].CardSuit).ToString()+"/"+((int)playerscript.playerhand._BestHandDetails.otherCards[i].CardValue).ToString();
                    }
                    
                    // With no other cards the announcement is skipped, but the chips are still
                    // collected below.
                    if(content.Length > 0)
                    {
                        if (GameStateManager.instance.isTournament)
                        {
                            // When a single unfolded player remains, the message omits the hand
                            // and the cards.
                            if(PlayerManager.Instance.GetPlayerWithNoFold().Count == 1)
                            {
                                ChatManager._intance.TakeDown("Tournament", playerscript.playerAccountManager.playerName + " takes down the pot with " + playerscript.playerAccountManager.chipsWonFromCurrentRound.ToString() + " chips");
                            }
                            else
                            { 
                                ChatManager._intance.SendWinner("Tournament",  playerscript.playerAccountManager.playerName + " won " + playerscript.playerAccountManager.chipsWonFromCurrentRound.ToString() + " chips with " + playerscript.playerhand._BestHandDetails.winningHand, content);
                            }
                        }
                        else
                        {
                            if (PlayerManager.Instance.GetPlayerWithNoFold().Count == 1)
                            {
                                ChatManager._intance.TakeDown("Dealer", playerscript.playerAccountManager.playerName + " takes down the pot with " + playerscript.playerAccountManager.chipsWonFromCurrentRound.ToString() + " chips");
                            }
                            else
                            {
                                ChatManager._intance.SendWinner("Dealer", playerscript.playerAccountManager.playerName + " won " + playerscript.playerAccountManager.chipsWonFromCurrentRound.ToString() + " chips with " + playerscript.playerhand._BestHandDetails.winningHand, content);
                            }
                        }
                    }                            
                }
                PotManager.instance.GetAllChips(player);
            }
        }
    }
    #region Helper-Functions
    /// <summary>
    /// Repeats FindResult's filter and returns, in input order, every non-null, unfolded player
    /// whose rank equals highestHand.
    /// </summary>
    public List<PlayerClass> GetHighestHandHolders(int highestHand, List<PlayerClass> playersToCheckForHighestHand)
    {
        List<PlayerClass> arTempholders = new List<PlayerClass>();
        for (int ppIndex = 0; ppIndex < playersToCheckForHighestHand.Count; ppIndex++)
        {
            if (playersToCheckForHighestHand[ppIndex] != null)
            {
                if (!playersToCheckForHighestHand[ppIndex].GetComponent<ActionManager>().hasFolded)
                {

                    if ((int)playersToCheckForHighestHand[ppIndex].GetComponent<PlayerClass>().playerhand.pokerHand == highestHand)
                        arTempholders.Add(playersToCheckForHighestHand[ppIndex].GetComponent<PlayerClass>());

                }
            }
        }
        return arTempholders;
    }

    /// <summary>
    /// playerArray must be at least as long as playerList. SortAllPlayers orders the array
    /// ascending, and the reverse makes index 0 the largest. Ties have no guaranteed order, and the
    /// returned array is the one passed in.
    /// </summary>
    public PlayerClass[] SortPlayersByCondition(List<PlayerClass> playerList, PlayerClass[] playerArray, string condition)
    {
        for (int i = 0; i < playerList.Count; i++)
        {
            playerArray[i] = playerList[i];
        }
        playerArray = SortAllPlayers(playerArray, condition);
        Array.Reverse(playerArray);
        return playerArray;
    }

    /// <summary>
    /// Sorts in place by exchange: for each pair i&lt;j it swaps when position i holds the larger
    /// value, giving ascending order. Condition strings must match exactly; any other string leaves
    /// the array unchanged. SumOfCards is recomputed on every comparison.
    /// </summary>
    public PlayerClass[] SortAllPlayers(PlayerClass[] allPlayers, string condition)
    {
        for (int i = 0; i < allPlayers.Length; i++)
        {
            for (int j = i + 1; j < allPlayers.Length; j++)
            {

                if (condition == "highestcard")
                {
                    if (allPlayers[i].playerhand._BestHandDetails.highestCard > allPlayers[j].playerhand._BestHandDetails.highestCard)
                    {
                        PlayerClass temp = allPlayers[i];

                        allPlayers[i] = allPlayers[j];
                        allPlayers[j] = temp;
                    }
                }

                if (condition == "sumofbesthand")
                {
                    if (allPlayers[i].playerhand._BestHandDetails.sumOfAvailableHands > allPlayers[j].playerhand._BestHandDetails.sumOfAvailableHands)
                    {
                        PlayerClass temp = allPlayers[i];

                        allPlayers[i] = allPlayers[j];
                        allPlayers[j] = temp;
                    }
                }
                if (condition == "sumofothercards")
                {
                    if (SumOfCards(allPlayers[i]) > SumOfCards(allPlayers[j]))
                    {
                        PlayerClass temp = allPlayers[i];

                        allPlayers[i] = allPlayers[j];
                        allPlayers[j] = temp;
                    }
                }
            }
        }
        return allPlayers;
    }

    #endregion
    #endregion
}
