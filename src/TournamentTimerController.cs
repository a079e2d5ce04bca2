/*
 * Runs the tournament countdowns on the client that owns this PhotonView. A preparation timer
 * either drops the tournament or starts it. A game timer shows the time left and, on the master
 * client, sends a doubled tournament bet at fixed intervals. Both timers tick with unscaled time,
 * so Time.timeScale does not slow them.
 */
using UnityEngine;
using System.Collections;

public class TournamentTimerController : Photon.MonoBehaviour,IPunObservable
{
    public bool isPrepTimeStarted = false;
    public bool isGameStarted = false;
    public float tournamentPrepTime = 60;
    public float tournamentTime = 60;

    /// <summary>
    /// Writes and reads nothing, so the timers are not sent through the stream; each owner counts
    /// down on its own.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
        }
        else
        {
        }
    }

    public void StartTournamentPrepTimer(float prepTime)
    {
        if (!photonView.isMine)
            return;

        // The flag turns repeat calls into no-ops, so only the first prep time takes effect.
        if (!isPrepTimeStarted)
        {
            tournamentPrepTime = prepTime;
            isPrepTimeStarted = true;
            StartCoroutine("StartPrepTimer");
        }
    }

    IEnumerator StartPrepTimer()
    {

        while (tournamentPrepTime > 0)
        {
            TournamentManager._instance.timerText.text = "Tournament Starts \nIn\n" + TournamentManager._instance.SecondToTimeString((int)tournamentPrepTime);
            tournamentPrepTime -= Time.unscaledDeltaTime;

            yield return null;
        }

        // If one or no players are in the room when the countdown ends, an error is shown and
        // TournamentManager.Back is called.
        if (PhotonNetwork.playerList.Length <= 1)
        {
            AlertManager._instance.ShowError("Tournament Discarded!");
            TournamentManager._instance.Back();
            yield break;
        }


        // The loop only ends at 0 or below, so this branch runs whenever the player check passes.
        if (tournamentPrepTime <= 1)
        {
            TournamentManager._instance.OnJoinedTournament(0, tournamentTime);
            PlayerManager.Instance.ArrangeAllPlayers(false);
        }
    }

    public void StartTournamentTimer(float gameTime)
    {
        if (!photonView.isMine)
            return;

        if (!isGameStarted)
        {
            tournamentTime = gameTime;
            isGameStarted = true;
            StartCoroutine("StartGameTimer");
        }
    }
    IEnumerator StartGameTimer()
    {
        int lastIncrementSecond = 0;

        while (tournamentTime > 0)
        {

            UIManager.Instance.tournamentTime.text = "Tournament Ends In " + TournamentManager._instance.SecondToTimeString((int)tournamentTime);
            tournamentTime -= Time.unscaledDeltaTime;

            if (PhotonNetwork.isMasterClient)
            {
                // Fires when the whole seconds left are a nonzero multiple of the interval in
                // minutes: with bettingIncrementTime 5, it fires at 600 and at 300 seconds left.
                // lastIncrementSecond stops the several frames inside one second from sending the
                // RPC more than once.
                if ((int)tournamentTime != 0 && (int)tournamentTime % (60 * TournamentManager._instance.bettingIncrementTime) == 0 && lastIncrementSecond != (int)tournamentTime)
                {
                    lastIncrementSecond = (int)tournamentTime;
                    GameStateManager.instance.GetComponent<PhotonView>().RPC("SetBettingAmount", PhotonTargets.AllBufferedViaServer, TournamentManager._instance.tournamentBetAmount * 2);
                }

            }

            yield return null;
        }
        UIManager.Instance.tournamentTime.text = "Tournament Ending.";
        yield break;
    }
}
