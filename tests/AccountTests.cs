/*
 * Checks sign-up, log-in and what follows it against the servers of a shared Servers fixture. Each
 * test makes its starting state on the server with servers.Post, then either runs a Player as its
 * own start or loads the game in process with Game.Load. It then acts through clicks and commands
 * and reads back the texts and panels shown. Several tests ask the server again at the end to
 * confirm what the game saved there. A static counter gives each test its own email, so sign-ups
 * within a run do not collide.
 */
using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

// Sign-up, log-in and what follows it from the game server.
public class AccountTests : IClassFixture<Servers>
{
    /// <summary>
    /// Counts the addresses NewEmail hands out. It is static because xUnit builds a new instance
    /// for every test, and the numbering must keep rising across them.
    /// </summary>
    static int users;
    readonly Servers servers;

    public AccountTests(Servers servers)
    {
        this.servers = servers;
    }

    static string NewEmail()
    {
        return "player" + ++users + "@example.com";
    }

    // An account made on the server; returns its id.
    int NewUser(string email, params string[] achievements)
    {
        // Reads result.id from the JSON of the sign-up reply. Every account made here is named Ann
        // with password pw, which Account and the tests' LogIn calls depend on.
        int id = (int)JsonMapper.ToObject(servers.Post("sign_up", "username=Ann", "email=" + email, "password=pw"))["result"]["id"];
        if (achievements.Length > 0)
        {
            // All achievement fields go in one update_achievement post, with the user id appended
            // last, e.g. donation_star=1, donation_val=7, frnd_star=3, frnd_val=100000,
            // user_id=12.
            servers.Post("update_achievement", achievements.Append("user_id=" + id).ToArray());
        }
        return id;
    }

    JsonData Account(string email)
    {
        // Logs in on the server directly rather than through the game, to read the account as the
        // server stores it, such as its chips.
        return JsonMapper.ToObject(servers.Post("log_in", "email=" + email, "password=pw"))["result"];
    }

    [Fact]
    public void SignUpThenLogInOnALaterStartShowsNameAndChips()
    {
        string email = NewEmail();
        using (Player first = new Player(servers))
        {
            Assert.Contains("text Canvas/UIManager/MainMenuPanel/UserChips: " + Servers.chips, first.SignUp("Ann", email, "secret"));
        }
        // A new start, made after the first is disposed, has only the log-in to show the name and
        // chips of the account.
        using (Player later = new Player(servers))
        {
            var shown = later.LogIn(email, "secret");
            Assert.Contains("text Canvas/UIManager/MainMenuPanel/UserName: Ann", shown);
            Assert.Contains("text Canvas/UIManager/MainMenuPanel/UserChips: " + Servers.chips, shown);
        }
    }

    /// <summary>
    /// The rows cover an empty field, a password typed differently the second time, an address
    /// already registered, and a wrong password on log-in. In the log-in row, name and again go
    /// unused.
    /// </summary>
    [Theory]
    [InlineData(true, "", "new@example.com", "pw", "pw", "Please fill in all the fields.")]
    [InlineData(true, "Bob", "new@example.com", "pw", "pv", "Passwords do not match.")]
    [InlineData(true, "Bob", "taken@example.com", "pw", "pw", "Email already registered")]
    [InlineData(false, null, "taken@example.com", "wrong", null, "Invalid email or password")]
    public void MistakeGivesItsAlertAndKeepsTheLoginScreen(bool signUp, string name, string email, string password, string again, string alert)
    {
        // Ensures the taken address exists. For every row after the first, this repeats a sign-up
        // that is already registered, and its reply is not checked.
        servers.Post("sign_up", "username=Taken", "email=taken@example.com", "password=pw");
        Game.Load(servers.web, photon: servers.photon);

        if (signUp)
        {
            Game.SignUp(name, email, password, again);
        }
        else
        {
            Game.LogIn(email, password);
        }

        // Every mistake must leave the login panel open, and the alert closes only through its OK
        // button.
        Assert.Equal(alert, AlertManager._instance.alertText.text);
        Assert.True(UIManager.Instance.loginPanel.activeSelf);
        Game.Do("click AlertPanel/OkButton");
        Assert.False(AlertManager._instance.alertPanel.activeSelf);
    }

    [Fact]
    public void AchievementPanelShowsStarsProgressAndRewardsFromTheServer()
    {
        string email = NewEmail();
        NewUser(email, "donation_star=1", "donation_val=7", "frnd_star=3", "frnd_val=100000");
        Game.Load(servers.web, photon: servers.photon);
        Game.LogIn(email, "pw");
        // The achievements reach the panel after the log-in, so the test waits for the donation
        // star of 1 before opening the panel.
        Game.Until(() => AchivementManager._instance.allAchivements[0].star == 1);

        Game.Do("click AchievementsButton");

        AchivementManager panel = AchivementManager._instance;
        // The order of the items is donation, friends, level, matching the fields posted in
        // NewUser.
        AchivementItem donated = panel.allAchivements[0], friends = panel.allAchivements[1], level = panel.allAchivements[2];
        // donation_star=1 gives one gold star and then two grey ones. The count 7 is shown against
        // a target of 10000, with a reward of 1000.
        Assert.Equal(new[] { panel.starGold, panel.starGrey, panel.starGrey }, new[] { donated.star1.sprite, donated.star2.sprite, donated.star3.sprite });
        Assert.Equal(new[] { "7/10000", "1000" }, new[] { donated.progressText.text, donated.rewardsText.text });
        Assert.Equal(panel.starGold, friends.star3.sprite);
        Assert.True(friends.complete.activeSelf && !friends.beforeComplete.activeSelf);
        // Nothing was posted for level, so it shows no progress against a target of 5.
        Assert.Equal(new[] { "0/5", "500" }, new[] { level.progressText.text, level.rewardsText.text });

        Game.Do("click AchievementPanel/CloseButton");
        Assert.False(UIManager.Instance.achivementPanel.activeSelf);
    }

    [Fact]
    public void ReachedTargetAddsItsRewardToTheChipsShownAndTheServerAndSavesTheState()
    {
        string email = NewEmail();
        // A replay count of 5 with the star still at 0 is set up so that the first log-in finds
        // the target met.
        int id = NewUser(email, "replay_star=0", "replay_val=5");
        Game.Load(servers.web, photon: servers.photon);

        Game.LogIn(email, "pw");

        // Servers.chips is the balance a new account shows after sign-up (see the first test), and
        // the reward adds 500 to it.
        int chips = Servers.chips + 500;
        Game.Until(() => UIManager.Instance.userChips.text == chips.ToString());
        // The server must end up with the raised chips, then with replay_star at 1 while replay
        // stays 5.
        Game.Until(() => (int)Account(email)["chips"] == chips);
        Game.Until(() => servers.Post("get_achievement_by_user", "user_id=" + id).Contains("\"replay_star\":1,\"replay\":5"));
    }

    [Fact]
    public void StatisticsShowTournamentsPlayedAndWonPerLengthAndCharity()
    {
        string email = NewEmail();
        int id = NewUser(email);
        servers.Post("add_leader_board", "user_id=" + id, "game_time=20", "total_game=3", "game_win=1", "xp=1");
        servers.Post("add_leader_board", "user_id=" + id, "game_time=40", "total_game=7", "game_win=3", "xp=1");
        Game.Load(servers.web, photon: servers.photon);
        Game.LogIn(email, "pw");
        // The rank text becoming 2 is the sign the leaderboard data has arrived, and the
        // statistics are read only after it.
        Game.Until(() => UIManager.Instance.playerRankText.text == "2");

        Game.Do("click StatisticsButton");

        string[] texts = { "UserName", "Played20Min", "Won20Min", "Played40Min", "Won40Min", "Played60Min", "Won60Min", "Charity" };
        // The 20 and 40 minute rows show the posted totals and wins (3 and 1, then 7 and 3).
        // Nothing was posted for 60 minutes, so they show 0, as charity does.
        Assert.Equal(new[] { "Ann", "3", "1", "7", "3", "0", "0", "0" }, texts.Select(t => Game.Text("StatisticsPanel/" + t)));
        Game.Do("click StatisticsPanel/CloseButton");
        Assert.False(UIManager.Instance.statisticsPanel.activeSelf);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BrowsedPictureBecomesTheProfilePictureUnlessCancelled(bool picked)
    {
        // Writes the picture into a fresh temporary folder. Game.Load gets its path when the case
        // picks one, or null when the case is a cancel.
        string image = Path.Combine(Directory.CreateTempSubdirectory("picture").FullName, "me.png");
        File.WriteAllBytes(image, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP4z8AAQQxwFgBB0gX7h/C5SAAAAABJRU5ErkJggg=="));
        Game.Load(servers.web, photon: servers.photon, image: picked ? image : null);
        Game.SignUp("Ann", NewEmail(), "pw");
        Sprite before = UIManager.Instance.profileImage.sprite;

        Game.Do("click BrowseImageButton");
        // For a cancel there is nothing to wait for, so the wait ends at once. The ten frames
        // after it give any late change time to appear.
        Game.Until(() => !picked || UIManager.Instance.profileImage.sprite != before);
        Game.Frames(10);

        Sprite now = UIManager.Instance.profileImage.sprite;
        Assert.Equal(picked, now != before);
        // A picked picture has the width 3 of the file written above, and a cancel keeps the old
        // sprite's width.
        Assert.Equal(picked ? 3 : before.texture.width, now.texture.width);
    }
}
