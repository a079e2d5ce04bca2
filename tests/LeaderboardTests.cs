/*
 * Tests the leaderboard panel against servers that Records fills with other players' results. For
 * each test, the game logs in as Ann and opens the panel. Rows steps frames until the panel holds
 * the given number of rows, then returns them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The leaderboard, on servers holding other players' records.
public class LeaderboardTests : IClassFixture<LeaderboardTests.Records>
{
    public class Records : Servers
    {
        public Records()
        {
            // Each row is name, game length, games played and games won; Ann has results at both
            // 20 and 40.
            string[] rows = { "Cy 20 5 2", "Dee 20 4 2", "Eve 20 4 2", "Ann 20 3 1", "Ann 40 7 3", "Fay 40 1 1" };
            foreach (string row in rows)
            {
                string[] f = row.Split(' ');
                Post("sign_up", "username=" + f[0], "email=" + f[0] + "@example.com", "password=pw");
                // The user id for add_leader_board comes from the log_in reply's result.id.
                int id = (int)LitJson.JsonMapper.ToObject(Post("log_in", "email=" + f[0] + "@example.com", "password=pw"))["result"]["id"];
                Post("add_leader_board", "user_id=" + id, "game_time=" + f[1], "total_game=" + f[2], "game_win=" + f[3], "xp=1");
            }
        }
    }

    readonly Records servers;

    public LeaderboardTests(Records servers)
    {
        this.servers = servers;
        Game.Load(servers.web, photon: servers.photon);
        Game.LogIn("Ann@example.com", "pw");
        Game.Do("click LeaderboardButton");
    }

    static LeaderboardContent[] Rows(int count)
    {
        Game.Until(() => LeaderboardManager._instance.leaderBoardContentHolder.GetComponentsInChildren<LeaderboardContent>().Length == count);
        return LeaderboardManager._instance.leaderBoardContentHolder.GetComponentsInChildren<LeaderboardContent>();
    }

    [Fact]
    public void ListsPlayersBestFirstWithEqualRecordsSharingARankThenCloses()
    {
        LeaderboardContent[] rows = Rows(4);

        // Dee and Eve, with 4 played and 2 won each, share rank 1; Cy, with 5 played and 2 won,
        // follows at rank 3.
        Assert.Equal(new[] { "1 Dee", "1 Eve", "3 Cy", "4 Ann" }, rows.Select(r => r.txtRank.text + " " + r.txtUserName.text));
        // Cy lost 5 - 2 = 3.
        Assert.Equal("Tournaments Lost : 3", rows[2].txtGamesLost.text);
        Game.Do("click LeaderboardPanel/CloseButton");
        Game.Frames(2);
        Assert.False(Game.Find<Transform>("UIManager/LeaderboardPanel").gameObject.activeSelf);
    }

    [Fact]
    public void TabsRefetchTheirLengthAndAnEmptyOneSaysNoDataFound()
    {
        Rows(4);

        Game.Do("click 40MinTab");
        // Only Ann and Fay have 40-minute results.
        Assert.Equal(new[] { "Ann", "Fay" }, Rows(2).Select(r => r.txtUserName.text));
        Assert.True(LeaderboardManager._instance.fourtyMin.enabled && !LeaderboardManager._instance.twentyMin.enabled);

        Game.Do("click 60MinTab");
        // There are no results at 60 minutes, so the searching text says so and no rows are made.
        Game.Until(() => LeaderboardManager._instance.leaderBoardSearchingText.text == "No Data Found...");
        Assert.Empty(Rows(0));
    }
}
