/*
 * Scene-wide UI hub, reached through the static Instance. At Awake each direct child is registered
 * as a page under its object name; ShowPage and HidePage then drive UIPage's enter and exit hooks
 * and remember one current page name. The class also fades a status message, turns the buy-in
 * slider into buy-in and blind amounts before joining a room, resets table state after leaving a
 * room and fills the statistics panel from LeaderboardManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIManager : MonoBehaviour {
    public static UIManager Instance;

    public Text tournamentTime;

    public Text userName;
    public Text statisticsUserName;

    public GameObject tournamentResultPanel;
    public GameObject loadingPanel;
    public GameObject inAppPanel;
    public GameObject achivementPanel;
    public GameObject loginPanel;
    public GameObject statisticsPanel;
    public GameObject mainMenuPanel;

    [SerializeField]
    private string defaultPageName;

    /// <summary>
    /// Keyed by child object name; a child without a UIPage is stored as null.
    /// </summary>
    private Dictionary<string, UIPage> dPages = new Dictionary<string, UIPage>();

    /// <summary>
    /// Name of the last page shown; ShowPage ignores requests for this name until HidePage clears
    /// it.
    /// </summary>
    private string currentPageName;

    [Header("Photon Room Handler")]
    [SerializeField]
    public ConnectAndJoinRandom connectAndJoinRandom;
    public bool isServerInitialized;
    public bool isDebugEnabled = true;

    public Text message;

    /// <summary>
    /// Holds the running fade so ShowMessage can stop it before starting a new one.
    /// </summary>
    IEnumerator fadeMessage;

    public Image profileImage, statisticsProfileImage;
    public Text first, second, third;

    [HideInInspector]
    public Sprite profileDefaultSprite;

    public GameObject editUserPanel;
    public GameObject buyinPanel;

    public InputField editPanelUserName;

    public Text userChips;
    public Text waitingMessage;
    public Text buyinSliderChips, buyinSliderBlinds;
    public Text playerRankText;

    public Text statisticsUserChips;
    public Text playedTournament20Min, wonTournament20Min;
    public Text playedTournament40Min, wonTournament40Min;
    public Text playedTournament60Min, wonTournament60Min;
    public Text charity;

    public UIButtonToggle musicButton, soundButton;

    public Slider buyinSlider;

    private void Awake() {
        Debug.unityLogger.logEnabled = isDebugEnabled;
        Instance = this;
        InitializeAllPages();
        tournamentResultPanel.SetActive(false);
        loadingPanel.SetActive(false);
        // Created now so the first ShowMessage has an enumerator to pass to StopCoroutine.
        fadeMessage = FadeMessage();
        // Keeps the starting profile sprite before anything replaces it.
        profileDefaultSprite = profileImage.sprite;
    }

    private void Start() {
        ShowPage(defaultPageName);
        CalculateBuyin();
    }

    private void InitializeAllPages() {
        // Only direct children are registered; Dictionary.Add throws on a repeated name, so
        // sibling page names must be unique.
        foreach (Transform item in transform) {
            Debug.Log(item.name);
            dPages.Add(item.name, item.GetComponent<UIPage>());
        }
    }

    /// <summary>
    /// The previous page is not hidden, and an unknown name throws KeyNotFoundException.
    /// </summary>
    public void ShowPage(string pageName) {
        if (pageName.Equals(currentPageName)) {
            return;
        }
        currentPageName = pageName;
        Debug.Log(currentPageName);
        dPages[currentPageName].gameObject.SetActive(true);
        dPages[currentPageName].OnPageEnter();
    }

    public void HidePage(string pageName) {
        if (dPages[pageName].gameObject.activeSelf) {
            dPages[pageName].OnPageExit();
            // Clearing the name lets the same page be shown again; hiding a page that is already
            // inactive leaves the name set.
            currentPageName = string.Empty;
        }
    }

    public void ShowMessage(string msg) {
        // A finished iterator cannot restart, so each message stops the old fade, resets alpha to
        // 1 and gets a fresh FadeMessage.
        StopCoroutine(fadeMessage);
        Color col = message.color;
        col.a = 1;
        message.color = col;
        message.text = msg;
        fadeMessage = FadeMessage();
        StartCoroutine(fadeMessage);
    }

    /// <summary>
    /// Lowers alpha by 0.01 per wait, about 100 steps; each step lasts at least one frame, so the
    /// fade takes around 1.7 seconds at 60 fps.
    /// </summary>
    IEnumerator FadeMessage() {
        Color col = message.color;
        while (col.a > 0) {
            col.a -= 0.01f;
            message.color = col;
            yield return new WaitForSeconds(0.01f);
        }
        // Float steps can end slightly below zero, so alpha is set to exactly 0.
        col.a = 0;
        message.color = col;
    }
    public void JoinOrCreateRandomRoom() {
        StartCoroutine(CreateORJoin());
    }

    IEnumerator CreateORJoin() {
        // Waits one frame before asking ConnectAndJoinRandom to join or create a room.
        yield return null;
        connectAndJoinRandom.JoinOrCreateRoom();
    }

    public bool LeaveRoom() {
        bool val = connectAndJoinRandom.LeaveRoom();
        // Table, chat and popup state is reset only when leaving succeeded; otherwise nothing
        // changes and false is returned.
        if (val) {
            ResetPlayer();
            CardManager.Instance.ResetDeckCard();
            if (waitingMessage.gameObject.activeSelf) {
                waitingMessage.gameObject.SetActive(false);
            }
            ChatManager._intance.hide = true;
            ChatManager._intance.ShowHideChatWindow();
            GameplayUI.instance.HidePopUp("ShowOrHideCard");
            TableManager.Instace.ResetCoroutine();
            if(PlayerManager.Instance.dealerIndex >= 0) {
                PlayerManager.Instance.dealerIndex = -1;
            }
            GameStateManager.instance.playerNotificationCounter = 0;
        }
        return val;
    }

    public void ShowSettingsPage() {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        ShowPage("SettingPanel");
    }
    public void HideSettingsPage() {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        HidePage("SettingPanel");
    }

    public void Back() {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        LeaveRoom();
    }

    public void DemoButton() {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
    }

    /// <summary>
    /// callingFromScript is false only for slider events, and only those play the slider sound.
    /// </summary>
    public void CalculateBuyin(bool callingFromScript = true) {
        if (!callingFromScript) {
            SoundManager._instance.PlayButtonSound(SoundManager.SoundType.Slider);
        }
        // Slider steps 0 to 4 map to 200, 400, 1000, 2000 and 4000 chips; any other value keeps
        // the previous buy-in.
        switch ((int)buyinSlider.value) {
            case 0: { PlayerManager.Instance.buyInAmount = 200; }
                break;
            case 1: { PlayerManager.Instance.buyInAmount = 400; }
                break;
            case 2: { PlayerManager.Instance.buyInAmount = 1000; }
                break;
            case 3: { PlayerManager.Instance.buyInAmount = 2000; }
                break;
            case 4: { PlayerManager.Instance.buyInAmount = 4000; }
                break;
            default:
                break;
        }
        buyinSliderChips.text = "Buy In\n" + PlayerManager.Instance.buyInAmount;
        // The small blind is one percent of the buy-in, halved: 1000 gives 5, shown as blinds
        // 5/10.
        PlayerManager.Instance.smallBlindAmount = PlayerManager.Instance.buyInAmount / 100 / 2;
        buyinSliderBlinds.text = "Blinds\n" + PlayerManager.Instance.smallBlindAmount + "/" + (PlayerManager.Instance.smallBlindAmount * 2);
    }

    public void PlayNoramlPoker() {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        CalculateBuyin();
        PlayerManager.Instance.smallBlindAmount = PlayerManager.Instance.buyInAmount / 100 / 2;
        // Entry needs the buy-in plus one big blind; a 1000 buy-in needs 1010 chips.
        if (PlayerManager.Instance.playerTotalChips >= PlayerManager.Instance.buyInAmount + (PlayerManager.Instance.smallBlindAmount * 2)) {
            buyinPanel.SetActive(false);
            Instance.tournamentTime.gameObject.SetActive(false);
            GameStateManager.instance.isTournament = false;
            Instance.JoinOrCreateRandomRoom();
        } else {
            AlertManager._instance.ShowError("Sorry! you have " + PlayerManager.Instance.playerTotalChips + " chips. Minimum " + (PlayerManager.Instance.buyInAmount + (PlayerManager.Instance.smallBlindAmount * 2)) + " chips required to enter the game.");
        }
    }

    public void HideBuinPanel() {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        buyinPanel.SetActive(false);
    }

    /// <summary>
    /// Copies the current header texts and LeaderboardManager counts when the panel opens; the
    /// panel does not update while it stays open.
    /// </summary>
    public void ShowStatistics(bool val) {
        if (val) {
            statisticsPanel.SetActive(true);
            statisticsUserName.text = userName.text;
            statisticsUserChips.text = userChips.text;
            statisticsProfileImage.sprite = profileImage.sprite;
            playedTournament20Min.text = LeaderboardManager._instance.twentyMinTotalGame.ToString();
            playedTournament40Min.text = LeaderboardManager._instance.fourtyMinTotalGame.ToString();
            playedTournament60Min.text = LeaderboardManager._instance.sixtyMinTotalGame.ToString();

            wonTournament20Min.text = LeaderboardManager._instance.twentyMinGameWin.ToString();
            wonTournament40Min.text = LeaderboardManager._instance.fourtyMinGameWin.ToString();
            wonTournament60Min.text = LeaderboardManager._instance.sixtyMinGameWin.ToString();
            charity.text = LeaderboardManager._instance.totalCharity.ToString();
        } else {
            statisticsPanel.SetActive(false);
        }
    }

    public void HideTournamentResult() {
        tournamentResultPanel.SetActive(false);
    }

    public void ResetPlayer() {
        GameplayUI.instance.ResetAllActionButtonForActiveUser();
    }
}
