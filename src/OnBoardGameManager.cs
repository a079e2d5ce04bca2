/*
 * Tracks the table's betting state for one round: the highest bet seen and whether every player
 * still in the hand has matched it. UpdateHighestBetAmountOnTable only ever raises
 * highestBetAmount. CheckIfAllBetAmountEqual compares each non-folded player's chips on the table
 * against a reference player and stores the result in areAllBetAmountEqual. ResetOnBoardBetAmount
 * clears both values between rounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnBoardGameManager : MonoBehaviour
{
    public static OnBoardGameManager Instance;

    public int highestBetAmount;
    public bool areAllBetAmountEqual;
    public bool anyBetInThisRoundYet = false;
    public string lastCallByPlayer = string.Empty;


    private void Awake()
    {
        Instance = this;
    }

    public void UpdateHighestBetAmountOnTable(int betAmount)
    {
        // Uses >= so the value only rises. A lower bet leaves it unchanged until
        // ResetOnBoardBetAmount sets it to zero.
        if (betAmount >= highestBetAmount)
        {
            highestBetAmount = betAmount;
        }
    }

    public void ChangeBetStatus()
    {
        if (!anyBetInThisRoundYet)
        {
            anyBetInThisRoundYet = true;
        }
    }

    public bool CheckIfAllBetAmountEqual()
    {
        int equalAmountCount = 0;
        int hightestBettingPlayerIndex = 0;
        // Finds the first non-folded player whose chips on the table reach the highest bet; all-in
        // players also need more than zero. If no player qualifies, index 0 is used as the
        // reference.
        List<GameObject> allPlayerWithCards = PlayerManager.Instance.GetPlayerWithNoFold();

        for (int j = 0; j < allPlayerWithCards.Count; j++)
        {
            if (allPlayerWithCards[j].GetComponent<ActionManager>().hasDoneAllIn)
            {
                if (allPlayerWithCards[j].GetComponent<InGameChipManager>().currentChipsCountOnTable > 0 && allPlayerWithCards[j].GetComponent<InGameChipManager>().currentChipsCountOnTable >= highestBetAmount)
                {
                    hightestBettingPlayerIndex = j;
                    break;
                }
            }
            else
            {
                if (allPlayerWithCards[j].GetComponent<InGameChipManager>().currentChipsCountOnTable >= highestBetAmount)
                {
                    hightestBettingPlayerIndex = j;
                    break;
                }
            }
        }

        for (int i = 0; i < allPlayerWithCards.Count; i++)
        {
            if (i != hightestBettingPlayerIndex)
            {
                // All-in players with chips on the table count as matching whatever they put in.
                // Other players must equal the reference exactly.
                if (allPlayerWithCards[i].GetComponent<ActionManager>().hasDoneAllIn)
                {
                    if (allPlayerWithCards[i].GetComponent<InGameChipManager>().currentChipsCountOnTable > 0)
                    {
                        equalAmountCount++;
                    }
                }
                else
                {
                    if (allPlayerWithCards[i].GetComponent<InGameChipManager>().currentChipsCountOnTable == allPlayerWithCards[hightestBettingPlayerIndex].GetComponent<InGameChipManager>().currentChipsCountOnTable)
                    {
                        equalAmountCount++;
                    }
                }
            }
        }

        if (equalAmountCount > 0)
        {
            List<GameObject> playerPossibility = new List<GameObject>();
            for (int i = 0; i < PlayerManager.Instance.GetPlayerWithNoFold().Count; i++)
            {
                Debug.Log(PlayerManager.Instance.GetPlayerWithNoFold()[i].GetComponent<PlayerAccountManager>().playerName);
                if (PlayerManager.Instance.GetPlayerWithNoFold()[i].GetComponent<ActionManager>().hasDoneAllIn)
                {
                    if(PlayerManager.Instance.GetPlayerWithNoFold()[i].GetComponent<InGameChipManager>().currentChipsCountOnTable > 0)
                    {
                        playerPossibility.Add(PlayerManager.Instance.GetPlayerWithNoFold()[i]);
                    }
                }
                else
                {
                    playerPossibility.Add(PlayerManager.Instance.GetPlayerWithNoFold()[i]);
                }
            }
            // Matching means every eligible player except the reference is counted. For example,
            // with chips 100, 100, 100 the count is 2 out of 3 eligible players, so the result is
            // true. With 100, 100, 50 the count is 1, so the result is false.
            if (equalAmountCount == playerPossibility.Count - 1)
            {
                areAllBetAmountEqual = true;
            }
            else
            {
                areAllBetAmountEqual = false;
            }
        }

        // With no matches, the round counts as settled only when one player remains unfolded, no
        // player is active, or the single active player has reached the highest bet. Otherwise the
        // field keeps its earlier value.
        if(equalAmountCount == 0)
        {
            if (PlayerManager.Instance.GetPlayerWithNoFold().Count == 1)
            {
                areAllBetAmountEqual = true;
            }
            else
            {
                if(PlayerManager.Instance.GetActivePlayer().Count == 0)
                {
                    areAllBetAmountEqual = true;
                }
                if(PlayerManager.Instance.GetActivePlayer().Count == 1)
                {
                    GameObject lastActivePlayer = PlayerManager.Instance.GetActivePlayer()[0];
                    if (lastActivePlayer.GetComponent<InGameChipManager>().currentChipsCountOnTable >= highestBetAmount)
                    {
                        areAllBetAmountEqual = true;
                    }
                }
            }
        }

        return areAllBetAmountEqual;
    }

    public void ResetOnBoardBetAmount()
    {
        highestBetAmount = 0;
        // Clearing the flag here matters because CheckIfAllBetAmountEqual can leave it unchanged
        // in some cases.
        areAllBetAmountEqual = false;
    }
}
