/*
 * Loads, scores and shows online leaderboard data for three tournament lengths (20, 40 and 60
 * minutes) by posting forms to the server and parsing the JSON replies. GetLeaderBoardByUID fills
 * the per-length game and win counters for the current uid, and CalculateXP turns their total into
 * the player's level. InsertLeaderBoard sends the counters for the selected tournament's length
 * back to the server. ShowLeaderBoard and GetLeaderBoard rebuild the visible list: they stop the
 * running fetch, clear old rows and start GetAllLeaderBoard, which creates one prefab row per
 * entry and ranks them.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardManager : MonoBehaviour
{
    public static LeaderboardManager _instance;

    //User Defined
    private GameObject leaderBoardContent;
    public Transform leaderBoardContentHolder;
    public Text leaderBoardSearchingText;

    /// <summary>
    /// -1 means no user is known; InsertLeaderBoard sends nothing while it holds this value.
    /// </summary>
    public int uid = -1;
    public string userImageUrl = string.Empty;
    public int xp;
    public int twentyMinTotalGame, fourtyMinTotalGame, sixtyMinTotalGame;
    public int twentyMinGameWin, fourtyMinGameWin, sixtyMinGameWin;
    public int totalCharity;
    public Image twentyMin, fourtyMin, sixtyMin;

    private string addLeaderBoardApi = LogInManager.serverPath + "add_leader_board";
    private string getLeaderBoardByUidApi = LogInManager.serverPath + "get_lb_by_user";
    private string getAllLeaderBoardApi = LogInManager.serverPath + "get_all_leader_board";
    /// <summary>
    /// Holds the current list fetch so GetLeaderBoard can stop it before starting a new one.
    /// </summary>
    private IEnumerator searchLeaderBoard;
    /// <summary>
    /// Starts at 20 so the first list fetch uses the 20-minute board.
    /// </summary>
    private int selectedGameTime = 20;

    private void Awake()
    {
        _instance = this;
        leaderBoardContent = Resources.Load<GameObject>("LeaderBoardContent");
        // The coroutine is created here but not started, so the first StopCoroutine in
        // GetLeaderBoard has a real object to stop.
        searchLeaderBoard = GetAllLeaderBoard();
    }

    //Get LeaderBoard of User
    public IEnumerator GetLeaderBoardByUID()
    {
        // Counters are zeroed first, so a length missing from the reply, or a failed request,
        // leaves that length at zero.
        twentyMinGameWin = fourtyMinGameWin = sixtyMinGameWin = twentyMinTotalGame = fourtyMinTotalGame = sixtyMinTotalGame = 0;
        WWWForm form = new WWWForm();
        form.AddField("user_id", uid);
        WWW www = new WWW(getLeaderBoardByUidApi, form);
        yield return www;

        if (www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            Debug.LogError(www.text);
            if (json["result"].Count != 0)
            {
                for (int i = 0; i < json["result"].Count; i++)
                {
                    switch (json["result"][i]["game_time"].ToString())
                    {
                        case "20":
                            twentyMinTotalGame = int.Parse(json["result"][i]["total_game"].ToString()); twentyMinGameWin = int.Parse(json["result"][i]["game_win"].ToString()); break;
                        case "40":
                            fourtyMinTotalGame = int.Parse(json["result"][i]["total_game"].ToString()); fourtyMinGameWin = int.Parse(json["result"][i]["game_win"].ToString()); break;
                        case "60":
                            sixtyMinTotalGame = int.Parse(json["result"][i]["total_game"].ToString()); sixtyMinGameWin = int.Parse(json["result"][i]["game_win"].ToString()); break;
                    }
                }
            }
        }
        // Runs even when the request failed, so the level text is still set from the zeroed
        // counters.
        CalculateXP(true);
    }

    /// <summary>
    /// isLoginTime true only refreshes the level text; false also sends the level change to the
    /// achievements.
    /// </summary>
    public void CalculateXP(bool isLoginTime)
    {
        //Update XP by total Game
        xp = (twentyMinTotalGame + fourtyMinTotalGame + sixtyMinTotalGame) / 10;
        // Level is total games divided by ten with integer division, plus one. For example, 25
        // games gives 25 / 10 = 2, then 3.
        xp++;

        if (AchivementManager._instance.allAchivements[2].value != xp && !isLoginTime)
        {
            // Passes only the difference from the stored achievement value. For example, stored 2
            // and new 3 passes 1.
            AchivementManager._instance.CalculateAllAchivement(AchivementManager.AchivementType.CalculateLevels, xp - AchivementManager._instance.allAchivements[2].value);
            AchivementManager._instance.UpdateAchivement();
        }
        UIManager.Instance.playerRankText.text = xp.ToString();
    }

    //Insert/Update Score
    public IEnumerator InsertLeaderBoard()
    {
        if (uid == -1)
            yield break;

        WWWForm form = new WWWForm();
        form.AddField("user_id", uid);

        // Only the counters for the selected tournament's length are sent. Any other length sends
        // zero games and zero wins.
        switch (TournamentManager._instance.selectedTournament.gamePlayTime)
        {
            case 20:
                form.AddField("total_game", twentyMinTotalGame);
                form.AddField("game_win", twentyMinGameWin); break;
            case 40:
                form.AddField("total_game", fourtyMinTotalGame);
                form.AddField("game_win", fourtyMinGameWin); break;
            case 60:
                form.AddField("total_game", sixtyMinTotalGame);
                form.AddField("game_win", sixtyMinGameWin); break;
            default:
                form.AddField("total_game", 0);
                form.AddField("game_win", 0); break;
        }

        form.AddField("xp", xp);
        form.AddField("game_time", TournamentManager._instance.selectedTournament.gamePlayTime);

        WWW www = new WWW(addLeaderBoardApi, form);
        yield return www;

        if (www.error == null)
        {
            Debug.Log(www.text);
            JsonData json = JsonMapper.ToObject(www.text);
            Debug.LogError(json["message"]);
        }
    }

    //Get All LeaderBoard
    IEnumerator GetAllLeaderBoard()
    {
        WWWForm form = new WWWForm();
        form.AddField("game_time", selectedGameTime);
        WWW www = new WWW(getAllLeaderBoardApi, form);
        yield return www;

        if (www.error == null)
        {
            JsonData json = JsonMapper.ToObject(www.text);
            Debug.LogError(www.text);
            // Entries are read from the reply's third member by position, not by key.
            if (json[2].Count != 0)
            {
                int rankCount = 0;

                // Start at -1 so the first row never matches and always gets rank 1.
                int previousWinCount = -1, previousLoseCount = -1;
                int skiped = 0;
                for (int i = 0; i < json[2].Count; i++)
                {
                    LeaderboardContent leaderBoardCont = Instantiate(leaderBoardContent).GetComponent<LeaderboardContent>();
                    leaderBoardCont.transform.SetParent(leaderBoardContentHolder, false);
                    leaderBoardCont.txtGamesWon.text = "Tournaments Won : " +  json[2][i]["game_win"].ToString();
                    leaderBoardCont.txtUserName.text = json[2][i]["username"].ToString();
                    leaderBoardCont.txtGamesLost.text = "Tournaments Lost : " + (int.Parse(json[2][i]["total_game"].ToString()) - int.Parse(json[2][i]["game_win"].ToString()));
                    leaderBoardCont.txtXP.text = json[2][i]["xp"].ToString();

                    // Rows tie only when both wins and losses match the row just before, so ties
                    // are found only between adjacent rows. A tie keeps the rank and counts a
                    // skip. The next different row advances by one plus the skips. For example, (5
                    // won, 1 lost), (5, 1), (3, 2) gives ranks 1, 1, 3.
                    if (previousWinCount != int.Parse(json[2][i]["game_win"].ToString()) || previousLoseCount != int.Parse(json[2][i]["total_game"].ToString()) - int.Parse(json[2][i]["game_win"].ToString()))
                    {
                        rankCount++;
                        rankCount += skiped;
                        skiped = 0;
                    }
                    else
                    {
                        skiped++;
                    }

                    leaderBoardCont.txtRank.text = rankCount.ToString();
                    previousWinCount = int.Parse(json[2][i]["game_win"].ToString());
                    previousLoseCount = int.Parse(json[2][i]["total_game"].ToString()) - previousWinCount;

                    // Rows with an empty image field keep the prefab's default picture.
                    if (json[2][i]["profileimage"].ToString() != string.Empty)
                    {
                        StartCoroutine(LeaderboardUserPicture(leaderBoardCont.profilePicture, json[2][i]["profileimage"].ToString()));
                    }
                }
                leaderBoardSearchingText.gameObject.SetActive(false);
            }
            else
            {
                leaderBoardSearchingText.text = ("No Data Found...");
            }
        }
    }
    /// <summary>
    /// Downloads one row's picture and puts it on the Image once the download finishes.
    /// </summary>
    IEnumerator LeaderboardUserPicture(Image img, string url)
    {
        if (img == null)
            yield break;

        WWW www = new WWW(url);
        yield return www;

        // Checked again after the download, because the row may have been destroyed in the
        // meantime by GetLeaderBoard clearing the list.
        if (img == null)
            yield break;

        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        img.sprite = Sprite.Create(www.texture, new Rect(Vector2.zero, new Vector2(www.texture.width, www.texture.height)), Vector2.zero);
    }

    //On Leaderboard Button Click
    public void ShowLeaderBoard()
    {
        /*********************SOUND*********************/
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);


        UIManager.Instance.ShowPage("LeaderboardPanel");
        // -1 keeps the current length and its tab images. Since selectedGameTime is never set to
        // -1, this always reloads the list.
        GetLeaderBoard(-1);
    }
    public void GetLeaderBoard(int time)
    {
        // Choosing the tab that is already selected does nothing, so the list is not fetched
        // again.
        if (selectedGameTime == time)
            return;

        if (time != -1)
        {
            selectedGameTime = time;
            // A length other than 20, 40 or 60 is still stored, but the tab images stay as they
            // were.
            switch (time)
            {
                case 20: ToggleImage(true, false, false); break;
                case 40: ToggleImage(false, true, false); break;
                case 60: ToggleImage(false, false, true); break;
            }
        }

        leaderBoardSearchingText.text = "Searching...";
        leaderBoardSearchingText.gameObject.SetActive(true);

        // Stops the earlier fetch first, so its reply cannot add rows to the list being rebuilt.
        StopCoroutine(searchLeaderBoard);
        // GetComponentsInChildren also returns the holder's own Transform, so it is skipped to
        // keep the holder alive.
        foreach (Transform item in leaderBoardContentHolder.GetComponentsInChildren<Transform>())
        {
            if (item != leaderBoardContentHolder)
            {
                Destroy(item.gameObject);
            }
        }

        searchLeaderBoard = GetAllLeaderBoard();
        StartCoroutine(searchLeaderBoard);
    }
    private void ToggleImage(bool min20, bool min40, bool min60)
    {
        twentyMin.enabled = min20;
        fourtyMin.enabled = min40;
        sixtyMin.enabled = min60;
    }

    //Hide LeaderBoard
    public void HideLeaderBoard()
    {
        /*********************SOUND*********************/
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);

        UIManager.Instance.HidePage("LeaderboardPanel");
    }
}
