/*
 * Ends each hand at a single table and, in tournaments, pays out the final placings.
 * WinnerTakesAll credits every joined player's round winnings, then starts WaitAndResetTable.
 * After timed pauses, that coroutine resets table, pot and seating, and has non-master clients
 * notify the master client over Photon. It ends by calling ResetCoroutine. ShowWinners runs when
 * the tournament timer is at or below 2, or when only one player is joined while the room holds
 * some other count. It ranks players, splits totalPrize by placing and pays through
 * AddChipsToWinner; the tournamentResultDeclare flag makes repeat calls return early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>  
/// This Script Responsible For Handling Single Table Where Game Will Perform. 
/// All Task Related To Each Single Table Will Be Performed By This Script.
/// </summary>  
public class TableManager : MonoBehaviour {

    public static TableManager Instace;
    /// <summary>
    /// Holds the running WaitAndResetTable enumerator so ResetCoroutine can stop it.
    /// </summary>
    IEnumerator coroutine;
    /// <summary>
    /// Set true on the first ShowWinners call; while it stays true, later calls return before
    /// paying anything.
    /// </summary>
    public bool tournamentResultDeclare;
    private void Awake()
    {
        // Lets the game keep running while the application window is not focused, and sets the
        // static instance.
        Application.runInBackground = true;
        Instace = this;
    }

    /// <summary>  
    /// Resetting The Table After Pot Is Won - Resetting All Attributes To Prepare The Table.  
    /// </summary>  
    public void ResetTable()
    {
        // ManageCommandButtonStatus(true) is called only when a local player object exists.
        if (PlayerInfo.instance.thisPlayer)
        {
            PlayerInfo.instance.thisPlayer.GetComponent<ActionManager>().ManageCommandButtonStatus(true);
        }
        PlayerInfo.instance.isAutomaticTurnDone = false;
        PlayerManager.Instance.ResetPlayerComponent();
        CardManager.Instance.ResetCardComponent();
        CardManager.Instance.allPlayersHaveGotCard = false;
        // The shuffled card index goes back to 0 along with the card flag, so the next deal starts
        // from the first shuffled card.
        CardManager.Instance.ShuffledCardStartIndex = 0;
        OnBoardGameManager.Instance.ResetOnBoardBetAmount();
        TurnManager.Instance.ResetTurn();
        // Phase returns to PREFLOP last, after players, cards, board bets and turns are cleared.
        PhaseManager.Instance.ResetPhase();
    }

    /// <summary>  
    /// Handeling Winning Winner - Length Of Winner List Is Greater Than 0 - Checking Rating Here.  
    /// </summary>  
    public void WinnerTakesAll()
    {
        FindObjectOfType<GameplayUI>().HidePopUp("ShowOrHideCard");
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.ChipsWin);

        // PlayerClass components are collected first, so the next loop's null checks can skip
        // players lacking an account manager or chip manager.
        List<PlayerClass> allPlayers = new List<PlayerClass>();
        // Connected Players 
        foreach (GameObject p in PlayerManager.Instance.GetAllJoinedPlayers())
        {
            allPlayers.Add(p.GetComponent<PlayerClass>());
        }
        foreach (PlayerClass p in allPlayers)
        {
            if (p != null && p.playerAccountManager != null && p.playerAccountManager.inGameChips != null)
            {
                Debug.LogWarning(p.UserName + " :- " + p.playerAccountManager.chipsWonFromCurrentRound);
                if (p.playerAccountManager.chipsWonFromCurrentRound > 0)
                {
                    // A cash-game win by the local player also updates achievements,
                    // playerTotalChips and its label. It starts the AddPlayerChips request for
                    // LeaderboardManager's uid. Tournament play skips this block; tournament
                    // prizes are paid in ShowWinners instead.
                    if (p.SequenceID == PlayerInfo.instance.thisPlayer.SequenceID && !GameStateManager.instance.isTournament) // FOR CASH GAME STATE
                    {
                        AchivementManager._instance.CalculateAllAchivement(AchivementManager.AchivementType.CalculateCashGameWons, 1);
                        AchivementManager._instance.CalculateAllAchivement(AchivementManager.AchivementType.CalculateCashGameCoins, p.playerAccountManager.chipsWonFromCurrentRound);
                        AchivementManager._instance.UpdateAchivement();
                        PlayerManager.Instance.playerTotalChips += p.playerAccountManager.chipsWonFromCurrentRound;
                        PlayerManager.Instance.StartCoroutine(PlayerManager.Instance.AddPlayerChips(LeaderboardManager._instance.uid, p.playerAccountManager.chipsWonFromCurrentRound));
                        UIManager.Instance.userChips.text = PlayerManager.Instance.playerTotalChips.ToString();
                    }
                }
                // Every player's round winnings, zero included, add into chipsWonInTournament,
                // which ShowWinners compares to find ties.
                p.playerAccountManager.chipsWonInTournament += p.playerAccountManager.chipsWonFromCurrentRound;
                if (p.playerAccountManager.chipsWonFromCurrentRound > 0)
                    p.playerAccountManager.inGameChips.DeductFromTotalAccountChips(-p.playerAccountManager.chipsWonFromCurrentRound);
                p.playerAccountManager.chipsWonFromCurrentRound = 0;
                p.playerAccountManager.inGameChips.currentChipsCountOnTable = 0;
                p.playerAccountManager.inGameChips.UpdateCurrentBetAmountText(p.GetComponent<ActionManager>().hasFolded);
            }
        }

        // With 2 or fewer seconds of tournament time left, the timer is forced to 0 and winners
        // are shown now. WaitAndResetTable checks the same condition later, but the flag in
        // ShowWinners stops a second payout.
        if (GameStateManager.instance.isTournament && TournamentManager._instance.tournamentTimerController.tournamentTime <= 2.0)
        {
            TournamentManager._instance.tournamentTimerController.tournamentTime = 0;
            ShowWinners(PlayerManager.Instance.GetWinnerAndLooserList());
            coroutine = WaitAndResetTable(base.GetComponent<PlayerClass>());
            StartCoroutine(coroutine);
        }
        else
        {
            Debug.LogError("WinnerTakesAll2");
            // Resetting
            coroutine = WaitAndResetTable(base.GetComponent<PlayerClass>());
            StartCoroutine(coroutine);
        }
    }

    /// <summary>
    /// Count winners based on mins
    /// </summary>
    private void CalculateWinnersCount()
    {
        // Only play times of 20, 40 and 60 increment a leaderboard win counter; any other value
        // changes nothing.
        switch (TournamentManager._instance.selectedTournament.gamePlayTime)
        {
            case 20:
                LeaderboardManager._instance.twentyMinGameWin++;
                break;
            case 40:
                LeaderboardManager._instance.fourtyMinGameWin++;
                break;
            case 60:
                LeaderboardManager._instance.sixtyMinGameWin++;
                break;
        }
    }

    /// <summary>
    /// Showing Result/Rank Of Winner In UI As Well As Creating The Ranking For All Player.
    /// </summary>
    public void ShowWinners(List<PlayerAccountManager> allWinners)
    {
        // The guard is set before any payout, so a later call from WaitAndResetTable or
        // ResetCoroutine returns without paying again.
        if (tournamentResultDeclare) { return; }
        tournamentResultDeclare = true;
        // With one entry, the sole player gets the whole totalPrize, and only that player's client
        // records a leaderboard win.
        if (allWinners.Count == 1)
        {
            UIManager.Instance.first.text = "";
            UIManager.Instance.second.text = "<color=Red>Winner!</color> " + allWinners[0].playerName + " wins " + TournamentManager._instance.totalPrize + " chips";
            if (PlayerInfo.instance.thisPlayer.playerAccountManager == allWinners[0])
            {
                CalculateWinnersCount();
                LeaderboardManager._instance.StartCoroutine(LeaderboardManager._instance.InsertLeaderBoard());
            }
            AddChipsToWinner(allWinners[0], TournamentManager._instance.totalPrize);
            UIManager.Instance.third.text = "";
        }
        else if (allWinners.Count == 2)
        {
            // Two players tied on chipsWonInTournament split totalPrize evenly with integer
            // division, e.g. 1001 gives 500 each; a leaderboard win is recorded if the local
            // player is either one.
            if (allWinners[0].chipsWonInTournament == allWinners[1].chipsWonInTournament)
            {
                if ((PlayerInfo.instance.thisPlayer.playerAccountManager == allWinners[0]) || (PlayerInfo.instance.thisPlayer.playerAccountManager == allWinners[1]))
                {
                    CalculateWinnersCount();
                    LeaderboardManager._instance.StartCoroutine(LeaderboardManager._instance.InsertLeaderBoard());
                }

                UIManager.Instance.first.text = "";
                UIManager.Instance.second.text = "<color=Red>Winners!</color> " + allWinners[0].playerName + "," + allWinners[1].playerName + " wins " + TournamentManager._instance.totalPrize / 2 + " chips";
                AddChipsToWinner(allWinners[0], TournamentManager._instance.totalPrize / 2);
                AddChipsToWinner(allWinners[1], TournamentManager._instance.totalPrize / 2);
                UIManager.Instance.third.text = "";
            }
            else
            {
                // Both players are paid only when the prize is at least three buy-ins. With
                // totalPrize 1000 and buyIn 300, the ratio is at least 3, so first gets 500 + 100
                // = 600 and second gets 300 + 100 = 400. Below that ratio, first takes all.
                if (TournamentManager._instance.totalPrize / TournamentManager._instance.selectedTournament.buyIn >= 3)
                {
                    if (PlayerInfo.instance.thisPlayer.playerAccountManager == allWinners[0])
                    {
                        CalculateWinnersCount();
                        LeaderboardManager._instance.StartCoroutine(LeaderboardManager._instance.InsertLeaderBoard());
                    }

                    int first = (TournamentManager._instance.totalPrize / 2) + ((TournamentManager._instance.totalPrize * 10 / 100));
                    int second = (TournamentManager._instance.totalPrize * 30 / 100) + ((TournamentManager._instance.totalPrize * 10 / 100));
                    UIManager.Instance.first.text = "<color=Red>First!</color> " + (allWinners[0].playerName + " wins " + first + " chips");
                    UIManager.Instance.second.text = "<color=Red>Second!</color> " + (allWinners[1].playerName + " wins " + second + " chips");
                    UIManager.Instance.third.text = "";
                    AddChipsToWinner(allWinners[0], first);
                    AddChipsToWinner(allWinners[1], second);
                }
                else
                {
                    if (PlayerInfo.instance.thisPlayer.playerAccountManager == allWinners[0])
                    {
                        CalculateWinnersCount();
                        LeaderboardManager._instance.StartCoroutine(LeaderboardManager._instance.InsertLeaderBoard());
                    }
                    UIManager.Instance.first.text = "";
                    UIManager.Instance.second.text = "<color=Red>Winner!</color> " + allWinners[0].playerName + " wins " + TournamentManager._instance.totalPrize + " chips";
                    UIManager.Instance.third.text = "";
                    AddChipsToWinner(allWinners[0], TournamentManager._instance.totalPrize);
                }
            }
        }
        else
        {
            // With three or more entries, ties are grouped into first, second and third places.
            // Each entry is compared with the first entry of its group, so a group stops at the
            // first differing total; the grouping relies on equal totals sitting next to each
            // other in allWinners.
            List<PlayerAccountManager> firstList = new List<PlayerAccountManager>();
            firstList.Add(allWinners[0]);
            for (int i = 1; i < allWinners.Count; i++)
            {
                if (allWinners[0].chipsWonInTournament == allWinners[i].chipsWonInTournament)
                {
                    firstList.Add(allWinners[i]);
                }
                else
                {
                    break;
                }
            }
            List<PlayerAccountManager> secondList = new List<PlayerAccountManager>();
            // Second place is filled only when fewer than three share first; because this branch
            // has at least three entries, index firstList.Count is always in range.
            if (firstList.Count < 3)
            {
                secondList.Add(allWinners[firstList.Count]);
                for (int i = firstList.Count + 1; i < allWinners.Count; i++)
                {
                    if (secondList[0].chipsWonInTournament == allWinners[i].chipsWonInTournament)
                    {
                        secondList.Add(allWinners[i]);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            List<PlayerAccountManager> thirdList = new List<PlayerAccountManager>();
            // Third place likewise fills only while fewer than three players are placed, e.g.
            // totals 900, 900, 500, 300 give two firsts, one second and no third; the index stays
            // below three and so in range.
            if (firstList.Count + secondList.Count < 3)
            {
                thirdList.Add(allWinners[firstList.Count + secondList.Count]);
                for (int i = firstList.Count + secondList.Count + 1; i < allWinners.Count; i++)
                {
                    if (thirdList[0].chipsWonInTournament == allWinners[i].chipsWonInTournament)
                    {
                        thirdList.Add(allWinners[i]);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            string firstWinners = "";
            for (int i = 0; i < firstList.Count; i++)
            {
                if (i == firstList.Count - 1)
                {
                    firstWinners += firstList[i].playerName;
                }
                else
                {
                    firstWinners += firstList[i].playerName + ",";
                }
            }
            // Three or more tied firsts are labelled Winners and split totalPrize evenly; two
            // firsts each get a quarter plus 15%; a single first gets half.
            UIManager.Instance.first.text = "<color=Red>" + (firstList.Count >= 3 ? "Winners!" : firstList.Count == 2 ? "Firsts!" : "First!") + "</color> " + firstWinners;
            if (firstList.Count == 1)
            {
                UIManager.Instance.first.text += " wins " + TournamentManager._instance.totalPrize / 2 + " chips.";
                AddChipsToWinner(firstList[0], TournamentManager._instance.totalPrize / 2);

            }
            else if (firstList.Count == 2)
            {
                // e.g. totalPrize 1000: 250 + 150 = 400 for each of the two firsts, which leaves
                // 20% (200) for second place.
                UIManager.Instance.first.text += " wins " + (TournamentManager._instance.totalPrize / 4 + ((TournamentManager._instance.totalPrize * 15 / 100))) + " chips.";
                AddChipsToWinner(firstList[0], (TournamentManager._instance.totalPrize / 4 + ((TournamentManager._instance.totalPrize * 15 / 100))));
                AddChipsToWinner(firstList[1], (TournamentManager._instance.totalPrize / 4 + ((TournamentManager._instance.totalPrize * 15 / 100))));
            }
            else
            {
                UIManager.Instance.first.text += " wins " + (TournamentManager._instance.totalPrize / firstList.Count) + " chips.";
                for (int i = 0; i < firstList.Count; i++)
                {
                    AddChipsToWinner(firstList[i], (TournamentManager._instance.totalPrize / firstList.Count));
                }
            }
            // A leaderboard win is recorded only on the client whose local account is among the
            // firsts.
            for (int i = 0; i < firstList.Count; i++)
            {
                if (PlayerInfo.instance.thisPlayer.playerAccountManager == firstList[i])
                {
                    CalculateWinnersCount();
                    LeaderboardManager._instance.StartCoroutine(LeaderboardManager._instance.InsertLeaderBoard());
                }
            }
            string secondWinners = "";
            for (int i = 0; i < secondList.Count; i++)
            {
                if (i == secondList.Count - 1)
                {
                    secondWinners += secondList[i].playerName;
                }
                else
                {
                    secondWinners += secondList[i].playerName + ",";
                }
            }
            UIManager.Instance.second.text = secondList.Count == 0 ? "" : "<color=Red>" + (secondList.Count >= 2 ? "Seconds!" : "Second!") + "</color> " + secondWinners;
            // A single second gets 30% after a single first and 20% otherwise; several seconds
            // split 50% after a single first and 20% otherwise. For example, 1000 with one first,
            // one second and one third pays 500, 300 and 200.
            if (secondList.Count == 1)
            {
                if (firstList.Count == 1)
                {
                    UIManager.Instance.second.text += " wins " + TournamentManager._instance.totalPrize * 30 / 100 + " chips";
                    AddChipsToWinner(secondList[0], TournamentManager._instance.totalPrize * 30 / 100);
                }
                else
                {
                    UIManager.Instance.second.text += " wins " + TournamentManager._instance.totalPrize * 20 / 100 + " chips";
                    AddChipsToWinner(secondList[0], TournamentManager._instance.totalPrize * 20 / 100);
                }
            }
            else if (secondList.Count > 1)
            {
                if (firstList.Count == 1)
                {
                    UIManager.Instance.second.text += " wins " + (TournamentManager._instance.totalPrize * 50 / 100) / secondList.Count + " chips";

                    for (int i = 0; i < secondList.Count; i++)
                    {
                        AddChipsToWinner(secondList[i], (TournamentManager._instance.totalPrize * 50 / 100) / secondList.Count);
                    }
                }
                else
                {
                    UIManager.Instance.second.text += " wins " + (TournamentManager._instance.totalPrize * 20 / 100) / secondList.Count + " chips";
                    for (int i = 0; i < secondList.Count; i++)
                    {
                        AddChipsToWinner(secondList[i], (TournamentManager._instance.totalPrize * 20 / 100) / secondList.Count);
                    }
                }
            }
            string thirdWinners = "";
            for (int i = 0; i < thirdList.Count; i++)
            {
                if (i == thirdList.Count - 1)
                {
                    thirdWinners += thirdList[i].playerName;
                }
                else
                {
                    thirdWinners += thirdList[i].playerName + ",";
                }
            }
            UIManager.Instance.third.text = thirdList.Count == 0 ? "" : "<color=Red>" + (thirdList.Count >= 2 ? "Thirds!" : "Third!") + "</color> " + thirdWinners;
            // Third places share 20% of totalPrize with integer division per head, e.g. 1000 among
            // three thirds gives 66 each.
            if (thirdList.Count == 1)
            {
                UIManager.Instance.third.text += " win " + TournamentManager._instance.totalPrize * 20 / 100 + " chips";
                AddChipsToWinner(thirdList[0], TournamentManager._instance.totalPrize * 20 / 100);
            }
            else if (thirdList.Count > 1)
            {
                UIManager.Instance.third.text += " wins " + (TournamentManager._instance.totalPrize * 20 / 100) / thirdList.Count + " chips";
                for (int i = 0; i < thirdList.Count; i++)
                {
                    AddChipsToWinner(thirdList[i], (TournamentManager._instance.totalPrize * 20 / 100) / thirdList.Count);
                }
            }

        }
        // Invoke finds ShowResult by its method name, so renaming that method stops the results
        // panel from opening; the call runs one second later.
        Invoke("ShowResult", 1f);
    }

    private void ShowResult()
    {
        // UIManager.Back runs before the completion sound plays and the tournament result panel is
        // shown.
        UIManager.Instance.Back();
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.TourrnamentComplete);
        UIManager.Instance.tournamentResultPanel.SetActive(true);
    }

    /// <summary>
    /// Local UI, achievements and playerTotalChips change only when the account is the local
    /// player's and the prize is positive. Only the master client starts the AddPlayerChips
    /// request, so other clients running the same payout do not send it.
    /// </summary>
    private void AddChipsToWinner(PlayerAccountManager account, int prize)
    {
        Debug.Log("Tournament Prize " + prize);
        if (account.playerID == PlayerInfo.instance.thisPlayer.playerAccountManager.playerID)
        {
            if (prize > 0)
            {
                PlayerInfo.instance.tournamentPayOutChips = prize;
                AchivementManager._instance.CalculateAllAchivement(AchivementManager.AchivementType.CalculateTournamentWons, 1); // TOTAL WINN
                AchivementManager._instance.CalculateAllAchivement(AchivementManager.AchivementType.CalculateTournamentCoins, prize); // TOTAL COINS
                AchivementManager._instance.UpdateAchivement(); // UPDATING ACHIVEMENT
                PlayerManager.Instance.playerTotalChips += prize;
                UIManager.Instance.userChips.text = PlayerManager.Instance.playerTotalChips.ToString();
            }
        }
        if (PhotonNetwork.isMasterClient)
        {
            if (prize > 0) { PlayerManager.Instance.StartCoroutine(PlayerManager.Instance.AddPlayerChips(account.playerUID, prize)); }
        }
    }

    /// <summary>  
    /// Waiting 2 Seconds Before Resetting The Table And Pot Amount.  
    /// </summary>  
    IEnumerator WaitAndResetTable(PlayerClass p)
    {
        // Pauses are 2 seconds before resetting table and pot, then 1 second before
        // RearrangePlayers, then 1 more before the status notice.
        yield return new WaitForSeconds(2);
        ResetTable();
        PotManager.instance.ResetPotAmount();
        yield return new WaitForSeconds(1);
        PlayerManager.Instance.RearrangePlayers();
        yield return new WaitForSeconds(1);
        // Non-master clients send the NotifyStatusToServer RPC to the master client with the event
        // name reset_table_event.
        if (!PhotonNetwork.isMasterClient)
        {
            GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("NotifyStatusToServer", PhotonTargets.MasterClient, new object[] { "reset_table_event" });
        }
        // This is the same end-of-tournament check as in WinnerTakesAll; if winners were already
        // shown there, the guard makes this call return at once.
        if (GameStateManager.instance.isTournament && TournamentManager._instance.tournamentTimerController.tournamentTime <= 2.0)
        {
            ShowWinners(PlayerManager.Instance.GetWinnerAndLooserList());
        }
        // Called last, this stops the stored coroutine, which at this point is this one, and then
        // runs the early tournament-end check.
        ResetCoroutine();
    }

    /// <summary>  
    /// For Stopping Coroutine.  
    /// </summary>  
    public void ResetCoroutine()
    {
        if (coroutine != null)
            StopCoroutine(coroutine);
        // A tournament ends early when the Photon player list does not hold exactly one player but
        // only one player is joined at the table. The timer is then set to 0 and winners are
        // shown.
        if (PhotonNetwork.playerList.Length != 1 && PlayerManager.Instance.GetAllJoinedPlayers().Count == 1 && GameStateManager.instance.isTournament)
        {
            TournamentManager._instance.tournamentTimerController.tournamentTime = 0;
            ShowWinners(PlayerManager.Instance.GetWinnerAndLooserList());
        }
    }
}
