/*
 * Runs the local player's betting controls. Start binds the shared UI buttons and the slider to
 * this seat's handlers. When a Check, Call or Fold press can't act yet, it toggles a light on that
 * button as a preselection. AutomaticCall later reads which light is on and fires that action with
 * callingFromAuto set, and the override then forwards it to the base ActionManager under the local
 * SequenceID. Raising takes two presses: the first opens a 26-stop slider, and the second commits
 * the amount picked. ChangeRaiseButtonName keeps the raise label in step with the round, and that
 * label tells OpenSliderForRaise which bounds to use.
 */
using System.Collections;
using UnityEngine;

public class PlayerActionManager : ActionManager
{
    /// <summary>
    /// Slider bounds set by OpenSliderForRaise from the label pressed. They are equal for ALL IN,
    /// which hides the slider and locks the amount to the maximum.
    /// </summary>
    public int raiseMinAmount;
    public int raiseMaxAmount;

    /// <summary>
    /// One big blind: twice the small blind, or twice the tournament bet in tournaments.
    /// FillSliderValues uses it as the increment for the first five slider stops.
    /// </summary>
    private int raiseBigBlindAmount;
    /// <summary>
    /// Set by AutomaticCall just before it invokes Check, Call or Fold, so those handlers commit
    /// even while isAutomaticCallDone is false. Each handler clears it again when it commits.
    /// </summary>
    private bool callingFromAuto;
    /// <summary>
    /// Becomes true after this player commits a raise from the slider, and adds the "Re-" prefix to
    /// the raise label. It is cleared when no bet is in the round or the label turns to ALL IN or
    /// BET.
    /// </summary>
    private bool isRaised;
    /// <summary>
    /// Chip amount for each integer slider position 0..25. The slider itself only yields indexes
    /// into this table.
    /// </summary>
    private int[] sliderValues = new int[26];

    /// <summary>
    /// Every seat runs Start, but only the local player's instance wires the shared buttons, in
    /// place of an earlier table's seat, so each click has a single handler. The -1 ID marks a
    /// click as manual.
    /// </summary>
    private void Start()
    {
        Debug.Log(PlayerInfo.instance.thisPlayer);
        if (PlayerManager.Instance.GetPlayerByID(GetComponent<PlayerClass>().SequenceID) == PlayerInfo.instance.thisPlayer.gameObject)
        {
            GameplayUI.instance.CheckButton.onClick.RemoveAllListeners();
            GameplayUI.instance.CallButton.onClick.RemoveAllListeners();
            GameplayUI.instance.FoldButton.onClick.RemoveAllListeners();
            GameplayUI.instance.RaiseButton.onClick.RemoveAllListeners();
            GameplayUI.instance.callAnyButton.onClick.RemoveAllListeners();
            GameplayUI.instance.RaiseAmountSlider.onValueChanged.RemoveAllListeners();

            GameplayUI.instance.CheckButton.onClick.AddListener(() =>
            {
                Check(-1);
            });

            GameplayUI.instance.CallButton.onClick.AddListener(() =>
            {
                Call(-1);
            });

            GameplayUI.instance.FoldButton.onClick.AddListener(() =>
            {
                Fold(-1);
            });

            GameplayUI.instance.RaiseButton.onClick.AddListener(() =>
            {
                // Passes the current label (BET, RAISE, Re-RAISE or ALL IN) so the handler can
                // pick which raise bounds to compute.
                OpenSliderForRaise(GameplayUI.instance.raiseButtonCommandText.text);
            });

            GameplayUI.instance.callAnyButton.onClick.AddListener(() =>
            {
                CallAny();
            });

            // Each slider move re-reads the chip amount at the new position and refreshes the
            // texts and the label.
            GameplayUI.instance.RaiseAmountSlider.onValueChanged.AddListener((float a) =>
            {
                RaiseAmount();
            });

            // Starting state for the local seat: Call hidden, slider closed and every preselection
            // light off.
            GameplayUI.instance.SetButtonActive(GameplayUI.instance.CallButton, false);
            GameplayUI.instance.RaiseAmountSlider.gameObject.SetActive(false);

            ResetButtonLight();
        }

        // Runs for every seat, including seats whose buttons were not bound above.
        InitPlayerComponents();
        InitActionSignifier();
    }

    public void OpenSliderForRaise(string buttonName)
    {
        // Acts only when both PlayerInfo and this seat's PlayerTurn agree it is the local player's
        // turn, the turn isn't finished yet and the local player is still among the active
        // players.
        if (PlayerInfo.instance.IsMyTurn && GetComponent<PlayerTurn>().isMyTurn && PlayerManager.Instance.GetPlayerByID(GetComponent<PlayerClass>().SequenceID) == PlayerInfo.instance.thisPlayer.gameObject && !PlayerInfo.instance.isPlayerTurnDone && PlayerManager.Instance.GetActivePlayer().Contains(PlayerInfo.instance.thisPlayer.gameObject))
        {
            // A small- or big-blind seat gets no raise until its automatic turn is done. The same
            // guard appears in every action handler below.
            if (!PlayerInfo.instance.isAutomaticTurnDone && (PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.BIG_BLIND || PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.SMALL_BLIND))
            {
                return;
            }

            ResetButtonLight();

            // Toggles the slider. If it was already open, this press is the second one and commits
            // the raise; if it was closed, the press opens it and the block further down fills the
            // bounds.
            GameplayUI.instance.RaiseAmountSlider.gameObject.SetActive(!isRaiseSliderOpen);

            if (isRaiseSliderOpen)
            {
                isRaiseSliderOpen = false;

                // The sound depends on the label: BET plays the bet sound, and anything else plays
                // the raise sound.
                if (buttonName == "BET")
                {
                    SoundManager._instance.PlayButtonSound(SoundManager.SoundType.Bet);
                }
                else
                {
                    SoundManager._instance.PlayButtonSound(SoundManager.SoundType.Raise);
                }

                // Raise commits raiseChipsAmount, the value RaiseAmount last read from the slider.
                // The label then turns to Re-RAISE for this player's next raise.
                Raise();
                isRaised = true;
                GameplayUI.instance.raiseButtonCommandText.text = "Re-RAISE";
            }

            // Only true when this press opened the slider, because the commit path above has
            // already hidden it.
            if (GameplayUI.instance.RaiseAmountSlider.gameObject.activeSelf)
            {
                isRaiseSliderOpen = true;

                // An opening bet ranges from one big blind up to every chip the player has.
                if (buttonName == "BET")
                {
                    if (GameStateManager.instance.isTournament)
                    {
                        raiseMinAmount = TournamentManager._instance.tournamentBetAmount * 2;
                    }
                    else
                    {
                        raiseMinAmount = (PlayerManager.Instance.smallBlindAmount * 2);
                    }

                    if (GameStateManager.instance.isTournament)
                    {
                        raiseBigBlindAmount = TournamentManager._instance.tournamentBetAmount * 2;
                    }
                    else
                    {
                        raiseBigBlindAmount = PlayerManager.Instance.smallBlindAmount * 2;
                    }

                    raiseMaxAmount = playerAccount.totalAvailableChips;
                }

                // The minimum re-raise is the highest bet plus the last raise step. For example,
                // with highest 20 and a lower stake of 10, the difference of 10 is half of a big
                // blind of 20, so the minimum becomes 20 + 20 = 40. With highest 100 and next
                // stake 40, the minimum is 100 + 60 = 160.
                if (buttonName == "RAISE" || buttonName == "Re-RAISE")
                {
                    int lastRaiseDifference = GetDifferenceBetweenLastTwoHighestRaise();
                    raiseMaxAmount = playerAccount.totalAvailableChips;

                    if (GameStateManager.instance.isTournament)
                    {
                        raiseBigBlindAmount = TournamentManager._instance.tournamentBetAmount * 2;
                    }
                    else
                    {
                        raiseBigBlindAmount = PlayerManager.Instance.smallBlindAmount * 2;
                    }

                    if (lastRaiseDifference == raiseBigBlindAmount / 2)
                    {
                        raiseMinAmount = OnBoardGameManager.Instance.highestBetAmount + raiseBigBlindAmount;
                    }
                    else
                    {
                        raiseMinAmount = OnBoardGameManager.Instance.highestBetAmount + GetDifferenceBetweenLastTwoHighestRaise();
                    }
                }

                // All-in pins both bounds to the full stack, so the check below hides the slider.
                if (buttonName == "ALL IN")
                {
                    raiseMinAmount = raiseMaxAmount = playerAccount.totalAvailableChips;
                }

                // The slider works on indexes 0..25 and is reset to index 0, so it starts at the
                // minimum. The table is filled before any value is read from it.
                GameplayUI.instance.RaiseAmountSlider.minValue = 0;
                GameplayUI.instance.RaiseAmountSlider.maxValue = 25;
                GameplayUI.instance.RaiseAmountSlider.value = 0;

                FillSliderValues();

                GameplayUI.instance.raiseAmountText.text = raiseMinAmount.ToString();
                GameplayUI.instance.raiseAmountSliderText.text = raiseMinAmount.ToString();
            }

            // If there is no range to choose from, the amount is fixed at the maximum and the
            // label is rechecked. For example, a minimum of 160 with only 150 chips locks the
            // amount at 150, and the label becomes ALL IN.
            if (raiseMinAmount >= raiseMaxAmount)
            {
                GameplayUI.instance.RaiseAmountSlider.gameObject.SetActive(false);
                raiseChipsAmount = raiseMaxAmount;
                GameplayUI.instance.raiseAmountText.text = raiseChipsAmount.ToString();
                GameplayUI.instance.raiseAmountSliderText.text = raiseChipsAmount.ToString();
                ChangeRaiseButtonName(true, true);
            }
            else
            {
                // Otherwise the amount comes from the current slider position.
                RaiseAmount();
            }
        }
    }

    public void AutomaticCall()
    {
        // Tries the preselection lights in order: check, call, fold, then call-any. The first one
        // whose light is on and whose button is visible and enabled decides the action.
        callingFromAuto = false;

        if (GameplayUI.instance.checkButtonLight.activeSelf && GameplayUI.instance.CheckButton.gameObject.activeSelf && GameplayUI.instance.CheckButton.enabled)
        {
            callingFromAuto = true;
            Check();
        }
        else if (GameplayUI.instance.callButtonLight.activeSelf && GameplayUI.instance.CallButton.gameObject.activeSelf && GameplayUI.instance.CallButton.enabled)
        {
            callingFromAuto = true;
            Call();
        }
        else if (GameplayUI.instance.foldButtonLight.activeSelf && GameplayUI.instance.FoldButton.gameObject.activeSelf && GameplayUI.instance.FoldButton.enabled)
        {
            callingFromAuto = true;
            Fold();
        }
        else if (GameplayUI.instance.callAnyButtonLight.activeSelf && GameplayUI.instance.callAnyButton.gameObject.activeSelf && GameplayUI.instance.callAnyButton.enabled)
        {
            // Call-any resolves at the moment of acting. It checks if checking is allowed, folds
            // with no chips and calls with enough chips.
            if (playerAccount.CanCheck())
            {
                callingFromAuto = true;
                Check();
            }
            else if (playerAccount.HasNoChips())
            {
                callingFromAuto = true;
                Fold();
            }
            else if (playerAccount.HasEnoughChipsToCall())
            {
                callingFromAuto = true;
                Call();
            }
            else
            {
                // When no action fits, isAutomaticCallDone is set instead, so later manual presses
                // commit directly rather than toggling lights.
                PlayerInfo.instance.isAutomaticCallDone = true;
            }
        }
        else
        {
            PlayerInfo.instance.isAutomaticCallDone = true;
        }

        // The call-any preselection is used up on each automatic pass, whichever branch ran.
        GameplayUI.instance.callAnyButton.gameObject.SetActive(false);
        GameplayUI.instance.callAnyButtonLight.SetActive(false);
    }

    /// <summary>
    /// Sets all four lights at once; each flag turns one light on, and omitted flags turn it off.
    /// Callers pass a light's current activeSelf to keep it lit while clearing the others.
    /// </summary>
    private void ResetButtonLight(bool ckeckButtonLight = false, bool callButtonLight = false, bool foldButtonLight = false, bool callAnyButtonLight = false)
    {
        GameplayUI.instance.checkButtonLight.SetActive(ckeckButtonLight);
        GameplayUI.instance.callButtonLight.SetActive(callButtonLight);
        GameplayUI.instance.foldButtonLight.SetActive(foldButtonLight);
        GameplayUI.instance.callAnyButtonLight.SetActive(callAnyButtonLight);
    }

    public override void ManageCommandButtonStatus(bool reset = false)
    {
        // The reset path clears the lights, restores the buttons through ResetActionButton and
        // rebuilds the plain BET/RAISE label.
        if (reset)
        {
            ResetButtonLight();
            ResetActionButton();
            ChangeRaiseButtonName();
        }
        else if (((PlayerInfo.instance.thisPlayer.GetComponent<PlayerAccountManager>()).Equals(playerAccount)))
        {
            if (playerAccount.HasNoChips())
            {
                GameplayUI.instance.DeactivateAllActionButtons();
            }
            else
            {
                // With enough chips, exactly one of Check and Call is shown. The light of the
                // hidden button is cleared so AutomaticCall cannot fire an action that isn't
                // offered, while the other lights keep their state.
                if (playerAccount.HasEnoughChipsToCall())
                {
                    if (playerAccount.CanCheck())
                    {
                        GameplayUI.instance.SetButtonActive(GameplayUI.instance.CheckButton, true);
                        GameplayUI.instance.SetButtonActive(GameplayUI.instance.CallButton, false);
                        ResetButtonLight(GameplayUI.instance.checkButtonLight.activeSelf, false, GameplayUI.instance.foldButtonLight.activeSelf, GameplayUI.instance.callAnyButtonLight.activeSelf);
                    }
                    else
                    {
                        GameplayUI.instance.SetButtonActive(GameplayUI.instance.CheckButton, false);
                        GameplayUI.instance.SetButtonActive(GameplayUI.instance.CallButton, true);
                        ResetButtonLight(false, GameplayUI.instance.callButtonLight.activeSelf, GameplayUI.instance.foldButtonLight.activeSelf, GameplayUI.instance.callAnyButtonLight.activeSelf);
                    }
                }
                else if (playerAccount.HasSameAmountOfChipsForCall())
                {
                    GameplayUI.instance.SetButtonActive(GameplayUI.instance.CheckButton, false);
                    GameplayUI.instance.SetButtonActive(GameplayUI.instance.CallButton, false);
                    ResetButtonLight(false, false, GameplayUI.instance.foldButtonLight.activeSelf, GameplayUI.instance.callAnyButtonLight.activeSelf);
                }
                else
                if (playerAccount.HasLessAmountOfChipsThanCallAmount())
                {
                    GameplayUI.instance.SetButtonActive(GameplayUI.instance.CheckButton, false);
                    GameplayUI.instance.SetButtonActive(GameplayUI.instance.CallButton, false);
                    GameplayUI.instance.SetButtonActive(GameplayUI.instance.FoldButton, true);
                    GameplayUI.instance.SetButtonActive(GameplayUI.instance.RaiseButton, true);
                    ResetButtonLight(false, false, GameplayUI.instance.foldButtonLight.activeSelf, GameplayUI.instance.callAnyButtonLight.activeSelf);
                }

                // Rechecks the label against highestBetAmount, so a stack that can't exceed the
                // highest bet shows ALL IN.
                ChangeRaiseButtonName(true);
            }
        }
    }

    public void ChangeRaiseButtonName(bool checkForAllin = false, bool isSliding = false)
    {
        string raiseButtonName = "RAISE";
        string betButtonName = "BET";
        string allInButtonName = "ALL IN";

        // Without the all-in check, the label only reflects whether anyone has bet this round, and
        // isRaised is dropped when no one has.
        if (!checkForAllin)
        {
            GameplayUI.instance.raiseButtonCommandText.text = OnBoardGameManager.Instance.anyBetInThisRoundYet ? raiseButtonName : betButtonName;
            isRaised = OnBoardGameManager.Instance.anyBetInThisRoundYet ? isRaised : false;
            if (isRaised)
            {
                GameplayUI.instance.raiseButtonCommandText.text = "Re-" + GameplayUI.instance.raiseButtonCommandText.text;
            }
        }
        else if ((PlayerInfo.instance.thisPlayer.GetComponent<PlayerAccountManager>()).Equals(playerAccount))
        {
            // With the all-in check, the compared amount is the slider amount while sliding, and
            // otherwise the highest bet. The label shows ALL IN when that amount isn't below the
            // stack. For example, with 500 chips a slider amount of 499 shows RAISE and 500 shows
            // ALL IN.
            if (OnBoardGameManager.Instance.anyBetInThisRoundYet)
            {
                GameplayUI.instance.raiseButtonCommandText.text = isSliding ? raiseChipsAmount < playerAccount.totalAvailableChips ? raiseButtonName : allInButtonName : OnBoardGameManager.Instance.highestBetAmount < playerAccount.totalAvailableChips ? raiseButtonName : allInButtonName;
                // Mirrors the label choice: whenever the label would be ALL IN, isRaised is
                // cleared.
                isRaised = isSliding ? raiseChipsAmount < playerAccount.totalAvailableChips ? isRaised : false : OnBoardGameManager.Instance.highestBetAmount < playerAccount.totalAvailableChips ? isRaised : false;
                if (isRaised)
                {
                    GameplayUI.instance.raiseButtonCommandText.text = "Re-" + GameplayUI.instance.raiseButtonCommandText.text;
                }
            }
            else
            {
                // Before any bet this round the choice is between BET and ALL IN, and it never
                // carries a "Re-" prefix.
                GameplayUI.instance.raiseButtonCommandText.text = isSliding ? raiseChipsAmount < playerAccount.totalAvailableChips ? betButtonName : allInButtonName : OnBoardGameManager.Instance.highestBetAmount < playerAccount.totalAvailableChips ? betButtonName : allInButtonName;
                isRaised = false;
            }
        }
    }

    public override void TakeAppropriateActionOnTimerOver(int ID = 0)
    {
        // Runs only on the local player's own turn, so other seats' timers do nothing here.
        if (PlayerInfo.instance.IsMyTurn && GetComponent<PlayerTurn>().isMyTurn)
        {
            // Closes the slider and marks the turn done before acting, so late button presses are
            // rejected by the handlers' isPlayerTurnDone checks.
            GameplayUI.instance.RaiseAmountSlider.gameObject.SetActive(false);
            isRaiseSliderOpen = false;
            PlayerInfo.instance.isPlayerTurnDone = true;
            player.isTurnCompleted = true;

            // Folds when the player still owes chips, otherwise checks. For example, a highest bet
            // of 40 against 20 on the table folds, and 40 against 40 checks. The base methods are
            // called directly, so the gates and lights in this class are skipped.
            if (OnBoardGameManager.Instance.highestBetAmount > inGameChipManager.currentChipsCountOnTable)
            {
                base.Fold(ID);
            }
            else
            {
                base.Check(ID);
            }

            base.TakeAppropriateActionOnTimerOver(ID);
        }
    }

    public override void Check(int ID = 0)
    {
        if (PlayerManager.Instance.GetActivePlayer().Contains(PlayerInfo.instance.thisPlayer.gameObject))
        {
            if (PlayerInfo.instance.IsMyTurn && GetComponent<PlayerTurn>().isMyTurn && !PlayerInfo.instance.isPlayerTurnDone)
            {
                // Commits only when automatic calling is done or the press comes from
                // AutomaticCall. Otherwise it falls through to the light toggle below.
                if (PlayerInfo.instance.isAutomaticCallDone || callingFromAuto)
                {
                    if (!PlayerInfo.instance.isAutomaticTurnDone && (PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.BIG_BLIND || PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.SMALL_BLIND))
                    {
                        return;
                    }

                    PlayerInfo.instance.isPlayerTurnDone = true;
                    callingFromAuto = false;
                    ResetButtonLight();
                    // Only the button listener passes -1, so only manual presses flash the check
                    // light.
                    if (ID == -1)
                    {
                        StartCoroutine(FlushLight(GameplayUI.instance.checkFlushLight));
                    }

                    GameplayUI.instance.RaiseAmountSlider.gameObject.SetActive(false);
                    isRaiseSliderOpen = false;
                    player.isTurnCompleted = true;
                    // The base call receives the local SequenceID, not ID; ID only decides the
                    // flash.
                    base.Check(PlayerInfo.instance.thisPlayer.SequenceID);
                    return;
                }
            }

            // Not a committable turn: the press toggles the check preselection and clears the
            // other three lights.
            if (GameStateManager.instance.eCurrentState == Utils.GameStateMachine.ROUND_IN_PROGRESS)
            {
                if (!PlayerInfo.instance.isAutomaticTurnDone && (PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.BIG_BLIND || PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.SMALL_BLIND))
                {
                    return;
                }

                ResetButtonLight(!GameplayUI.instance.checkButtonLight.activeSelf);
            }
        }
    }

    /// <summary>
    /// Shows the given light for half a second of scaled game time as press feedback, then hides
    /// it.
    /// </summary>
    private IEnumerator FlushLight(GameObject flushLight)
    {
        flushLight.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        flushLight.SetActive(false);
    }

    /// <summary>
    /// Never acts on its own: it only toggles the call-any light and clears the others, and
    /// AutomaticCall later turns it into a check, call or fold.
    /// </summary>
    public void CallAny()
    {
        if (GameStateManager.instance.eCurrentState == Utils.GameStateMachine.ROUND_IN_PROGRESS && PlayerManager.Instance.GetActivePlayer().Contains(PlayerInfo.instance.thisPlayer.gameObject))
        {
            if (!PlayerInfo.instance.isAutomaticTurnDone && (PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.BIG_BLIND || PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.SMALL_BLIND))
            {
                return;
            }

            ResetButtonLight(false, false, false, !GameplayUI.instance.callAnyButtonLight.activeSelf);
        }
    }

    public override void Fold(int ID = 0)
    {
        if (PlayerManager.Instance.GetActivePlayer().Contains(PlayerInfo.instance.thisPlayer.gameObject))
        {
            if (PlayerInfo.instance.IsMyTurn && GetComponent<PlayerTurn>().isMyTurn && !PlayerInfo.instance.isPlayerTurnDone)
            {
                // Same gate as Check. Without it the press only toggles the fold light below.
                if (PlayerInfo.instance.isAutomaticCallDone || callingFromAuto)
                {
                    if (!PlayerInfo.instance.isAutomaticTurnDone && (PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.BIG_BLIND || PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.SMALL_BLIND))
                    {
                        return;
                    }

                    PlayerInfo.instance.isPlayerTurnDone = true;
                    callingFromAuto = false;
                    ResetButtonLight();
                    if (ID == -1)
                    {
                        StartCoroutine(FlushLight(GameplayUI.instance.foldFlushLight));
                    }

                    GameplayUI.instance.RaiseAmountSlider.gameObject.SetActive(false);
                    isRaiseSliderOpen = false;
                    player.isTurnCompleted = true;
                    // Forwards under the local SequenceID; ID -1 above only chooses whether to
                    // flash the light.
                    base.Fold(PlayerInfo.instance.thisPlayer.SequenceID);
                    return;
                }
            }

            if (GameStateManager.instance.eCurrentState == Utils.GameStateMachine.ROUND_IN_PROGRESS)
            {
                if (!PlayerInfo.instance.isAutomaticTurnDone && (PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.BIG_BLIND || PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.SMALL_BLIND))
                {
                    return;
                }

                // Toggles the fold preselection and clears the other three lights.
                ResetButtonLight(false, false, !GameplayUI.instance.foldButtonLight.activeSelf);
            }
        }
    }

    public override void Call(int ID = 0, int callAmount = 0)
    {
        if (PlayerManager.Instance.GetActivePlayer().Contains(PlayerInfo.instance.thisPlayer.gameObject))
        {
            // The amount is taken from CallAmount and worked out before the turn gate; it is 0
            // when the stack can't cover the call.
            int amountToCall = CallAmount();
            if (PlayerInfo.instance.IsMyTurn && GetComponent<PlayerTurn>().isMyTurn && !PlayerInfo.instance.isPlayerTurnDone)
            {
                if (PlayerInfo.instance.isAutomaticCallDone || callingFromAuto)
                {
                    if (!PlayerInfo.instance.isAutomaticTurnDone && (PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.BIG_BLIND || PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.SMALL_BLIND))
                    {
                        return;
                    }

                    PlayerInfo.instance.isPlayerTurnDone = true;
                    callingFromAuto = false;
                    ResetButtonLight();
                    if (ID == -1)
                    {
                        StartCoroutine(FlushLight(GameplayUI.instance.callFlushLight));
                    }

                    GameplayUI.instance.RaiseAmountSlider.gameObject.SetActive(false);
                    isRaiseSliderOpen = false;
                    player.isTurnCompleted = true;
                    base.Call(PlayerInfo.instance.thisPlayer.SequenceID, amountToCall);
                    return;
                }
            }

            if (GameStateManager.instance.eCurrentState == Utils.GameStateMachine.ROUND_IN_PROGRESS)
            {
                if (!PlayerInfo.instance.isAutomaticTurnDone && (PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.BIG_BLIND || PlayerInfo.instance.thisPlayer.pRole == Utils.PlayerRole.SMALL_BLIND))
                {
                    return;
                }

                // Toggles the call preselection and clears the other three lights.
                ResetButtonLight(false, !GameplayUI.instance.callButtonLight.activeSelf);
            }
        }
    }

    public override void Raise(int ID = 0, string actionName = "Raise", int raiseAmount = 0)
    {
        int chipsAmount = 0;
        // For SBlind, the tournament small blind is set to the tournament bet amount even if the
        // turn gate below rejects the call.
        if (actionName == "SBlind")
        {
            TournamentManager._instance.smallBlindAmount = TournamentManager._instance.tournamentBetAmount ;
        }

        if (PlayerInfo.instance.IsMyTurn && GetComponent<PlayerTurn>().isMyTurn && !PlayerInfo.instance.isPlayerTurnDone)
        {
            // Blind postings skip the isAutomaticCallDone requirement that ordinary raises need.
            if (PlayerInfo.instance.isAutomaticCallDone || actionName == "SBlind" || actionName == "BBlind")
            {
                switch (actionName)
                {
                    // The small blind posts the small-blind amount, and the big blind posts twice
                    // that. Any action name outside the three cases leaves chipsAmount at 0.
                    case "SBlind":
                        if (GameStateManager.instance.isTournament)
                        {
                            chipsAmount = TournamentManager._instance.smallBlindAmount;
                        }
                        else
                        {
                            chipsAmount = PlayerManager.Instance.smallBlindAmount;
                        }
                        break;

                    case "BBlind":
                        if (GameStateManager.instance.isTournament)
                        {
                            chipsAmount = TournamentManager._instance.smallBlindAmount * 2;
                        }
                        else
                        {
                            chipsAmount = PlayerManager.Instance.smallBlindAmount * 2;
                        }
                        break;

                    case "Raise":

                        if (PlayerInfo.instance.thisPlayer.GetComponent<PlayerAccountManager>().Equals(playerAccount))
                        {
                            // Caps the slider amount at the stack and renames the action. For
                            // example, 350 requested with 300 chips becomes 300 and "All In",
                            // while 200 becomes "Raise", or "Bet" if no one has bet yet.
                            chipsAmount = raiseChipsAmount <= playerAccount.totalAvailableChips ? raiseChipsAmount : playerAccount.totalAvailableChips;

                            if (chipsAmount != playerAccount.totalAvailableChips)
                                actionName = OnBoardGameManager.Instance.anyBetInThisRoundYet ? "Raise" : "Bet";
                            else
                                actionName = "All In";
                        }
                        player.isTurnCompleted = true;

                        break;
                }

                // Marks the turn done before forwarding, so a second commit in the same turn is
                // rejected by the gate above.
                PlayerInfo.instance.isPlayerTurnDone = true;
                base.Raise(PlayerInfo.instance.thisPlayer.SequenceID, actionName, chipsAmount);
            }
        }
    }

    public void RaiseAmount()
    {
        // The float slider value is cast to an index into sliderValues, which must already be
        // filled by FillSliderValues. For example, position 3 reads the fourth stop.
        raiseChipsAmount = sliderValues[(int)GameplayUI.instance.RaiseAmountSlider.value];
        GameplayUI.instance.raiseAmountText.text = raiseChipsAmount.ToString();
        GameplayUI.instance.raiseAmountSliderText.text = raiseChipsAmount.ToString();
        // Updates the label while sliding, so choosing the full stack shows ALL IN.
        ChangeRaiseButtonName(true, true);
    }

    private void FillSliderValues()
    {
        // The first five stops step up one big blind each, capped at the maximum. The other stops
        // spread the rest in twentieths, using integer division, and the last stop is forced to
        // the maximum.
        sliderValues[0] = raiseMinAmount;
        for (int i = 1; i <= 5; i++)
        {
            sliderValues[i] = raiseMinAmount + (i * raiseBigBlindAmount);
            if (sliderValues[i] > raiseMaxAmount)
            {
                sliderValues[i] = raiseMaxAmount;
            }
        }

        // Never negative, because stop 5 is already capped at the maximum. For example, with min
        // 40, big blind 20 and max 1000, stops 1..5 are 60 to 140, the step is (1000-140)/20 = 43,
        // stop 24 is 957 and stop 25 is 1000.
        int stepAmount = (raiseMaxAmount - sliderValues[5]) / 20;
        for (int i = 6; i < 25; i++)
        {
            sliderValues[i] = sliderValues[5] + ((i - 5) * stepAmount);

            if (sliderValues[i] > raiseMaxAmount)
            {
                sliderValues[i] = raiseMaxAmount;
            }
        }

        // Fixes the top stop at the exact maximum, since the integer step leaves stop 24 short of
        // it.
        sliderValues[25] = raiseMaxAmount;
    }

    public int CallAmount()
    {
        int callAmount = 0;

        // The amount owed is the highest bet minus the player's own chips on the table. For
        // example, highest 100 with 40 on the table owes 60; with a stack of 50 that can't be
        // covered, so the result stays 0.
        if (playerAccount.totalAvailableChips >= (OnBoardGameManager.Instance.highestBetAmount - inGameChipManager.currentChipsCountOnTable))
        {
            callAmount = (OnBoardGameManager.Instance.highestBetAmount - inGameChipManager.currentChipsCountOnTable);
        }

        return callAmount;
    }

    public int GetDifferenceBetweenLastTwoHighestRaise()
    {
        int nextLowerStake = 0;
        int difference = 0;

        // Finds the largest stake that is above zero but strictly below the highest bet. Players
        // tied at the highest bet are skipped.
        for (int i = 0; i < PlayerManager.Instance.AllPlayers.Count; i++)
        {
            InGameChipManager playerChipManager = PlayerManager.Instance.AllPlayers[i].GetComponent<InGameChipManager>();

            if (playerChipManager.currentChipsCountOnTable > 0 && playerChipManager.currentChipsCountOnTable > nextLowerStake && playerChipManager.currentChipsCountOnTable < OnBoardGameManager.Instance.highestBetAmount)
            {
                nextLowerStake = playerChipManager.currentChipsCountOnTable;
            }
        }

        // With no such stake, the difference is the whole highest bet. For example, stakes 20, 40
        // and 100 give 100 - 40 = 60.
        difference = OnBoardGameManager.Instance.highestBetAmount - nextLowerStake;

        return difference;
    }

    public void ResetActionButton()
    {
        GameplayUI.instance.raiseAmountText.text = string.Empty;
        // Clearing this shared flag makes the next label update show BET;
        // ManageCommandButtonStatus calls that update right after this.
        OnBoardGameManager.Instance.anyBetInThisRoundYet = false;
        // Players with chips left get their buttons restored, and players with none have all
        // action buttons deactivated.
        if (playerAccount.totalAvailableChips > 0)
        {
            GameplayUI.instance.ResetAllActionButtonForActiveUser();
        }
        else
        {
            GameplayUI.instance.DeactivateAllActionButtons();
        }
    }
}
