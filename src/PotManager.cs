using System.Collections.Generic;
using UnityEngine;

/// <summary>  
/// Handeling Pot Calculation According To User Call/Raise.
/// </summary>  
public class PotManager : MonoBehaviour {


    public static PotManager instance;
    /// <summary>  
    /// Field for pot amount text.  
    /// </summary>  
    public UnityEngine.UI.Text PotValue;
    /// <summary>  
    /// DataBinding We Have To Save While Flop Time Or Creating A new Pot.  
    /// </summary>  
    public int totalChipsInPot;
    /// <summary>  
    /// Current player chips for handeling chips move towards pot animation.  
    /// </summary>  
    public GameObject[] playerChips;
    /// <summary>  
    /// Winner Chips Animation.  
    /// </summary>  
    public GameObject[] winnerChips;

    //To calculate pot money  
    /// <summary>  
    /// Lets see what is all pots.  
    /// </summary>  
    public List<Pot> allPots;
    /// <summary>  
    /// TO determine when required to create a new pot.  
    /// </summary>  
    public bool shouldCreateNewPot;
    /// <summary>  
    /// LowestAllAmount for puting all the chips in pot.  
    /// </summary>  
    int lowestAllAmount;

    private void Awake() {
        instance = this;
    }

    /// <summary>  
    /// Putting All The Betted Chips In Pot.  
    /// </summary>  
    public void PutAllChipsInPot() {
        List<GameObject> playerList = PlayerManager.Instance.GetAllJoinedPlayers();
        // index is the last pot at entry, so pots added later in this call get nothing here.
        // allPots is expected to hold at least one pot.
        int index = allPots.Count - 1;
        // If anyone is not all-in, only all-in players with chips still on the table set the cap.
        // Otherwise the lowest stake among all joined players sets it, and a new pot is flagged
        // only when that is below the highest bet.
        if (PlayerManager.Instance.GetPlayerWithNoAllIn().Count != 0) {
            lowestAllAmount = int.MaxValue;
            foreach (GameObject p in playerList) {
                if (p.GetComponent<ActionManager>().hasDoneAllIn && p.GetComponent<InGameChipManager>().currentChipsCountOnTable > 0) {
                    FindLowestAllInAmount(p);
                    shouldCreateNewPot = true;
                }
            }
        }
        else {
            lowestAllAmount = int.MaxValue;
            foreach (GameObject p in playerList) {
                FindLowestAllInAmount(p);
            }
            if (lowestAllAmount < OnBoardGameManager.Instance.highestBetAmount) {
                shouldCreateNewPot = true;
            }
        }
        // Example with a new pot flagged: stakes of 100 (all-in), 300 and 300 each put 100 into
        // the last pot, leaving 0, 200 and 200 for the new pot created below.
        foreach (GameObject p in playerList) {
            if (p.GetComponent<InGameChipManager>().currentChipsCountOnTable > 0) {
                playerChips[p.GetComponent<PlayerClass>().mySeatIndex].GetComponent<Animation>().Play("ChipFromPlayer" + (p.GetComponent<PlayerClass>().mySeatIndex + 1) + "ToPot");
                if (shouldCreateNewPot) {
                    if (p.GetComponent<InGameChipManager>().currentChipsCountOnTable > 0) {
                        if (allPots.Count <= index || index < 0) {
                            Debug.LogError("OutOfIndex in allPots... Please Fixed This Alex 28/02/17 :- " + index);
                        }
                        else {
                            allPots[index].chipsInPot += lowestAllAmount;
                        }
                        p.GetComponent<InGameChipManager>().currentChipsCountOnTable -= lowestAllAmount;
                    }
                }
                else {
                    if (allPots.Count <= index || index < 0) {
                        Debug.LogError("OutOfIndex in allPots... Please Fixed This Alex 28/02/17 :- " + index);
                    }
                    else {
                        allPots[index].chipsInPot += p.GetComponent<InGameChipManager>().currentChipsCountOnTable;
                    }
                    p.GetComponent<InGameChipManager>().currentChipsCountOnTable = 0;
                }
                p.GetComponent<InGameChipManager>().UpdateCurrentBetAmountText(false);
            }
        }

        // The total is summed before new pots are created below, so chips they take in are not
        // shown until the next call.
        totalChipsInPot = 0;
        for (int i = 0; i < allPots.Count; i++) {
            totalChipsInPot += allPots[i].chipsInPot;
        }
        UpdatePotAmountText();

        // One or no player left without an all-in gets layered pots. Two or more get a single pot
        // shared by all active players.
        if (shouldCreateNewPot) {
            shouldCreateNewPot = false;
            if (PlayerManager.Instance.GetPlayerWithNoAllIn().Count != 0) {
                if (PlayerManager.Instance.GetPlayerWithNoAllIn().Count == 1) {
                    CreateANewPot(true);
                }
                if (PlayerManager.Instance.GetPlayerWithNoAllIn().Count > 1) {
                    CreateANewPot();
                }
            }
            else {
                CreateANewPot(true);
            }
        }
    }

    /// <summary>  
    /// Method For Finding The Lowest All In Amount/Chips Left On Table.  
    /// </summary>  
    public void FindLowestAllInAmount(GameObject player) {
        // Keeps the minimum seen since lowestAllAmount was last set to int.MaxValue, so callers
        // must reset it first.
        if (player.GetComponent<InGameChipManager>().currentChipsCountOnTable < lowestAllAmount) {
            lowestAllAmount = player.GetComponent<InGameChipManager>().currentChipsCountOnTable;
        }
    }

    /// <summary>  
    /// Creating A New Pot For All USer.  
    /// </summary>  
    public void CreateANewPot() {
        // Every active player becomes a share holder and all their table chips move in, even if
        // they have none left.
        Pot playerPot = new Pot();
        List<GameObject> playerList = PlayerManager.Instance.GetActivePlayer();
        playerPot.potShareHolder = new List<PlayerClass>();
        for (int i = 0; i < playerList.Count; i++) {
            playerPot.potShareHolder.Add(playerList[i].GetComponent<PlayerClass>());
            playerPot.chipsInPot += playerList[i].GetComponent<InGameChipManager>().currentChipsCountOnTable;
            playerList[i].GetComponent<InGameChipManager>().currentChipsCountOnTable = 0;
        }
        allPots.Add(playerPot);
    }

    public void CreateANewPot(bool isAllIn) {
        List<GameObject> playerList = PlayerManager.Instance.GetPlayerWithBetChipsLeftOntable();
        // Peels layers: each pass takes the smallest remaining stake from everyone who still has
        // chips. Example: 50, 120 and 200 give pots of 150 (3×50), 140 (2×70) and 80 (1×80). The
        // loop ends only once GetPlayerWithBetChipsLeftOntable returns no one.
        while (playerList.Count > 0) {
            lowestAllAmount = int.MaxValue;
            foreach (GameObject p in playerList)
                FindLowestAllInAmount(p);

            Pot playerPot = new Pot();
            playerPot.potShareHolder = new List<PlayerClass>();

            for (int i = 0; i < playerList.Count; i++) {
                playerPot.potShareHolder.Add(playerList[i].GetComponent<PlayerClass>());
            }

            for (int i = 0; i < playerList.Count; i++) {
                playerPot.chipsInPot += lowestAllAmount;
                playerList[i].GetComponent<InGameChipManager>().currentChipsCountOnTable -= lowestAllAmount;
            }

            allPots.Add(playerPot);
            playerList = PlayerManager.Instance.GetPlayerWithBetChipsLeftOntable();
        }
    }

    /// <summary>  
    /// When Player Is Win,Animating Chips From Pot To The Winner Player.  
    /// </summary>  
    public void GetAllChips(GameObject winner) {
        GetAWinnerChipsFromPool().GetComponent<ChipsAnimation>().MoveTowardsWinner(winner.transform);
    }

    /// <summary>  
    /// Returning WinnerChips From Pool.  
    /// </summary>  
    public GameObject GetAWinnerChipsFromPool() {
        // Returns the first inactive pooled object, now activated. When all are active, a new
        // empty GameObject is returned.
        for (int i = 0; i < winnerChips.Length; i++) {
            if (!winnerChips[i].activeInHierarchy) {
                winnerChips[i].SetActive(true);
                return winnerChips[i];
            }
        }
        return new GameObject();
    }

    /// <summary>  
    /// Resetting The Pot When Game Set Is Complete.   
    /// </summary>  
    public void ResetPotAmount() {
        allPots.Clear();
        totalChipsInPot = 0;
        UpdatePotAmountText();
    }

    /// <summary>  
    /// Update The Pot Amount To User Interface.  
    /// </summary>  
    public void UpdatePotAmountText() {
        PotValue.text = totalChipsInPot.ToString();
    }
}

/// <summary>  
/// Pot Class For Containg Chips & Share.  
/// </summary>  
[System.Serializable]
public class Pot {
    /// <summary>
    /// Players recorded as sharing this pot's chips.
    /// </summary>
    public List<PlayerClass> potShareHolder;
    public int chipsInPot;
}
