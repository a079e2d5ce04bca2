/*
 * Tracks ten tiered achievements for the player, each with a star count from 0 to 3, a running
 * value, three targets and three chip rewards. GetUserAchivement loads stars and values from the
 * server, and FillAchivementData then redraws each row. Game code reports progress through the
 * public CalculateAllAchivement, which pays chips for every target passed, and UpdateAchivement
 * posts the whole set back. Rows are found by casting AchivementType to int, so allAchivements
 * must follow the enum's order; the load and save code reads slots 0 to 9 by number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchivementManager : MonoBehaviour {
    /// <summary>
    /// Each item's star and value are read and written in place by the methods below;
    /// targetSliderValue and rewards need three entries each.
    /// </summary>
    public AchivementItem[] allAchivements;

    string getUserAchivementAPI = LogInManager.serverPath + "get_achievement_by_user";
    string addUserAchivementAPI = LogInManager.serverPath + "update_achievement";

    /// <summary>
    /// Holds the most recently awakened instance, which other scripts use to reach the manager.
    /// </summary>
    public static AchivementManager _instance;

    // Set once the player's saved achievements are fetched; until then nothing is awarded or saved.
    bool isAchivementLoaded;

    /// <summary>
    /// starGrey marks an unearned star and starGold an earned one when ChangeStar is called.
    /// </summary>
    public Sprite starGrey, starGold;

    public enum AchivementType {
        CalculateDonatedCoins,
        CalculateFriends,
        CalculateLevels,
        CalculateReplays,
        CalculateTournamentHosted,
        CalculateTournamentWons,
        CalculateTournamentPlayed,
        CalculateTournamentCoins,
        CalculateCashGameWons,
        CalculateCashGameCoins
    };

    private void Awake() {
        _instance = this;
    }

    /// <summary>
    /// Opening the panel also runs FillAchivementData, which can award pending stars and then save.
    /// </summary>
    public void ShowAchivementPanel(bool val) {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        UIManager.Instance.achivementPanel.SetActive(val);
        if (val) {
            FillAchivementData();
        }
    }

    void FillAchivementData() {
        for (int i = 0; i < allAchivements.Length; i++) {
            // Adding 0 checks the stored value against the current target, so a row that already
            // meets it gains its star before it is drawn.
            CalculateAllAchivement(allAchivements[i].achivementType, 0);
            // star picks the next target to show: with star 1 and targets {10, 50, 100}, the bar's
            // max becomes 50 and the description reads first part + 50 + last part.
            switch (allAchivements[i].star) {
                case 0:
                    allAchivements[i].progressBar.maxValue = allAchivements[i].targetSliderValue[0];
                    allAchivements[i].rewardsText.text = allAchivements[i].rewards[0].ToString();
                    allAchivements[i].description.text = allAchivements[i].desriptionFirstPart + allAchivements[i].targetSliderValue[0] + allAchivements[i].descriptionLastPart;
                    ChangeStar(i, starGrey, starGrey, starGrey);

                    allAchivements[i].beforeComplete.SetActive(true);
                    allAchivements[i].complete.SetActive(false);
                    break;
                case 1:
                    allAchivements[i].progressBar.maxValue = allAchivements[i].targetSliderValue[1];
                    allAchivements[i].rewardsText.text = allAchivements[i].rewards[1].ToString();
                    allAchivements[i].description.text = allAchivements[i].desriptionFirstPart + allAchivements[i].targetSliderValue[1] + allAchivements[i].descriptionLastPart;
                    ChangeStar(i, starGold, starGrey, starGrey);

                    allAchivements[i].beforeComplete.SetActive(true);
                    allAchivements[i].complete.SetActive(false);
                    break;
                case 2:
                    allAchivements[i].progressBar.maxValue = allAchivements[i].targetSliderValue[2];
                    allAchivements[i].rewardsText.text = allAchivements[i].rewards[2].ToString();
                    allAchivements[i].description.text = allAchivements[i].desriptionFirstPart + allAchivements[i].targetSliderValue[2] + allAchivements[i].descriptionLastPart;
                    ChangeStar(i, starGold, starGold, starGrey);

                    allAchivements[i].beforeComplete.SetActive(true);
                    allAchivements[i].complete.SetActive(false);
                    break;
                // With three stars no target is left, so maxValue keeps its earlier value and the
                // progress text shows value over that old max.
                case 3:
                    allAchivements[i].description.text = "Achivement complete.";
                    ChangeStar(i, starGold, starGold, starGold);

                    allAchivements[i].beforeComplete.SetActive(false);
                    allAchivements[i].complete.SetActive(true);
                    break;
                // A star outside 0 to 3 only switches to the in-progress view; the bar max, reward
                // and description stay as they were.
                default:
                    allAchivements[i].beforeComplete.SetActive(true);
                    allAchivements[i].complete.SetActive(false);
                    break;
            }
            allAchivements[i].progressBar.value = allAchivements[i].value;
            allAchivements[i].progressText.text = allAchivements[i].value + "/" + allAchivements[i].progressBar.maxValue;
        }
        // Saving follows the redraw because the zero-increment checks above may have changed
        // stars.
        UpdateAchivement();
    }

    void ChangeStar(int index, Sprite star1, Sprite star2, Sprite star3) {
        allAchivements[index].star1.sprite = star1;
        allAchivements[index].star2.sprite = star2;
        allAchivements[index].star3.sprite = star3;
    }

    /// <summary>
    /// The increment counts only while the row has fewer than 3 stars; star and value are passed by
    /// ref so the helper updates the stored row.
    /// </summary>
    public void CalculateAllAchivement(AchivementType achivementType, int value) {
        if (!isAchivementLoaded)
            return;
        CalculateAllAchivement(ref allAchivements[(int)achivementType].star, ref allAchivements[(int)achivementType].value, allAchivements[(int)achivementType].targetSliderValue, allAchivements[(int)achivementType].rewards, value);
    }

    /// <summary>
    /// The three checks run in sequence, so one large increment can earn several stars. Example:
    /// star 0, value 3, targets {5, 20, 50}, rewards {100, 200, 500} and increment 20 give value
    /// 23; it passes 5 and 20, ends at star 2 and adds 300 chips.
    /// </summary>
    void CalculateAllAchivement(ref int star, ref int value, int[] targetValue, int[] rewards, int incrementValue) {
        if (star < 3) {
            value += incrementValue;
            bool achivementComplete = false;
            int rewardsWon = 0;
            if (star == 0 && value >= targetValue[0]) {
                achivementComplete = true;
                PlayerManager.Instance.playerTotalChips += rewards[0];
                rewardsWon = rewards[0];
                star++;
            }
            if (star == 1 && value >= targetValue[1]) {
                achivementComplete = true;
                PlayerManager.Instance.playerTotalChips += rewards[1];
                rewardsWon += rewards[1];
                star++;
            }
            if (star == 2 && value >= targetValue[2]) {
                achivementComplete = true;
                PlayerManager.Instance.playerTotalChips += rewards[2];
                rewardsWon += rewards[2];
                star++;
            }

            if (achivementComplete) {
                // One AddPlayerChips request carries the sum of all rewards earned in this call;
                // if that sum is 0, no request is sent but the chip label is still refreshed.
                if (rewardsWon != 0) {
                    PlayerManager.Instance.StartCoroutine(PlayerManager.Instance.AddPlayerChips(LeaderboardManager._instance.uid, rewardsWon));
                }
                UIManager.Instance.userChips.text = PlayerManager.Instance.playerTotalChips.ToString();
            }
        }
    }

    /// <summary>
    /// Posts every star and value; calls made before a successful load are dropped, so the zeroed
    /// defaults are not saved.
    /// </summary>
    public void UpdateAchivement() {
        if (isAchivementLoaded)
            StartCoroutine(AddUserAchivement());
    }

    public IEnumerator GetUserAchivement() {
        // Rows are cleared before the request, so a failed or empty reply leaves zeros instead of
        // data from an earlier load.
        for (int i = 0; i < allAchivements.Length; i++) {
            allAchivements[i].star = 0;
            allAchivements[i].value = 0;
        }
        isAchivementLoaded = false;

        WWWForm form = new WWWForm();
        form.AddField("user_id", LeaderboardManager._instance.uid);

        WWW www = new WWW(getUserAchivementAPI, form);
        yield return www;
        // A failed request leaves the flag false, so CalculateAllAchivement and UpdateAchivement
        // stay inert until this coroutine runs again and succeeds.
        if (www.error == null) {
            isAchivementLoaded = true;
            Debug.Log(www.text);

            // The reply must hold a result array whose first object has a star field and a value
            // field for each achievement; int.Parse throws on a non-numeric field, which ends the
            // coroutine after the flag is already set.
            var N = LitJson.JsonMapper.ToObject(www.text);

            // An empty result keeps the zeroed rows and skips the redraw, but the flag stays set,
            // so later progress counts up from zero.
            if (N["result"].Count != 0) {
                allAchivements[0].star = int.Parse(N["result"][0]["donation_star"].ToString());
                allAchivements[0].value = int.Parse(N["result"][0]["donation"].ToString());

                allAchivements[1].star = int.Parse(N["result"][0]["frnd_star"].ToString());
                allAchivements[1].value = int.Parse(N["result"][0]["frnd"].ToString());

                allAchivements[2].star = int.Parse(N["result"][0]["level_star"].ToString());
                allAchivements[2].value = int.Parse(N["result"][0]["level_val"].ToString());

                allAchivements[3].star = int.Parse(N["result"][0]["replay_star"].ToString());
                allAchivements[3].value = int.Parse(N["result"][0]["replay"].ToString());

                allAchivements[4].star = int.Parse(N["result"][0]["t_host_star"].ToString());
                allAchivements[4].value = int.Parse(N["result"][0]["t_host"].ToString());

                allAchivements[5].star = int.Parse(N["result"][0]["t_won_star"].ToString());
                allAchivements[5].value = int.Parse(N["result"][0]["t_won"].ToString());

                allAchivements[6].star = int.Parse(N["result"][0]["t_played_star"].ToString());
                allAchivements[6].value = int.Parse(N["result"][0]["t_played"].ToString());

                allAchivements[7].star = int.Parse(N["result"][0]["t_gold_won_star"].ToString());
                allAchivements[7].value = int.Parse(N["result"][0]["t_gold_won"].ToString());

                allAchivements[8].star = int.Parse(N["result"][0]["c_game_hnd_star"].ToString());
                allAchivements[8].value = int.Parse(N["result"][0]["c_game_hnd"].ToString());

                allAchivements[9].star = int.Parse(N["result"][0]["c_game_gold_star"].ToString());
                allAchivements[9].value = int.Parse(N["result"][0]["c_game_gold"].ToString());

                FillAchivementData();
            }
        }
    }

    /// <summary>
    /// The form keys differ from the ones GetUserAchivement reads, for example t_host on load and
    /// tournament_host on save. Only a successful reply is logged, and a failed save is not
    /// retried.
    /// </summary>
    IEnumerator AddUserAchivement() {
        WWWForm form = new WWWForm();
        Debug.Log(LeaderboardManager._instance.uid);
        form.AddField("user_id", LeaderboardManager._instance.uid);
        form.AddField("donation_star", allAchivements[0].star);
        form.AddField("donation_val", allAchivements[0].value);
        form.AddField("frnd_star", allAchivements[1].star);
        form.AddField("frnd_val", allAchivements[1].value);
        form.AddField("level_star", allAchivements[2].star);
        form.AddField("level_val", allAchivements[2].value);
        form.AddField("replay_star", allAchivements[3].star);
        form.AddField("replay_val", allAchivements[3].value);
        form.AddField("tournament_host_star", allAchivements[4].star);
        form.AddField("tournament_host", allAchivements[4].value);
        form.AddField("tournament_won_star", allAchivements[5].star);
        form.AddField("tournament_won", allAchivements[5].value);
        form.AddField("tournament_played_star", allAchivements[6].star);
        form.AddField("tournament_played", allAchivements[6].value);
        form.AddField("tournament_gold_won_star", allAchivements[7].star);
        form.AddField("tournament_gold_won", allAchivements[7].value);
        form.AddField("cash_game_hnd_star", allAchivements[8].star);
        form.AddField("cash_game_hnd", allAchivements[8].value);
        form.AddField("cash_game_gold_star", allAchivements[9].star);
        form.AddField("cash_game_gold", allAchivements[9].value);
        Debug.Log(form.ToString());
        WWW www = new WWW(addUserAchivementAPI, form);
        yield return www;
        if (www.error == null) {
            Debug.Log(www.text);
        }
    }
}
