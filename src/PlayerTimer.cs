/*
 * Runs a player's turn countdown as a coroutine, shown as a radial fill that drains from full to
 * empty and shifts from green through yellow to red. Before counting, the coroutine ends the turn
 * at once for a locally owned player who has folded or gone all-in. In the preflop phase it first
 * posts any small or big blind this player still owes. When the countdown finishes, the owning
 * client asks ActionManager to act for the timed-out player.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerTimer : MonoBehaviour
{
    IEnumerator timerCoroutine;
    public Image timerProgressImage;
    public float speedFactor;
    float tempTime;
    ActionManager thisActionManager;
    PlayerClass thisPlayerClass;
    PhotonView thisPhotonView;
 
    public void StartTimer()
    {
        // The ticking sound is switched only for the local player's own object, so other players'
        // timers run silently.
        if(PlayerInfo.instance.thisPlayer.gameObject==null || PlayerInfo.instance.thisPlayer.gameObject==this.gameObject){
            PlayerManager.Instance.TooglePlayerTimerAudio(true);
        }


        // Stopping every coroutine first means a restarted turn never leaves an earlier countdown
        // running alongside the new one.
        timerCoroutine = Timer();
        tempTime = 0;
        StopCoroutine(timerCoroutine);
        StopAllCoroutines();
        StartCoroutine(timerCoroutine);
    }

    public void EndTimer()
    {
        if(PlayerInfo.instance.thisPlayer.gameObject==null || PlayerInfo.instance.thisPlayer.gameObject==this.gameObject){
            PlayerManager.Instance.TooglePlayerTimerAudio(false);
        }
       

        ActivateTimerImage(false);
        tempTime = 0;
        if(null!=timerCoroutine)
        StopCoroutine(timerCoroutine);
        StopAllCoroutines();
    }

    void OnDestroy(){
        if(PlayerInfo.instance.thisPlayer==null || PlayerInfo.instance.thisPlayer.gameObject == null || PlayerInfo.instance.thisPlayer.gameObject == this.gameObject){
            PlayerManager.Instance.TooglePlayerTimerAudio(false);
        }
        
    }

    public void ResetTimer()
    {
        if(PlayerInfo.instance.thisPlayer.gameObject==null || PlayerInfo.instance.thisPlayer.gameObject==this.gameObject){
            PlayerManager.Instance.TooglePlayerTimerAudio(false);    
        }
        
        StopAllCoroutines();
        ActivateTimerImage(false);
    }

    public void ActivateTimerImage(bool active)
    {
            timerProgressImage.gameObject.SetActive(active);
    }
   
   IEnumerator Timer()
    {
        // Components are looked up on the first run and cached for later turns.
        if (thisActionManager == null)
        {
            thisActionManager = GetComponent<ActionManager>();
        }

        if (thisPlayerClass == null)
        {
            thisPlayerClass = GetComponent<PlayerClass>();
        }

        if (thisPhotonView == null)
        {
            thisPhotonView = GetComponent<PhotonView>();
        }

        // A folded player gets no countdown; the owning client reports the turn complete to
        // everyone through the server.
        if (!thisActionManager.hasFolded)
        {
            if (thisPhotonView.isMine && thisActionManager.hasDoneAllIn)
            {

                GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("PlayerTurnCompleted", PhotonTargets.AllViaServer, thisPlayerClass.SequenceID);
                yield break;
            }
            else if (PhaseManager.Instance.ePhase == Utils.Phase.PREFLOP)
            {
                // With more than two players the small blind posts. Heads-up, the dealer posts the
                // small blind instead, or repeats its last command if it already has chips on the
                // table.
                if (PlayerManager.Instance.GetAllJoinedPlayers().Count > 2)
                {
                    if (thisPlayerClass.pRole == Utils.PlayerRole.SMALL_BLIND && !thisActionManager.hasBetSmallBlind)
                    {
                        thisActionManager.hasBetSmallBlind = true;
                        thisActionManager.Raise(0,"SBlind", 0);
                    }
                }
                else
                {
                    if (thisPlayerClass.pRole == Utils.PlayerRole.DEALER && !thisActionManager.hasBetSmallBlind)
                    {
                        thisActionManager.hasBetSmallBlind = true;

                        if(thisPlayerClass.playerAccountManager.inGameChips.currentChipsCountOnTable == 0)
                        {
                            thisActionManager.Raise(0,"SBlind", 0);
                        }
                        else
                        {
                            thisActionManager.Raise(0,thisActionManager.lastCommand, 0);
                        }
                        
                    }
                }

                // The flags keep a restarted timer from posting the same blind twice.
                if (thisPlayerClass.pRole == Utils.PlayerRole.BIG_BLIND && !thisActionManager.hasRaisedBigBlind)
                {
                    thisActionManager.hasRaisedBigBlind = true;
                    thisActionManager.Raise(0,"BBlind", 0);
                }
            }

            // The countdown runs only while at least two players are still in the hand. Otherwise
            // the owner is offered the show-or-hide-cards popup, unless it is alone in the room.
            if (PlayerManager.Instance.GetPlayerWithNoFold().Count > 1)
            {
                tempTime = 0;
                timerProgressImage.fillAmount = 1;
                ActivateTimerImage(true);

                while (tempTime < 1)
                {
                    // speedFactor is the turn length in seconds of real time, unaffected by time
                    // scale: with 20, each frame adds deltaTime/20, and the loop ends after about
                    // 20 seconds.
                    tempTime += Time.unscaledDeltaTime / speedFactor;

                    UpdateTimerProgress(tempTime);

                    // Setting tempTime to 1 ends the loop as soon as the fill is effectively
                    // empty.
                    if (Mathf.Approximately(timerProgressImage.fillAmount, 0))
                    {
                        tempTime = 1;
                    }

                    yield return null;
                }

                // Only the owning client acts on timeout, and it passes the local player's
                // sequence ID.
                if (thisPhotonView.isMine)
                {
                    thisActionManager.TakeAppropriateActionOnTimerOver(PlayerInfo.instance.thisPlayer.SequenceID);
                }
            }
            else
            {
                if (thisPhotonView.isMine)
                {
                    if (PhotonNetwork.playerList.Length != 1)
                        FindObjectOfType<GameplayUI>().ShowPopUp("ShowOrHideCard");
                }
            }
        }
        else
        {
            if (thisPhotonView.isMine)
            {
                GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("PlayerTurnCompleted", PhotonTargets.AllViaServer, GetComponent<PlayerClass>().SequenceID);
                yield break;
            }
        }
    }

    public void UpdateTimerProgress(float progress)
    {
        // Fill is the time remaining: progress 0.3 gives fill 0.7, which falls in the yellow band.
        // A fill of exactly 0.75 or 0.5 matches no band and keeps the current color.
        timerProgressImage.fillAmount = (1.0f - progress);

        float timerProgress = timerProgressImage.fillAmount;
        if (timerProgress > 0.75f)
        {
            timerProgressImage.color = Color.green;
        }
        if (timerProgress < 0.75f && timerProgress > 0.50f)
        {
            timerProgressImage.color = Color.Lerp(timerProgressImage.color, Color.yellow, Time.deltaTime);
        }
        // The blend toward red runs five times faster than the blend toward yellow.
        if (timerProgress < 0.50f)
        {
            timerProgressImage.color = Color.Lerp(timerProgressImage.color, Color.red, Time.deltaTime * 5);
        }
    }
}
