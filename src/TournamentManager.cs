/*
 * Drives the poker tournament menus: creating a tournament with optional password and charity
 * share, listing and filtering tournaments from the server, checking an entry before joining, and
 * starting play when the Photon room's prep time runs out. Creation goes CreateTournament, then
 * the charity panel (CalculateCharityChips, DonateChips or AfterDonate), then a Photon room named
 * after the tournament. Joining goes JoinTournamentConfirm, then GetTournament, which re-fetches
 * the entry and joins only if it still matches the list. OnJoinedTournament then either runs the
 * prep timer or takes the buy-in and charity and switches to gameplay. The submenus share
 * selectedTournament, allContent and the password fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System;
using System.Globalization;

public class TournamentManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake. Other methods here reach the timer controller and selected tournament through
    /// it.
    /// </summary>
    public static TournamentManager _instance; 
    public GameObject tournamentPanel; 
    	
	/// <summary>
	/// The five submenus below are toggled so that normally only one is active; Back works out
	/// where to return from whichever one is active.
	/// </summary>
	public GameObject mainMenu; 
	public GameObject creationMenu;
    public GameObject searchingMenu; 
    public GameObject joiningMenu; 
    public GameObject timerMenu;

    public GameObject tournamentContentHolder;
    public GameObject passwordCreationPanel;
    public GameObject passwordVerifyPanel;

    public GameObject backButton;

    public Text searchingText;
    public Text timerText;
    public Text charityChipsText; 
    public Text charityPercentageText;
    public Text joiningMsg;

    public InputField tournamentName;
    public InputField tournamentDescription;
    public InputField tournamentCost;
    public InputField tournamentSearchName;
    public InputField createPassword;
    public InputField reCreatePassword;
    public InputField searchPassword;

    public Dropdown drpGameTime;
    public Dropdown drpPrepTime;
    public Dropdown drpMaxPlayers;

    /// <summary>
    /// These bounds and the steps in Awake set the dropdown options, e.g. game time 20, 40, 60 and
    /// prep time 5, 10, 15 plus an extra "1".
    /// </summary>
    public int minGamePlayTime = 20;
    public int maxGamePlayTime = 60;
    public int minPrepTime = 5;
    public int maxPrepTime = 15;
    /// <summary>
    /// Default buy-in text. ValidateCost raises any lower entry to this value.
    /// </summary>
    public int minTournamentCost = 300;

    [HideInInspector]
    public int currentGamePlayTime, currentPrepTime;

    GameObject tournamentContent;

    /// <summary>
    /// Endpoints are built once when the component is created, from LogInManager.serverPath as it
    /// stands then.
    /// </summary>
    private string searchAllUrl = LogInManager.serverPath + "get_all_tournament";
    private string deleteUrl = LogInManager.serverPath + "delete_tournament";
    private string createUrl = LogInManager.serverPath + "create_tournament";
    private string searchByTNameUrl = LogInManager.serverPath + "get_tournament_by_name";
    private string updateUrl = LogInManager.serverPath + "update_tournament";
    private string charityUrl = LogInManager.serverPath + "add_payment";
    
    [HideInInspector]
    public List<string> selectedRoom = new List<string>();
    /// <summary>
    /// Search results keyed by displayed tournament name. Cleared with the list rows by
    /// DestroyAllTournamentContent and used for prefix filtering and single removal.
    /// </summary>
    public Dictionary<string, TournamentUIData> allContent = new Dictionary<string, TournamentUIData>();
    /// <summary>
    /// Overwritten by UpdateTournamentBetAmount from the selected buy-in and sent to all players by
    /// RPC.
    /// </summary>
    public int tournamentBetAmount = 20; 
    [HideInInspector]
    public bool isTimerStarted;
    [HideInInspector]
    public bool isTournamentStarted;

    public int smallBlindAmount = 20;
    public int bettingIncrementTime = 5; 

    /// <summary>
    /// Password chosen in the creation panel. An empty value means the tournament is open.
    /// </summary>
    string password = string.Empty;
    /// <summary>
    /// Copy of the password that is sent to the server on insert or update and passed to sharing.
    /// AfterDonate clears it when password is empty.
    /// </summary>
    public string tPassword = string.Empty;

    /// <summary>
    /// Cached on the first TooglePassword call. The second and third Image act as the on and off
    /// indicators, so SetPassword and ResetData depend on this being filled first.
    /// </summary>
    Image[] allPasswordImg;
    /// <summary>
    /// Set either to a new object in CreateTournament or to a list entry chosen for joining. Later
    /// steps read buy-in, charity and game time from it.
    /// </summary>
    public TournamentUIData selectedTournament;
    public TournamentTimerController tournamentTimerController;
    public GameObject shareButton;
    public GameObject menuFooter;
    public GameObject charityPanel;
    public int totalPrize;
    public Slider charitySlider;

    void Awake()
    {
        _instance = this;

        // Start at the lowest settings to match the first dropdown option of each list.
        currentPrepTime = minPrepTime;
        currentGamePlayTime = minGamePlayTime;
        tournamentPanel.SetActive(false);
        mainMenu.SetActive(true);
        creationMenu.SetActive(false);
        searchingMenu.SetActive(false);
        timerMenu.SetActive(false);
        charityPanel.SetActive(false);

        tournamentContent = Resources.Load<GameObject>("TournamentContent");

        InitializeDropDownList(drpMaxPlayers, 2, Utils.MAX_CHAIR, 1);
        InitializeDropDownList(drpGameTime, minGamePlayTime, maxGamePlayTime, 20, " Min");
        InitializeDropDownList(drpPrepTime, minPrepTime, maxPrepTime, 5, " Min");

        //MinPrepTime
        drpPrepTime.options.Insert(0, new Dropdown.OptionData("1"));

        //Select first element
        drpPrepTime.value = 1;
        drpPrepTime.value = 0;

        // Shows the minimum cost so CreateTournament has a number to parse.
        tournamentCost.text = minTournamentCost.ToString();
    }
    
    public void OpenTournamentPanel()
    {
        tournamentPanel.SetActive(true);
    }

    public void EnterToCreateTournament()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        mainMenu.SetActive(false);
        creationMenu.SetActive(true);
    }

    /// <summary>
    /// Checks the submenus in a fixed order and acts on the first active one. The order matters if
    /// more than one is active.
    /// </summary>
    public void Back()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        if (mainMenu.activeSelf)
        {
            tournamentPanel.SetActive(false);
            UIManager.Instance.ShowPage("MainMenuPanel");
        }
        else if (creationMenu.activeSelf)
        {
            ResetData();
            mainMenu.SetActive(true);
            creationMenu.SetActive(false);
        }
        else if (searchingMenu.activeSelf)
        {
            DestroyAllTournamentContent();
            mainMenu.SetActive(true);
            searchingMenu.SetActive(false);
        }
        else if (joiningMenu.activeSelf)
        {
            searchingMenu.SetActive(true);
            joiningMenu.SetActive(false);
        }
        else if (timerMenu.activeSelf)
        {
            // The player only leaves the timer screen if the room was actually left. The master
            // client also removes the server listing so others no longer see it.
            if (UIManager.Instance.LeaveRoom())
            {
                if (PhotonNetwork.isMasterClient)
                {
                    StartCoroutine(DeleteTournament(selectedTournament.tName));
                }
                mainMenu.SetActive(true);
                timerMenu.SetActive(false);
                tournamentPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clears the dictionary and the row objects together so that allContent never points at
    /// destroyed rows.
    /// </summary>
    void DestroyAllTournamentContent()
    {
        allContent.Clear();
        foreach (Transform child in tournamentContentHolder.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Works as an on/off switch. Turning it off clears the password right away, while turning it
    /// on only opens the panel, and SetPassword lights the indicator once a password is accepted.
    /// </summary>
    public void TooglePassword(GameObject buttonParent)
    {
        if (allPasswordImg == null || allPasswordImg.Length == 0)
        {
            allPasswordImg = buttonParent.GetComponentsInChildren<Image>();
        }

        if (allPasswordImg[1].enabled)
        {
            allPasswordImg[1].enabled = false;
            allPasswordImg[2].enabled = true;
            password = string.Empty;
        }
        else
        {
            passwordCreationPanel.SetActive(true);
        }
    }

    /// <summary>
    /// The password must be non-empty and typed the same twice. On success both fields are cleared
    /// so the panel opens blank next time.
    /// </summary>
    public void SetPassword()
    {
        if (createPassword.text == string.Empty)
        {
            AlertManager._instance.ShowError("Enter a valid Password!");
        }
        else if (reCreatePassword.text == string.Empty)
        {
            AlertManager._instance.ShowError("Re-Enter Password!");
        }
        else if (createPassword.text != reCreatePassword.text)
        {
            AlertManager._instance.ShowError("Password doesn't match!");
        }
        else
        {
            allPasswordImg[1].enabled = true;
            allPasswordImg[2].enabled = false;

            password = createPassword.text;
            tPassword = password;

            createPassword.text = string.Empty;
            reCreatePassword.text = string.Empty;           

            passwordCreationPanel.SetActive(false);
        }
    }
    
    public void CancelPassword()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        createPassword.text = string.Empty;
        reCreatePassword.text = string.Empty;

        password = string.Empty;

        passwordCreationPanel.SetActive(false);
    }

    /// <summary>
    /// Compares the typed text with the password stored on the chosen entry. A match clears that
    /// stored password before JoinTournament is called on the entry.
    /// </summary>
    public void VerifyPassword(InputField txt)
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        if (txt.text == string.Empty)
        {
            AlertManager._instance.ShowError("Enter a valid Password!");
        }
        else if(txt.text != selectedTournament.password)
        {
            AlertManager._instance.ShowError("Invalid Password!");
        }
        else
        {
            txt.text = string.Empty;
            passwordVerifyPanel.SetActive(false);

            selectedTournament.password = string.Empty;
            selectedTournament.JoinTournament();
        }
    }

    public void CancelVerifyPassword(InputField txt)
    {
        txt.text = string.Empty;
        passwordVerifyPanel.SetActive(false);
        // Back then acts on whichever submenu is still active.
        Back();
    }

    /// <summary>
    /// The buy-in check compares the typed cost with the player's chips. The game time is then read
    /// from the plain option text, because the " Min" suffix is only on the caption, so int.Parse
    /// works on it.
    /// </summary>
    public void CreateTournament()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);

        if (tournamentName.text.Trim() == string.Empty)
        {
            AlertManager._instance.ShowError("Enter a valid Tournament Name.");
        }
        else if(tournamentDescription.text.Trim() == string.Empty)
        {
            AlertManager._instance.ShowError("Enter Tournament Description.");
        }
        else if(int.Parse(tournamentCost.text) > PlayerManager.Instance.playerTotalChips)
        {
            AlertManager._instance.ShowError("Sorry! you have " + PlayerManager.Instance.playerTotalChips + " chips. To create this tournament you need " + int.Parse(tournamentCost.text) + " chips.");
        }
        else
        {
            currentGamePlayTime = int.Parse(drpGameTime.options[drpGameTime.value].text);

            backButton.SetActive(false);
            selectedTournament = new TournamentUIData();
            selectedTournament.buyIn = int.Parse(tournamentCost.text);
            selectedTournament.tName = tournamentName.text.Trim();
            selectedTournament.tPassword = password;
            selectedTournament.gamePlayTime = currentGamePlayTime;

            // Passing true resets the charity display to 0 chips and 0% before the panel opens.
            CalculateCharityChips(true);

            charityPanel.SetActive(true);
        }
    }

    /// <summary>
    /// Sets the player's in-game stack from the tournament length: 20 gives 5000, 40 gives 10000,
    /// 60 gives 20000, and any other value gives 1000.
    /// </summary>
    public void CalculateBuyinAmount(int gamePlayTime)
    {
        switch (gamePlayTime)
        {
            case 20: PlayerManager.Instance.buyInAmount = 5000;
                break;
            case 40: PlayerManager.Instance.buyInAmount = 10000;
                break;
            case 60: PlayerManager.Instance.buyInAmount = 20000;
                break;
            default: PlayerManager.Instance.buyInAmount = 1000;
                break;
        }
    }

    /// <summary>
    /// Blind-raise interval by tournament length: 20 gives 5, 40 gives 7, 60 gives 10, and any
    /// other value gives 1.
    /// </summary>
    public void UpdateBettingTime(int gamePlayTime)
    {
        switch (gamePlayTime)
        {
            case 20:
                bettingIncrementTime = 5;
                break;
            case 40:
                bettingIncrementTime = 7;
                break;
            case 60:
                bettingIncrementTime = 10;
                break;
            default:
                bettingIncrementTime = 1;
                break;
        }
    }

    public void UpdateTournamentBetAmount()
    {
        tournamentBetAmount = GetTournamentBetAmount(selectedTournament.buyIn);
        // A buffered RPC through the server also reaches players who join after it was sent.
        GameStateManager.instance.GetComponent<PhotonView>().RPC("SetBettingAmount", PhotonTargets.AllBufferedViaServer, tournamentBetAmount);
    }
    
    /// <summary>
    /// Rounds buy-in/30 up to the next multiple of 10. For example, 1000 gives 33, so 3 tens plus a
    /// remainder becomes 4, which returns 40. A cost of 300 gives exactly 10, and any cost under 30
    /// returns 0.
    /// </summary>
    public int GetTournamentBetAmount(int tCost)
    {
        int smallBlindVal = tCost / 30;
        int roundOffVal = (smallBlindVal / 10);

        if (smallBlindVal % 10 != 0)
            roundOffVal++;

        smallBlindVal = roundOffVal * 10;
        return smallBlindVal;
    }

    /// <summary>
    /// Splits seconds into hour, minute and second parts and leaves out the zero parts. For
    /// example, 3725 gives "1hour 2min 5sec ", and 0 gives an empty string.
    /// </summary>
    public string SecondToTimeString(int sec)
    {
        int minutes = sec / 60;
        sec = sec % 60;
        int hours = minutes / 60;
        minutes = minutes % 60;
        string hourTime = hours == 0 ? string.Empty : hours.ToString() + "hour ";
        string minTime = minutes == 0 ? string.Empty : minutes.ToString() + "min ";
        string secTime = sec == 0 ? string.Empty : sec.ToString() + "sec ";

        return hourTime + minTime + secTime;
    }

    public void SearchTournament()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);

        searchingText.gameObject.SetActive(true);
        mainMenu.SetActive(false);
        searchingMenu.SetActive(true);

        StartCoroutine(SearchAllTournament());
    }

    public void RefreshTournamentList()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        DestroyAllTournamentContent();
        SearchTournament();
    }

    public void JoinTournament()
    {
        PhotonNetwork.JoinRoom("Demo");
    }

    /// <summary>
    /// The join message is only shown while prep time remains; an empty name is shown as "Player".
    /// </summary>
    public void OnClientJoin(string pName)
    {
        if (_instance.tournamentTimerController.tournamentPrepTime > 0f)
        {
            UIManager.Instance.ShowMessage((pName == string.Empty ? "Player" : pName) + " join to your tournament.");
        }
    }

    /// <summary>
    /// A prep time of zero or less means the tournament starts now. Otherwise the remaining prep
    /// time is counted down on the timer screen.
    /// </summary>
    public void OnJoinedTournament(float prepTime, float gameTime)
    {
        if (UIManager.Instance.loadingPanel.activeSelf)
        {
            UIManager.Instance.loadingPanel.SetActive(false);
        }

        DestroyAllTournamentContent();
        joiningMenu.SetActive(false);

        if (prepTime <= 0f)
        {
            // The game-time switch below only counts lengths of 20, 40 or 60 toward the
            // leaderboard totals.
            PlayerManager.Instance.removedPlayers.Clear();

            switch (_instance.selectedTournament.gamePlayTime)
            {
                case 20:
                    LeaderboardManager._instance.twentyMinTotalGame++;
                    break;
                case 40:
                    LeaderboardManager._instance.fourtyMinTotalGame++;
                    break;
                case 60:
                    LeaderboardManager._instance.sixtyMinTotalGame++;
                    break;
            }

            // Only the master client deletes the listing and earns the hosted achievement; every
            // player earns the played achievement.
            if (PhotonNetwork.isMasterClient)
            {
                StartCoroutine(DeleteTournament(selectedTournament.tName));
                AchivementManager._instance.CalculateAllAchivement(AchivementManager.AchivementType.CalculateTournamentHosted, 1);
            }
            AchivementManager._instance.CalculateAllAchivement(AchivementManager.AchivementType.CalculateTournamentPlayed, 1);

            LeaderboardManager._instance.CalculateXP(false);
            LeaderboardManager._instance.StartCoroutine(LeaderboardManager._instance.InsertLeaderBoard());

            VideoRecorder.instance.StartRecording();

            // Prep time is set to zero so that OnClientJoin stops announcing joins once play has
            // started.
            _instance.tournamentTimerController.tournamentPrepTime = 0f;
            _instance.tournamentTimerController.StartTournamentTimer(gameTime);

            // Local chips drop by buy-in plus any charity, and the server gets the same total as
            // one negative amount. For example, a buy-in of 700 plus 300 charity deducts 1000 in
            // both places.
            PlayerManager.Instance.playerTotalChips -= selectedTournament.buyIn;
            int deductedChips = selectedTournament.buyIn;

            if (selectedTournament.charityAmount > 0)
            {
                LeaderboardManager._instance.totalCharity += selectedTournament.charityAmount;
                AchivementManager._instance.CalculateAllAchivement(AchivementManager.AchivementType.CalculateDonatedCoins, selectedTournament.charityAmount);
                PlayerManager.Instance.playerTotalChips -= selectedTournament.charityAmount;
                deductedChips += selectedTournament.charityAmount;
                // The charity share is also posted separately to the payment endpoint.
                StartCoroutine(AddChips(selectedTournament.charityAmount));
            }

            AchivementManager._instance.UpdateAchivement();
            PlayerManager.Instance.StartCoroutine(PlayerManager.Instance.AddPlayerChips(LeaderboardManager._instance.uid, -deductedChips));
            UIManager.Instance.userChips.text = PlayerManager.Instance.playerTotalChips.ToString();

            mainMenu.SetActive(true);
            timerMenu.SetActive(false);
            tournamentPanel.SetActive(false);
            UIManager.Instance.HidePage("MainMenuPanel");
            UIManager.Instance.ShowPage("GamePlayUIPanel");
        }
        else
        {
            // The game length is stored before the prep countdown starts, so the timer can use it
            // once prep ends.
            _instance.tournamentTimerController.tournamentTime = gameTime;
            _instance.tournamentTimerController.StartTournamentPrepTimer(prepTime);
            tournamentPanel.SetActive(true);
            mainMenu.SetActive(false);
            timerMenu.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the list from the server. Nameless entries are skipped, and the start time shown is
    /// start_time plus prep_time. For example, 10:00:00 plus 00:05:00 is shown as 10:05.
    /// </summary>
    IEnumerator SearchAllTournament()
    {
        tournamentSearchName.text = string.Empty;
        searchingText.text = "Searching...";

        WWWForm form = new WWWForm();

        form.AddField("device_type", "iOS");

        WWW www = new WWW(searchAllUrl, form);        

        yield return www;        

        if (www.error == null)
        {
            Debug.Log("Tournament Data received");
            JsonData dataLst = JsonMapper.ToObject(www.text);
            Debug.Log("Result : " + dataLst["result"].Count);
            // On a request error no rows are added, so the empty check below shows the not-found
            // text.
            if (dataLst["result"].Count > 0)
            {
                for (int i = 0; i < dataLst["result"].Count; i++)
                {
                    if (dataLst["result"][i]["tournament_name"].ToString().Trim() == string.Empty)
                        continue;

                    TournamentUIData data = Instantiate(tournamentContent).GetComponent<TournamentUIData>();

                    data.transform.SetParent(tournamentContentHolder.transform);
                    data.transform.localScale = Vector3.one;

                    data.txtTName.text = dataLst[2][i]["tournament_name"].ToString();
                    data.txtTDesc.text = dataLst[2][i]["tournament_desc"].ToString();
                    data.txtTSDate.text = "Start Date :- " + dataLst[2][i]["start_date"].ToString();
                    DateTime tStartTime = DateTime.ParseExact(dataLst[2][i]["start_time"].ToString(), "HH:mm:ss", CultureInfo.InvariantCulture);
                    DateTime tPrepTime = DateTime.ParseExact(dataLst[2][i]["prep_time"].ToString(), "HH:mm:ss", CultureInfo.InvariantCulture);
                    data.txtTSTime.text = "Start Time :- " + (tStartTime).AddHours(tPrepTime.Hour).AddMinutes(tPrepTime.Minute).AddSeconds(tPrepTime.Second).ToShortTimeString();
                    data.txtTLength.text = "Length :- " + dataLst[2][i]["tournament_time"].ToString();
                    data.txtTCost.text = "Buy-in :- " + dataLst[2][i]["tournament_cost"].ToString();
                    data.buyIn = int.Parse(dataLst[2][i]["tournament_cost"].ToString());
                    DateTime tLength = DateTime.ParseExact(dataLst[2][i]["tournament_time"].ToString(), "HH:mm:ss", CultureInfo.InvariantCulture);
                    // Converts the HH:mm:ss length into minutes; "00:40:00" gives 40, matching the
                    // game-time switch cases elsewhere.
                    data.gamePlayTime = (tLength.Hour * 60) + tLength.Minute;
                    data.password = dataLst[2][i]["tournament_password"].ToString();
                    data.tPassword = dataLst[2][i]["tournament_password"].ToString();
                    data.txtCharity.text = "Charity :- " + dataLst[2][i]["charity_amnt"].ToString();
                    data.charityAmount = int.Parse(dataLst[2][i]["charity_amnt"].ToString());
                    data.tName = data.txtTName.text;

                    // Dictionary.Add throws on a repeated key, so names must be unique for the
                    // loop to finish.
                    allContent.Add(data.txtTName.text, data);
                    
                }
            }
        }

        // Reached on both success and error, so the status text always ends up set.
        if (allContent.Count == 0)
        {
            searchingText.text = "No tournaments found.";
        }
        else
        {
            searchingText.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// The count is checked before removal, so 1 or less means this was the last row.
    /// </summary>
    public void DestroyContent(string tName)
    {
        Destroy(allContent[tName].gameObject);

        if(allContent.Count <= 1)
        {
            searchingText.gameObject.SetActive(true);
            searchingText.text = "No tournaments found.";
        }
        allContent.Remove(tName);
    }

    /// <summary>
    /// Posts only the name and logs the reply; callers do not wait for it.
    /// </summary>
    public IEnumerator DeleteTournament(string tName)
    {
        WWWForm form = new WWWForm();

        form.AddField("t_name", tName);

        WWW www = new WWW(deleteUrl, form);

        yield return www;

        if (www.error == null)
        {
            Debug.Log(www.text);
        }
    }

    /// <summary>
    /// Sends the full creation form. Times are written as unpadded H:M:S, so 20 minutes becomes
    /// "0:20:0" and 60 becomes "1:0:0".
    /// </summary>
    IEnumerator InsertTournament()
    {
        WWWForm form = new WWWForm();

        form.AddField("user_id", LeaderboardManager._instance.uid);
        form.AddField("room_id", 1);
        form.AddField("t_name", tournamentName.text.Trim());
        form.AddField("t_desc", tournamentDescription.text.Trim());
        TimeSpan currentTime = TimeSpan.FromMinutes(currentGamePlayTime);
        form.AddField("t_time", currentTime.Hours + ":" + currentTime.Minutes + ":" + currentTime.Seconds);
        currentTime = TimeSpan.FromMinutes(currentPrepTime);
        form.AddField("prep_time", currentTime.Hours + ":" + currentTime.Minutes + ":" + currentTime.Seconds);
        form.AddField("max_player", drpMaxPlayers.captionText.text);
        form.AddField("t_cost", selectedTournament.buyIn);
        form.AddField("t_password", tPassword);
        form.AddField("charity_amnt", selectedTournament.charityAmount);

        // Runs after every field has been copied into the form, so clearing the inputs does not
        // change what is sent.
        ResetData();

        WWW www = new WWW(createUrl, form);

        yield return www;

        Debug.Log(www.text);
    }

    /// <summary>
    /// Clears name, description and the password toggle. It does not touch tPassword or the cost
    /// field.
    /// </summary>
    void ResetData()
    {
        tournamentName.text = string.Empty;
        tournamentDescription.text = string.Empty;

        if (allPasswordImg != null && allPasswordImg.Length > 0)
        {
            allPasswordImg[1].enabled = false;
            allPasswordImg[2].enabled = true;

            password = string.Empty;
        }
    }

    /// <summary>
    /// Same form as InsertTournament without user_id and room_id; the server matches the entry by
    /// t_name.
    /// </summary>
    IEnumerator UpdateTournament()
    {
        WWWForm form = new WWWForm();

        form.AddField("t_name", tournamentName.text.Trim());
        form.AddField("t_desc", tournamentDescription.text.Trim());
        TimeSpan currentTime = TimeSpan.FromMinutes(currentGamePlayTime);
        form.AddField("t_time", currentTime.Hours + ":" + currentTime.Minutes + ":" + currentTime.Seconds);
        currentTime = TimeSpan.FromMinutes(currentPrepTime);
        form.AddField("prep_time", currentTime.Hours + ":" + currentTime.Minutes + ":" + currentTime.Seconds);
        form.AddField("max_player", drpMaxPlayers.captionText.text);
        form.AddField("t_cost", selectedTournament.buyIn);
        form.AddField("t_password", tPassword);
        form.AddField("charity_amnt", selectedTournament.charityAmount);

        ResetData();

        WWW www = new WWW(updateUrl, form);

        yield return www;

        Debug.Log(www.text);        
    }

    /// <summary>
    /// Looks the name up first, so an existing tournament with that name is updated instead of
    /// inserted again.
    /// </summary>
    public void InsertOrUpdateTournament()
    {
        StartCoroutine(GetTournament(tournamentName.text.Trim(), true));
    }

    /// <summary>
    /// Serves two flows. With forInsert it picks insert or update by whether the lookup found
    /// anything. Otherwise it checks the selected entry against fresh server data before joining.
    /// </summary>
    IEnumerator GetTournament(string tName, bool forInsert)
    {
        WWWForm form = new WWWForm();

        form.AddField("t_name", tName);

        WWW www = new WWW(searchByTNameUrl, form);

        yield return www;

        if (www.error == null)
        {
            JsonData dataLst = JsonMapper.ToObject(www.text);            
            Debug.LogError(dataLst[2].Count);

            if (forInsert)
            {
                if (dataLst[2].Count == 0)
                {
                    StartCoroutine(InsertTournament());
                }
                else
                {
                    StartCoroutine(UpdateTournament());
                }
            }
            else
            {
                if (dataLst[2].Count != 0) //for join
                {
                    DateTime tStartTime = DateTime.ParseExact(dataLst[2]["start_time"].ToString(), "HH:mm:ss", CultureInfo.InvariantCulture);
                    DateTime tPrepTime = DateTime.ParseExact(dataLst[2]["prep_time"].ToString(), "HH:mm:ss", CultureInfo.InvariantCulture);
                    string startTime = (tStartTime).AddHours(tPrepTime.Hour).AddMinutes(tPrepTime.Minute).AddSeconds(tPrepTime.Second).ToShortTimeString();

                    DateTime tLength = DateTime.ParseExact(dataLst[2]["tournament_time"].ToString(), "HH:mm:ss", CultureInfo.InvariantCulture);
                    int gameTime = (tLength.Hour * 60) + tLength.Minute;

                    // Any difference from the values shown in the list means the entry changed
                    // after it was fetched, so the list is reloaded and the player is asked to
                    // join again.
                    if (
                        selectedTournament.txtTDesc.text != dataLst[2]["tournament_desc"].ToString()
                        || selectedTournament.txtTSDate.text != "Start Date :- " + dataLst[2]["start_date"].ToString()
                        || selectedTournament.txtTSTime.text != "Start Time :- " + startTime
                        || selectedTournament.txtTLength.text != "Length :- " + dataLst[2]["tournament_time"].ToString()
                        || selectedTournament.txtTCost.text != "Buy-in :- " + dataLst[2]["tournament_cost"].ToString()

                        || selectedTournament.buyIn != int.Parse(dataLst[2]["tournament_cost"].ToString())
                        || selectedTournament.gamePlayTime != gameTime
                        || selectedTournament.password != dataLst[2]["tournament_password"].ToString()
                        || selectedTournament.tPassword != dataLst[2]["tournament_password"].ToString()
                        || selectedTournament.txtCharity.text != "Charity :- " + dataLst[2]["charity_amnt"].ToString()
                        || selectedTournament.charityAmount != int.Parse(dataLst[2]["charity_amnt"].ToString())
                        )
                    {
                        RefreshTournamentList();
                        AlertManager._instance.ShowError("Please Re-Join!");
                        UIManager.Instance.loadingPanel.SetActive(false);
                        joiningMenu.SetActive(false);
                        searchingMenu.SetActive(true);
                    }
                    else
                    {
                        selectedTournament.JoinTournament();
                    }
                                       
                }
                else
                {
                    // The tournament no longer exists, so its row is removed and the search menu
                    // is shown again.
                    joiningMenu.SetActive(false);
                    searchingMenu.SetActive(true);
                    DestroyContent(selectedTournament.tName);
                    AlertManager._instance.ShowError("Tournament not found!");
                    UIManager.Instance.loadingPanel.SetActive(false);
                }
            }

        }
        else if (!forInsert)
        {
            joiningMenu.SetActive(false);
            searchingMenu.SetActive(true);
            RefreshTournamentList();
            AlertManager._instance.ShowError("Tournament not found!");
            UIManager.Instance.loadingPanel.SetActive(false);
        }
    }

    /* Dropdown Start */
    void InitializeDropDownList(Dropdown drpTemp, int minCounter, int maxCounter, int diff, string extension = "")
    {
        // Builds options from minCounter up to and including maxCounter. For example, 20 to 60 in
        // steps of 20 gives "20", "40", "60".
        drpTemp.ClearOptions();
        for (int counter = minCounter; counter <= maxCounter; counter = counter + diff)
        {
            drpTemp.options.Add(new Dropdown.OptionData(counter.ToString()));
        }

        //Select first element
        drpTemp.value = 1;
        drpTemp.value = 0;
        drpTemp.captionText.text += extension;
        // The caption is rebuilt on every change, so the suffix must be appended again each time.
        drpTemp.onValueChanged.AddListener((int a) => {
            ValuChanged(drpTemp, extension);
        });
    }

    void ValuChanged(Dropdown drpTemp,string extension)
    {
        drpTemp.captionText.text += extension;
    }

    /* Dropdown End */

    public void OnTextEndEdit(InputField tmpInput)
    {
        // Input made only of whitespace is treated as empty.
        if(tmpInput.text.Trim().Length == 0)
        {
            tmpInput.text = string.Empty;
        }
    }

    /// <summary>
    /// Empty or too-low costs are raised to the minimum. Any other value is already at or above it,
    /// so the absolute value leaves it unchanged.
    /// </summary>
    public void ValidateCost()
    {
        if(tournamentCost.text == string.Empty || int.Parse(tournamentCost.text) < minTournamentCost)
        {
            tournamentCost.text = minTournamentCost.ToString();
        }
        else
        {
            tournamentCost.text = Mathf.Abs(int.Parse(tournamentCost.text)).ToString();
        }
    }

    /// <summary>
    /// Shows rows whose name starts with the typed text, using a case-sensitive match. An empty
    /// search shows every row, because every name starts with "".
    /// </summary>
    public void SearchTournamentByName()
    {
        tournamentSearchName.text = tournamentSearchName.text.TrimStart();
        bool isFound = false;
        foreach (string tName in allContent.Keys)
        {
            if (tName.StartsWith(tournamentSearchName.text.Trim()))
            {
                allContent[tName].gameObject.SetActive(true);
                isFound = true;
            }
            else
            {
                allContent[tName].gameObject.SetActive(false);
            }
        }

        if(isFound)
        {
            searchingText.gameObject.SetActive(false);
        }
        else
        {
            searchingText.gameObject.SetActive(true);
            searchingText.text = "No tournaments found.";
        }
    }

    public void SharePassword()
    {
        Debug.Log(selectedTournament.tName);
        GeneralSharing._instance.OnShareSimpleText(selectedTournament.tName, selectedTournament.tPassword);
    }

    /// <summary>
    /// Each slider step is 10% of the buy-in, using integer division. For example, a buy-in of 1000
    /// at step 3 gives 100 × 3 = 300 chips shown as "(30%)". Passing true forces 0.
    /// </summary>
    public void CalculateCharityChips(bool invokeFromScript)
    {
        if(!invokeFromScript)
        {
            SoundManager._instance.PlayButtonSound(SoundManager.SoundType.Slider);
        }
        
        int tCharityChips = ((selectedTournament.buyIn * 10 / 100) * (invokeFromScript ? 0 : (int)charitySlider.value));
        charityChipsText.text = tCharityChips + "";

        charityPercentageText.text = "(" + (invokeFromScript ? 0 : ((int)charitySlider.value * 10)) + "%)";
    }

    /// <summary>
    /// Reads the amount back from the display text. Zero skips the chip check and goes straight on.
    /// </summary>
    public void DonateChips()
    {
        int chips = int.Parse(charityChipsText.text);
        if(chips == 0)
        {
            AfterDonate();
            return;
        }
        // The player must hold strictly more than charity plus buy-in plus two bets. For example,
        // 300 + 1000 + 2 × 40 = 1380 needs at least 1381 chips.
        int total = chips + selectedTournament.buyIn + GetTournamentBetAmount(selectedTournament.buyIn) * 2;
        if (total < PlayerManager.Instance.playerTotalChips)
        {
            selectedTournament.charityAmount = chips;
            // The charity comes out of the buy-in, so buy-in plus charity still equals the entered
            // cost.
            selectedTournament.buyIn = selectedTournament.buyIn - chips;
            AfterDonate();
        }
        else
        {
            SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
            AlertManager._instance.ShowError("Sorry! you don't have enough chips.");
        }

        
    }

    public void AfterDonate()
    {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        backButton.SetActive(true);
        charityPanel.SetActive(false);

        // Prep time is read here, after the charity step, from the plain option text.
        currentPrepTime = int.Parse(drpPrepTime.options[drpPrepTime.value].text);


        RoomOptions roomOptions = new RoomOptions();
        roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
        // The same string is used as both key and value of the room property.
        object key = "PokerTournament";
        object value = key;
        roomOptions.CustomRoomProperties.Add(key, value);
        roomOptions.MaxPlayers = byte.Parse(drpMaxPlayers.options[drpMaxPlayers.value].text);

        roomOptions.IsVisible = true;
        roomOptions.IsOpen = true;
        CalculateBuyinAmount(currentGamePlayTime);
        // Without an active password, any earlier tPassword is cleared so the room is not shared
        // with an old password.
        if (password == string.Empty)
        {
            tPassword = string.Empty;
        }
        // The room name is the trimmed tournament name, the same name used for the server listing
        // and its deletion.
        if (PhotonNetwork.CreateRoom(tournamentName.text.Trim(),
            roomOptions, null))
        {
            UIManager.Instance.connectAndJoinRandom.CheckForTimeOut();
        }
    }

    /// <summary>
    /// Posts the charity amount for the current user and logs the reply.
    /// </summary>
    IEnumerator AddChips(int chips)
    {
        WWWForm form = new WWWForm();

        form.AddField("player_id", LeaderboardManager._instance.uid);
        
        form.AddField("amount", chips);

        WWW www = new WWW(charityUrl, form);

        yield return www;

        Debug.Log(www.text);
    }

    /// <summary>
    /// The loading panel stays up until GetTournament either joins or hides it on a mismatch or
    /// failure.
    /// </summary>
    public void JoinTournamentConfirm()
    {
        UIManager.Instance.loadingPanel.SetActive(true);
        StartCoroutine(GetTournament(selectedTournament.tName,false));
    }
}
