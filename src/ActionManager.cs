/*
 * Handles one seat's poker actions. Check, Fold and Call each play a sound, store the command as
 * lastCommand and as OnBoardGameManager's lastCallByPlayer, show a coloured label over the seat,
 * and send the move as an RPC through the PhotonView on GameStateManager's object.
 * InitPlayerComponents caches sibling components, and InitActionSignifier finds the label objects;
 * ShowCommand does nothing until the label objects have been found. The action methods and hooks
 * are virtual, so a derived class can replace them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionManager : MonoBehaviour
{
    public PlayerTurn playerTurn;
    public PlayerTimer timer;
    public PlayerClass player;
    public InGameChipManager inGameChipManager;
    public PlayerAccountManager playerAccount;
    public GameObject actionSignifier;
    public Text commandText;
    public int raiseChipsAmount;
    public string lastCommand;
    /// <summary>
    /// While true, ShowCommand leaves the label untouched.
    /// </summary>
    public bool hasFolded = false;
    public bool hasDoneAllIn = false;
    public bool hasBetSmallBlind = false;
    public bool hasRaisedBigBlind = false;
    public bool isRaiseSliderOpen = false;

    /// <summary>
    /// Every lookup is on this same GameObject, and a component that is missing leaves its field
    /// null.
    /// </summary>
    public void InitPlayerComponents()
    {
        playerTurn = GetComponent<PlayerTurn>();
        timer = GetComponent<PlayerTimer>();
        player = GetComponent<PlayerClass>();
        inGameChipManager = GetComponent<InGameChipManager>();
        playerAccount = GetComponent<PlayerAccountManager>();
    }

    /// <summary>
    /// Empty here, so timer expiry does nothing unless a derived class overrides it.
    /// </summary>
    public virtual void TakeAppropriateActionOnTimerOver(int ID = 0)
    {

    }

    #region ACTIONS

    public void InitActionSignifier()
    {
        // The child names must match the hierarchy exactly: Transform.Find returns null for a
        // wrong name, and the .gameObject access then throws.
        actionSignifier = (transform.Find("CommandSignifierBG").gameObject);
        commandText = (actionSignifier.transform.Find("Command")).GetComponent<Text>();

    }

    public virtual void Check(int ID = 0)
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.Check);

        // The literal equals Utils.POKER_ACTION_CHECK, which is what sends it to the green case in
        // ShowCommand.
        lastCommand = "Check";
        OnBoardGameManager.Instance.lastCallByPlayer = lastCommand;
        ShowCommand(lastCommand);
        // AllViaServer routes the RPC through the server to every client, this one included, so
        // the sender receives its own move in the server's order.
        GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("PlayerHasChecked", PhotonTargets.AllViaServer, ID);
    }

    public virtual void Fold(int ID = 0)
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.Fold);

        lastCommand = "Fold";
        OnBoardGameManager.Instance.lastCallByPlayer = lastCommand;
        ShowCommand(lastCommand);
        GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("PlayerHasFolded", PhotonTargets.AllViaServer, ID);
    }

    public virtual void Call(int ID = 0, int callAmount = 0)
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.Call);

        lastCommand = "Call";
        OnBoardGameManager.Instance.lastCallByPlayer = lastCommand;
        ShowCommand(lastCommand);
        // callAmount defaults to 0 and is forwarded unchanged, together with the seat ID.
        GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("PlayerHasCalled", PhotonTargets.AllViaServer, ID, callAmount);


    }

    /// <summary>
    /// Unlike Check, Fold and Call, this plays no sound and does not call ShowCommand. actionName
    /// is both stored as lastCommand and sent in the RPC, so this same path can carry a label other
    /// than the default "Raise".
    /// </summary>
    public virtual void Raise(int ID = 0, string actionName = "Raise", int raiseAmount = 0)
    {
        lastCommand = actionName;
        OnBoardGameManager.Instance.lastCallByPlayer = lastCommand;
        GameStateManager.instance.gameObject.GetComponent<PhotonView>().RPC("PlayerHasRaised", PhotonTargets.AllViaServer, ID, actionName, raiseAmount);

    }

    public virtual void ManageCommandButtonStatus(bool reset = false)
    {

    }
    #endregion

    #region ACTION SIGNIFIER

    public void ShowCommand(string command)
    {

        // Skips everything when the seat has folded or InitActionSignifier has not run.
        // commandText is set together with actionSignifier, so it is present whenever this check
        // passes.
        if (!hasFolded && actionSignifier != null)
        {
            switch (command)
            {
                case Utils.POKER_ACTION_SBLIND:
                    {
                        actionSignifier.GetComponent<Image>().color = Color.white;
                        actionSignifier.SetActive(true);
                    }
                    break;
                case Utils.POKER_ACTION_BBLIND:
                    {
                        actionSignifier.GetComponent<Image>().color = Color.white;
                        actionSignifier.SetActive(true);
                    }
                    break;
                case Utils.POKER_ACTION_BET:
                    {
                        actionSignifier.GetComponent<Image>().color = Color.yellow;
                        actionSignifier.SetActive(true);
                    }
                    break;
                case Utils.POKER_ACTION_RAISE:
                case Utils.POKER_ACTION_ALLIN:
                    {
                        actionSignifier.GetComponent<Image>().color = Color.yellow;
                        actionSignifier.SetActive(true);
                    }
                    break;
                case Utils.POKER_ACTION_CHECK:
                case Utils.POKER_ACTION_FOLD:
                case Utils.POKER_ACTION_CALL:
                    {
                        actionSignifier.GetComponent<Image>().color = Color.green;
                        actionSignifier.SetActive(true);

                    }
                    break;
                // The dealer tag hides the background, yet commandText is still set to "Dealer"
                // below. A string that matches no case keeps the current colour and visibility but
                // still replaces the text.
                case Utils.POKER_ACTION_DEALER:
                    {
                        actionSignifier.SetActive(false);
                    }
                    break;
            }
            commandText.text = command;

        }
    }

    /// <summary>
    /// There is no null check, so calling this before InitActionSignifier throws.
    /// </summary>
    public void HideCommand()
    {
        actionSignifier.SetActive(false);
        commandText.text = string.Empty;
    }

    #endregion
}
