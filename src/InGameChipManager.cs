/*
 * Tracks how many chips this seat has put on the table in the current betting and keeps the
 * account text and the on-table text in step. BetChipsOnTable moves an amount from the seat's
 * account to its table pile and reports the new pile size as a candidate for the highest bet.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameChipManager : MonoBehaviour
{
    public Text onTableChipsCounter;
    public int currentChipsCountOnTable;



    public void InitializeBettingCoinText(Text onTableChipsCounterTemp)
    {
        onTableChipsCounter = onTableChipsCounterTemp;
    }


    public void BetChipsOnTable(int amount, int sID)
    {
        Debug.Log("Betting");
        // Only for the local player outside tournaments is the bet also taken from the
        // profile-wide PlayerManager total. The seat account deduction below happens for every
        // seat.
        if (PlayerInfo.instance.thisPlayer.SequenceID == sID && !GameStateManager.instance.isTournament)
        {
            PlayerManager.Instance.playerTotalChips -= amount;
            // This if guards only the next line. The AddPlayerChips coroutine, which is given a
            // negative amount, starts only for a known leaderboard uid, while the chips text
            // updates in every case.
            if(LeaderboardManager._instance.uid !=-1)
            PlayerManager.Instance.StartCoroutine(PlayerManager.Instance.AddPlayerChips(LeaderboardManager._instance.uid, -amount));
            UIManager.Instance.userChips.text = PlayerManager.Instance.playerTotalChips.ToString();
        }

        DeductFromTotalAccountChips(amount);

        currentChipsCountOnTable += amount;

        UpdateCurrentBetAmountText(false);

        // Passes the whole pile, not just this bet: 20 already on the table plus a bet of 30
        // reports 50.
        OnBoardGameManager.Instance.UpdateHighestBetAmountOnTable(currentChipsCountOnTable);

    }

    public void DeductFromTotalAccountChips(int amount)
    {
        GetComponent<PlayerAccountManager>().totalAvailableChips -= amount;
        UpdateTotalChipsAvailableText();
    }

    public void UpdateTotalChipsAvailableText()
    {
        GetComponent<PlayerAccountManager>().totalAvailableChipsText.text = GetComponent<PlayerAccountManager>().totalAvailableChips.ToString();
    }

    public void UpdateCurrentBetAmountText(bool hasFolded)
    {
        if (!hasFolded)
        {
            ChangeOnTableChipsHolderActiveStatus(true);
        }
        onTableChipsCounter.text = currentChipsCountOnTable.ToString();
    }

    public void ChangeOnTableChipsHolderActiveStatus(bool status)
    {
        onTableChipsCounter.transform.parent.gameObject.SetActive(status);
        // Hiding resets the label to "0" but leaves currentChipsCountOnTable unchanged.
        if (!status)
        {
            onTableChipsCounter.text = "0";
        }
    }
}
