/*
 * Holds one tournament's listing data and handles its confirm and join buttons. ShowConformMenu
 * marks this entry as the selected tournament and opens the joining menu with its payout and
 * charity amounts. JoinTournament checks that the player can afford both amounts. It then either
 * joins the Photon room named by tName or opens the password panel, and finally stores a copy of
 * this entry's settings as the selected tournament.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TournamentUIData : MonoBehaviour
{
    public Text txtTName;
    public Text txtTDesc;
    public Text txtTSDate;
	public Text txtTSTime;
    public Text txtTLength;
    public Text txtTCost;

    public Text txtCharity;

    public int buyIn;
    public int gamePlayTime;

    public int charityAmount;

    public string password = string.Empty;

    public void ShowConformMenu()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);

        TournamentManager._instance.selectedTournament = this;
        TournamentManager._instance.joiningMsg.text = "Payout :- " + buyIn + " Coins.\nCharity :- " + charityAmount + " Coins.\nDo you want to continue?";
        TournamentManager._instance.joiningMenu.SetActive(true);
        TournamentManager._instance.searchingMenu.SetActive(false);
    }

    public void JoinTournament()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);

        // The total cost is buy-in plus charity: with buyIn 500 and charityAmount 50, a player
        // holding 500 chips is refused.
        if (buyIn + charityAmount > PlayerManager.Instance.playerTotalChips)
        {
            UIManager.Instance.loadingPanel.SetActive(false);
            AlertManager._instance.ShowError("Sorry! you have " + PlayerManager.Instance.playerTotalChips + " chips. To enter this tournament you need " + (buyIn + charityAmount) + " chips.");
            return;
        }

        if (password == string.Empty)
        {
            UIManager.Instance.loadingPanel.SetActive(true);
            TournamentManager._instance.CalculateBuyinAmount(gamePlayTime);

            // The room name is recorded once, even if the player joins the same tournament again.
            if (TournamentManager._instance.selectedRoom.Contains(tName) == false)
            {
                TournamentManager._instance.selectedRoom.Add(tName);
            }

            // JoinRoom returns false when the request is not sent, and in that case the loading
            // panel is taken down.
            if (PhotonNetwork.JoinRoom(tName))
            {

            }
            else
            {
                UIManager.Instance.loadingPanel.SetActive(false);
            }
        }
        else
        {
            UIManager.Instance.loadingPanel.SetActive(false);
            TournamentManager._instance.passwordVerifyPanel.SetActive(true);
        }


        // This runs on both the join path and the password path, but not after the chip check
        // fails.
        TournamentManager._instance.selectedTournament = new TournamentUIData();
        TournamentManager._instance.selectedTournament.password = password;
        TournamentManager._instance.selectedTournament.buyIn = buyIn;
        TournamentManager._instance.selectedTournament.gamePlayTime = gamePlayTime;
        TournamentManager._instance.selectedTournament.charityAmount = charityAmount;
        TournamentManager._instance.selectedTournament.tPassword = tPassword;
        TournamentManager._instance.selectedTournament.tName = tName;
    }

    public string tName = string.Empty;
    public string tPassword = string.Empty;
}
