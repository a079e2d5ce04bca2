/*
 * Runs the tournament flow end to end against one Servers fixture, which xUnit shares across the
 * class's tests. The game server's tournament list is read and written through Listed and Post,
 * and it is the record checked after UI actions. Players act either in the test process through
 * Game.Do or as separate starts through Player. UI checks read the lines the show command prints,
 * matched by path prefixes built from Panel, Row and Result. Tests that need an empty list call
 * Clear first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Player-hosted tournaments and their replays, listed by the game server and played in
// a room of the room server: starts run as their own processes where players meet, the start in
// the test process where one player is enough.
public class TournamentTests : IClassFixture<Servers>
{
    /// <summary>
    /// Row is the first listed tournament's row. Countdown holds backslash-n as two characters,
    /// since printed output is split into lines on real line breaks and a real one inside the timer
    /// text would break the line.
    /// </summary>
    const string Panel = "text Canvas/TournamentPanel/";
    const string Row = Panel + "SearchingMenu/Rows/TournamentContent(Clone)/";
    const string Result = "text Canvas/TournamentResultPanel/";
    const string Countdown = Panel + "TimerMenu/TimerText: Tournament Starts \\nIn\\n";
    readonly Servers servers;
    /// <summary>
    /// This counter is shared by every test in the class, so each player made by Open gets a new
    /// name: p1, p2 and so on.
    /// </summary>
    static int made;

    public TournamentTests(Servers servers)
    {
        this.servers = servers;
    }

    List<Dictionary<string, string>> Listed()
    {
        // Every field is kept as its text whatever its JSON type, so costs compare as strings such
        // as "2400".
        return JsonDocument.Parse(servers.Post("get_all_tournament")).RootElement.GetProperty("result").EnumerateArray()
            .Select(t => t.EnumerateObject().ToDictionary(f => f.Name, f => f.Value.ToString())).ToList();
    }

    Dictionary<string, string> Saved(string name)
    {
        // Returns null when no tournament has that name; SingleOrDefault throws if two share it.
        return Listed().SingleOrDefault(t => t["tournament_name"] == name);
    }

    void Clear()
    {
        // Sends one delete request per listed tournament, by name only.
        Listed().ForEach(t => servers.Post("delete_tournament", "t_name=" + t["tournament_name"]));
    }

    // A tournament as a host's game saves it: 20 minutes, 5 of prep.
    void Post(string endpoint, string name, int cost, int charity = 300, string password = "")
    {
        // The same fields serve create, update and delete. Only the cost, charity and password
        // vary between calls.
        servers.Post(endpoint, "t_name=" + name, "t_desc=Friday game", "t_time=0:20:0", "prep_time=0:5:0", "max_player=2",
            "t_cost=" + cost, "t_password=" + password, "charity_amnt=" + charity);
    }

    // The player's account, or what another endpoint answers for it.
    JsonElement Account(string name, string endpoint = null)
    {
        // Logs in with the account made at sign-up. Given an endpoint, it posts the user's id
        // there and returns the first element of that result.
        JsonElement user = JsonDocument.Parse(servers.Post("log_in", "email=" + name + "@t.test", "password=pw")).RootElement.GetProperty("result");
        return endpoint == null ? user : JsonDocument.Parse(servers.Post(endpoint, "user_id=" + user.GetProperty("id"))).RootElement.GetProperty("result")[0];
    }

    // A new player in the test process, on the tournament panel.
    string Open(bool photon = false)
    {
        string name = "p" + ++made;
        // Without the room server the game is pointed at another address, and the wait below
        // returns at once because photon is false.
        Game.Load(servers.web, photon: photon ? servers.photon : "127.0.0.1:1");
        Game.SignUp(name, name + "@t.test", "pw");
        Game.Do("click TournamentTransform");
        // The second click on TournamentTransform is required to report a click; Enter makes the
        // same pair of clicks in a start.
        Assert.StartsWith("clicked", Game.Do("click TournamentTransform"));
        Game.Until(() => !photon || PhotonNetwork.connectedAndReady);
        return name;
    }

    static List<string> Shown()
    {
        return Game.Do("show").Split('\n').ToList();
    }

    static string Alert()
    {
        // 29 is the length of "text Canvas/AlertPanel/Text: ", so only the alert's own text is
        // returned. The result is null when no alert is shown.
        return Shown().SingleOrDefault(l => l.StartsWith("text Canvas/AlertPanel/Text: "))?.Substring(29);
    }

    // The creation form filled, by the player in the test process or by a start.
    static void Form(string name, string cost, string description = "Friday game", Func<string, string> run = null)
    {
        // run defaults to the in-process Game.Do. Create passes a start's Do, so the same steps
        // fill the form in that process.
        run = run ?? Game.Do;
        run("click TournamentPanel/MainMenu/CreateButton");
        run("type CreationMenu/Name " + name);
        run("type CreationMenu/Description " + description);
        run("type CreationMenu/Cost " + cost);
    }

    static void Password(string password, string again, Func<string, string> run = null)
    {
        run = run ?? Game.Do;
        run("click PasswordToggle");
        run("type PasswordCreationPanel/Password " + password);
        run("type PasswordCreationPanel/RePassword " + again);
        run("click PasswordCreationPanel/SetButton");
    }

    static void Search()
    {
        Game.Do("click TournamentPanel/MainMenu/SearchButton");
        // Waits until the searching text is replaced, either by rows or by the empty-list text.
        Game.Until(() => !Shown().Contains(Panel + "SearchingMenu/SearchingText: Searching..."));
    }

    // A new player as a start of its own, connected to the room server, on the tournament panel.
    Player Enter(string name, float speed)
    {
        Player player = new Player(servers, speed: speed);
        try
        {
            player.SignUp(name, name + "@t.test", "pw");
            // A start counts as ready only once its log shows the connection to the room server's
            // master.
            player.Until(s => Logged(player).Contains("OnConnectedToMaster"), "the room server");
            player.Do("click TournamentTransform");
            player.Do("click TournamentTransform");
            return player;
        }
        catch
        {
            // A failed sign-up or wait still disposes the start before the error moves on. The
            // caller's using block never receives the player, so it cannot dispose it.
            player.Dispose();
            throw;
        }
    }

    internal static string Logged(Player player)
    {
        // FileShare.ReadWrite lets the log be read while the running start still holds it open for
        // writing.
        using (StreamReader log = new StreamReader(new FileStream(player.log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            return log.ReadToEnd();
        }
    }

    void Create(Player host, string name, string prep, int charitySteps = 0, string password = null)
    {
        // Every tournament made here costs 3000. By the creation test's numbers, each charity step
        // is 10% of that cost: 2 steps give 600 of 3000.
        Form(name, "3000", "Friday game", host.Do);
        host.Do("pick CreationMenu/PrepTime " + prep);
        if (password != null)
        {
            Password(password, password, host.Do);
        }
        host.Do("click CreationMenu/CreateButton");
        host.Do("slide CharitySlider " + charitySteps);
        Assert.StartsWith("clicked", host.Do("click DonateButton"));
        // The wait needs both the host's countdown and the saved server entry, so a joiner
        // searching next can find the tournament.
        host.Until(s => s.Any(l => l.StartsWith(Countdown)) && Saved(name) != null, "the prep countdown");
    }

    // Joins the one tournament listed; returns the confirmation shown.
    static List<string> Join(Player player, string password = null)
    {
        player.Do("click TournamentPanel/MainMenu/SearchButton");
        player.Until(s => s.Any(l => l.StartsWith(Row + "JoinButton")), "the list");
        player.Do("click Rows/TournamentContent(Clone)/JoinButton");
        // The screen is captured before Yes, while the payout confirmation is still shown.
        List<string> confirmation = player.Show();
        Assert.StartsWith("clicked", player.Do("click JoiningMenu/YesButton"));
        if (password != null)
        {
            // The password is asked only after Yes, so the verify panel is awaited before typing.
            player.WaitFor(Panel + "PasswordVerifyPanel/JoinButton/Command: Join");
            player.Do("type PasswordVerifyPanel/Password " + password);
            player.Do("click PasswordVerifyPanel/JoinButton");
        }
        player.Until(s => s.Any(l => l.StartsWith(Countdown)), "the prep countdown");
        return confirmation;
    }

    static string Message(List<string> shown)
    {
        return shown.SingleOrDefault(l => l.StartsWith("text Canvas/Message: "));
    }

    [Fact]
    public void CreatingOpensTheRoomSavesTheTournamentAndCountsDownThePrep()
    {
        string host = Open(photon: true);
        Form("Spring", "3000");
        Game.Do("pick CreationMenu/PrepTime 5");
        Password("abc", "abc");
        Game.Do("click CreationMenu/CreateButton");
        // Two charity steps on a cost of 3000 show 600 chips, 20%. The server then keeps 2400 as
        // the cost and 600 as charity, which sum to the typed cost.
        Game.Do("slide CharitySlider 2");
        List<string> charity = Shown();
        Game.Do("click DonateButton");
        Game.Until(() => Saved("Spring") != null && Shown().Any(l => l.StartsWith(Countdown)));
        List<string> shown = Shown();
        Dictionary<string, string> saved = Saved("Spring");

        Assert.Contains(Panel + "CharityPanel/Chips: 600", charity);
        Assert.Contains(Panel + "CharityPanel/Percent: (20%)", charity);
        Assert.Equal(new[] { host }, CashTableTests.Names(shown));
        Assert.Single(PhotonNetwork.playerList);
        // A 5-minute prep that has started counting reads 4min.
        Assert.StartsWith(Countdown + "4min ", shown.Single(l => l.StartsWith(Countdown)));
        Assert.Equal(new[] { "Friday game", "00:05:00", "00:20:00", "2400", "abc", "600" },
            new[] { "tournament_desc", "prep_time", "tournament_time", "tournament_cost", "tournament_password", "charity_amnt" }.Select(k => saved[k]));
    }

    [Theory]
    [InlineData("", "Friday game", "300", "Enter a valid Tournament Name.")]
    [InlineData("Cup", "", "300", "Enter Tournament Description.")]
    [InlineData("Cup", "Friday game", "10001", "Sorry! you have 10000 chips. To create this tournament you need 10001 chips.")]
    [InlineData("Cup", "Friday game", "10000", null)]
    public void CreatingNeedsANameADescriptionAndNoMoreCostThanTheChips(string name, string description, string cost, string alert)
    {
        // Runs without the room server. Each refusal shows as an alert, and only an accepted form
        // reaches the charity panel at 0%. The alerts show 10000 chips, so a cost of 10000 passes
        // and 10001 does not.
        Open();
        Form(name, cost, description);
        Game.Do("click CreationMenu/CreateButton");

        Assert.Equal(alert, Alert());
        Assert.Equal(alert == null, Shown().Contains(Panel + "CharityPanel/Percent: (0%)"));
    }

    [Theory]
    [InlineData("", "", "Enter a valid Password!", false, "")]
    [InlineData("abc", "", "Re-Enter Password!", false, "")]
    [InlineData("abc", "abd", "Password doesn't match!", false, "")]
    [InlineData("abc", "abc", null, false, "abc")]
    [InlineData("abc", "abc", null, true, "")]
    public void APasswordIsKeptOnlyWhenBothEntriesMatchAndUntilItIsToggledOff(string password, string again, string alert, bool toggledOff, string saved)
    {
        string name = "T" + Open(photon: true);
        Form(name, "300");
        Password(password, again);
        string shown = Alert();
        // After a refusal the alert is dismissed and the password panel cancelled, so creation
        // goes on with no password. Toggling off after a good entry also drops it; only a matching
        // pair left toggled on saves abc.
        if (alert != null)
        {
            Game.Do("click AlertPanel/OkButton");
            Assert.StartsWith("clicked", Game.Do("click PasswordCreationPanel/CancelButton"));
        }
        if (toggledOff)
        {
            Game.Do("click PasswordToggle");
        }
        Assert.DoesNotContain(Shown(), l => l.Contains("/PasswordCreationPanel/"));
        Game.Do("click CreationMenu/CreateButton");
        // Passes the charity panel without donating.
        Game.Do("click SkipButton");
        Game.Until(() => Saved(name) != null);

        Assert.Equal(alert, shown);
        Assert.Equal(saved, Saved(name)["tournament_password"]);
    }

    [Fact]
    public void ADonationBeyondThePlayersChipsIsRefusedAndLeavesTheCostAsItWas()
    {
        string name = "T" + Open(photon: true);
        Form(name, "6000");
        Game.Do("click CreationMenu/CreateButton");
        // Ten steps put the whole 6000 cost into charity, and the alert refuses it. Back at zero
        // steps the donation goes through, and the saved cost stays 6000 with no charity.
        Game.Do("slide CharitySlider 10");
        Game.Do("click DonateButton");
        List<string> refused = Shown();
        Game.Do("click AlertPanel/OkButton");
        Game.Do("slide CharitySlider 0");
        Game.Do("click DonateButton");
        Game.Until(() => Saved(name) != null);

        Assert.Contains("text Canvas/AlertPanel/Text: Sorry! you don't have enough chips.", refused);
        Assert.Contains(Panel + "CharityPanel/Chips: 6000", refused);
        Assert.Contains(Panel + "CharityPanel/Percent: (100%)", refused);
        Assert.Equal(new[] { "6000", "0" }, new[] { Saved(name)["tournament_cost"], Saved(name)["charity_amnt"] });
    }

    [Fact]
    public void TheListComesFromTheServerFiltersByPrefixAndRefreshes()
    {
        Clear();
        Open();
        Search();
        List<string> none = Shown();
        // Both are posted to the server after the empty search. Refresh must show them without a
        // new search.
        Post("create_tournament", "Cup", 2700);
        Post("create_tournament", "Dice", 1000, 0, "pw");
        Game.Do("click RefreshButton");
        Game.Until(() => Shown().Count(l => l.StartsWith(Row + "Name: ")) == 2);
        // Rows are listed in order with their paths made relative. Cup's eight lines come first,
        // so Dice's name is at index 8 and its buy-in at 13.
        List<string> rows = Shown().Where(l => l.StartsWith(Row)).Select(l => l.Substring(Row.Length)).ToList();
        Game.Do("type SearchName D");
        List<string> d = Shown();
        // "ice" lies inside "Dice" but not at its start, so an empty list afterwards shows that
        // names are matched by prefix.
        Game.Do("type SearchName ice");
        List<string> ice = Shown();

        Assert.Contains(Panel + "SearchingMenu/SearchingText: No tournaments found.", none);
        Dictionary<string, string> cup = Saved("Cup");
        // The row shows the server's start_time plus the 5-minute prep posted by Post, as hours
        // and minutes.
        string start = DateTime.ParseExact(cup["start_time"], "HH:mm:ss", CultureInfo.InvariantCulture).AddMinutes(5).ToString("HH:mm", CultureInfo.InvariantCulture);
        Assert.Equal(new[] { "Name: Cup", "Description: Friday game", "StartDate: Start Date :- " + cup["start_date"], "StartTime: Start Time :- " + start,
            "Length: Length :- 00:20:00", "BuyIn: Buy-in :- 2700", "Charity: Charity :- 300", "JoinButton/Command: Join" }, rows.Take(8));
        Assert.Equal(new[] { "Name: Dice", "BuyIn: Buy-in :- 1000" }, new[] { rows[8], rows[13] });
        Assert.Equal(new[] { Row + "Name: Dice" }, d.Where(l => l.StartsWith(Row + "Name: ")));
        Assert.DoesNotContain(ice, l => l.StartsWith(Row));
        Assert.Contains(Panel + "SearchingMenu/SearchingText: No tournaments found.", ice);
    }

    [Theory]
    [InlineData(2700, "", "deleted", null, "Tournament not found!", Panel + "SearchingMenu/SearchingText: No tournaments found.")]
    [InlineData(2700, "", "changed", null, "Please Re-Join!", Row + "BuyIn: Buy-in :- 3000")]
    [InlineData(9800, "", "", null, "Sorry! you have 10000 chips. To enter this tournament you need 10100 chips.", Panel + "JoiningMenu/Message: Payout :- 9800 Coins.\\nCharity :- 300 Coins.\\nDo you want to continue?")]
    [InlineData(2700, "pw", "", "", "Enter a valid Password!", Panel + "PasswordVerifyPanel/JoinButton/Command: Join")]
    [InlineData(2700, "pw", "", "pv", "Invalid Password!", Panel + "PasswordVerifyPanel/JoinButton/Command: Join")]
    public void JoiningChecksTheTournamentOnTheServerTheChipsAndThePassword(int cost, string password, string change, string typed, string alert, string after)
    {
        // The change lands after Join is clicked and before Yes, so Yes must check the server
        // again. A deleted tournament is not found, and a cost updated to 3000 asks for a re-join
        // with the row showing 3000. A cost of 9800 plus 300 charity needs 10100 of the 10000
        // chips.
        Clear();
        Post("create_tournament", "Cup", cost, 300, password);
        Open();
        Search();
        Game.Do("click Rows/TournamentContent(Clone)/JoinButton");
        if (change != "")
        {
            Post(change == "deleted" ? "delete_tournament" : "update_tournament", "Cup", 3000);
        }
        Game.Do("click JoiningMenu/YesButton");
        if (typed != null)
        {
            Game.Until(() => Shown().Contains(after));
            Game.Do("type PasswordVerifyPanel/Password " + typed);
            Game.Do("click PasswordVerifyPanel/JoinButton");
        }
        Game.Until(() => Alert() != null && Shown().Contains(after));

        Assert.Equal(alert, Alert());
        // No refusal may open the prep timer or the game page.
        Assert.DoesNotContain(Shown(), l => l.Contains("/TimerMenu/") || l == "page GamePlayUIPanel");
    }

    [Fact]
    public void AJoinerConfirmsThePayoutGivesThePasswordAndIsSeatedAndAnnouncedAtTheHostAndSharesIt()
    {
        Clear();
        using (Player host = Enter("ann", 10f))
        using (Player joiner = Enter("ben", 10f))
        {
            // One charity step on 3000 leaves a payout of 2700 and charity of 300, the figures the
            // joiner confirms.
            Create(host, "Summer", "5", 1, "abc");
            List<string> confirmation = Join(joiner, "abc");

            Func<List<string>, bool> seated = s => CashTableTests.Names(s).SequenceEqual(new[] { "ann", "ben" }) && s.Any(l => l.StartsWith(Countdown));
            host.Until(s => seated(s) && s.Contains("text Canvas/Message: ben join to your tournament."), "ben seated and announced");
            joiner.Until(seated, "ben seated");
            joiner.Do("click TimerMenu/ShareButton");
            Assert.Contains(Panel + "JoiningMenu/Message: Payout :- 2700 Coins.\\nCharity :- 300 Coins.\\nDo you want to continue?", confirmation);
            Assert.Contains("Share: Summer - abc", joiner.printed);
        }
    }

    // The blinds are raised in a frame inside the exact second: at 10 times real time a frame of a
    // loaded start stays well under a game second.
    [Fact]
    public void AfterThePrepTheCostIsTakenTheClockRunsAndTheBlindsDoubleEveryIncrement()
    {
        Clear();
        using (Player host = Enter("cid", 10f))
        using (Player joiner = Enter("dot", 10f))
        {
            Create(host, "Autumn", "1", 1);
            Join(joiner);
            // The tournament lasts 20 minutes, so the clock reads 19min soon after the game page
            // opens.
            Func<List<string>, bool> started = s => s.Contains("page GamePlayUIPanel") && s.Any(l => l.StartsWith("text Canvas/UIManager/GamePlayUIPanel/TournamentTime: Tournament Ends In 19min"));
            host.Until(started, "the start", 20);
            joiner.Until(started, "the start", 20);
            string first = Message(joiner.Until(s => Message(s).Contains("Blinds"), "the blinds raised", 45));
            // The accounts are read between the two raises while play goes on, so the cost must
            // already be taken at the start.
            int[] chips = { Account("cid").GetProperty("chips").GetInt32(), Account("dot").GetProperty("chips").GetInt32() };
            string second = Message(joiner.Until(s => Message(s) != first, "the blinds raised again", 45));
            string atHost = Message(host.Show());
            // The joiner leaves mid-game, and its menu must show the same 7500 the server holds.
            CashTableTests.Leave(joiner);
            List<string> menu = joiner.WaitFor("page MainMenuPanel");

            // The buy-in 2700 makes blinds of 90/180 at first.
            Assert.Equal("text Canvas/Message: Blinds are now 180/360", first);
            Assert.Equal("text Canvas/Message: Blinds are now 360/720", second);
            Assert.Equal(second, atHost);
            // Both paid 3000, 300 of it to charity: a donation of 5 chips or more earns 500 chips.
            Assert.Equal(new[] { 7500, 7500 }, chips);
            Assert.Contains("text Canvas/UIManager/MainMenuPanel/UserChips: 7500", menu);
        }
    }

    [Fact]
    public void AHostLeftAloneAfterThePrepSeesTheTournamentDiscarded()
    {
        // No one joins. After the prep the host is alerted and the server entry is removed. The
        // 1000 cost is never taken, so the menu still shows 10000.
        string name = "T" + Open(photon: true);
        Form(name, "1000");
        Game.Do("click CreationMenu/CreateButton");
        Game.Do("click SkipButton");
        Game.Until(() => Saved(name) != null);
        Game.Until(() => Alert() != null, 10f, 1f);
        Game.Until(() => Saved(name) == null);
        List<string> shown = Shown();

        Assert.Equal("Tournament Discarded!", Alert());
        Assert.Contains("page MainMenuPanel", shown);
        Assert.DoesNotContain(shown, l => l.StartsWith(Panel) || l.Contains("/GamePlayUIPanel/"));
        Assert.Contains("text Canvas/UIManager/MainMenuPanel/UserChips: 10000", shown);
    }

    [Fact]
    public void BackWalksThePanelsBackShareSendsTheNameAndPasswordAndTheHostLeavingDeletesTheTournament()
    {
        Clear();
        Post("create_tournament", "Winter", 1000);
        Open(photon: true);
        // The tournament panel's menus shown after Back.
        Func<List<string>> back = () =>
        {
            Assert.StartsWith("clicked", Game.Do("click TournamentPanel/BackButton"));
            // Keeps the third path segment of each tournament panel line, cut at ':' when it is
            // the last. For example, "text Canvas/TournamentPanel/MainMenu/CreateButton..." gives
            // MainMenu, so the list names the menus still open.
            return Shown().Where(l => l.StartsWith(Panel) || l.StartsWith("input Canvas/TournamentPanel/")).Select(l => l.Split('/')[2].Split(':')[0]).Distinct().ToList();
        };
        Form("Fall", "1000");
        List<string> fromCreation = back();
        Game.Do("click TournamentPanel/MainMenu/CreateButton");
        // Reopening creation after Back must show an empty name field.
        string reset = Shown().Single(l => l.StartsWith("input Canvas/TournamentPanel/CreationMenu/Name: "));
        back();
        Search();
        Game.Do("click Rows/TournamentContent(Clone)/JoinButton");
        List<string> fromJoining = back();
        List<string> fromSearching = back();
        List<string> fromMain = back();

        Game.Do("click TournamentTransform");
        Form("Fall", "1000");
        Password("pw1", "pw1");
        Game.Do("click CreationMenu/CreateButton");
        Game.Do("click SkipButton");
        Game.Until(() => Saved("Fall") != null && Shown().Any(l => l.StartsWith(Countdown)));
        StringWriter printed = new StringWriter();
        TextWriter stdout = Console.Out;
        // Share writes through Console, so output is captured for that click and restored in
        // finally even if the click throws.
        Console.SetOut(printed);
        try
        {
            Game.Do("click TimerMenu/ShareButton");
        }
        finally
        {
            Console.SetOut(stdout);
        }
        // Back from the prep timer must close the panel, delete the host's tournament on the
        // server and leave the room.
        List<string> fromTimer = back();
        Game.Until(() => Saved("Fall") == null);

        Assert.Equal(new[] { "BackButton", "MainMenu" }, fromCreation);
        Assert.Equal("input Canvas/TournamentPanel/CreationMenu/Name: ", reset);
        Assert.Equal(new[] { "BackButton", "SearchingMenu" }, fromJoining);
        Assert.Equal(new[] { "BackButton", "MainMenu" }, fromSearching);
        Assert.Empty(fromMain);
        Assert.Equal("Share: Fall - pw1", printed.ToString().Trim());
        Assert.Empty(fromTimer);
        Assert.Empty(PhotonNetwork.playerList);
        Assert.Contains("page MainMenuPanel", Shown());
    }

    // Each player's game ends by its own clock; the two clocks differ by a frame or two, which at 20
    // times real time is a fraction of a game second.
    [Fact]
    public void WhenTheTimeIsUpThePrizeIsPaidAndCountedAndEachPlayerKeepsAReplay()
    {
        Clear();
        using (Player host = Enter("eva", 20f))
        using (Player joiner = Enter("finn", 20f))
        {
            // The joiner must have no replays before this game.
            joiner.Do("click ReplaysButton");
            Assert.Contains("text Canvas/UIManager/ReplaysPanel/SearchingText: No replay found.", joiner.Show());
            joiner.Do("click ReplaysPanel/CloseButton");
            // No charity step is taken, so the two costs of 3000 make a prize of 6000.
            Create(host, "Derby", "5");
            Join(joiner);
            Func<List<string>, bool> ended = s => s.Any(l => l.StartsWith(Result + "CloseButton"));
            List<string> result = host.Until(ended, "the result", 110).Where(l => l.StartsWith(Result) && !l.Contains("CloseButton")).ToList();

            Assert.Equal(result, joiner.Until(ended, "the result").Where(l => l.StartsWith(Result) && !l.Contains("CloseButton")));
            // Heads-up the one who won more chips in the hands takes all; equal winnings split it.
            Match won = Regex.Match(result[1], "^" + Result + "Second: <color=Red>(Winner!</color> (eva|finn) wins 6000|Winners!</color> eva,finn wins 3000) chips$");
            Assert.True(won.Success, result[1]);
            Assert.Equal(new[] { Result + "First: ", Result + "Third: " }, new[] { result[0], result[2] });
            foreach (Player player in new[] { host, joiner })
            {
                string name = player == host ? "eva" : "finn";
                // Group 2 holds the single winner's name and is empty on a split, giving a prize
                // of 6000, 3000 or 0.
                int prize = won.Groups[2].Value == name ? 6000 : won.Groups[2].Value == "" ? 3000 : 0;
                // A tournament prize of 5 chips or more earns the achievement's first star: 500 chips.
                int chips = Servers.chips - 3000 + prize + (prize > 0 ? 500 : 0);
                player.WaitFor("text Canvas/UIManager/MainMenuPanel/UserChips: " + chips);
                JsonElement board = Account(name, "get_lb_by_user"), achieved = Account(name, "get_achievement_by_user");
                Assert.Equal(chips, Account(name).GetProperty("chips").GetInt32());
                // Each player has one game of 20 minutes counted, and a win only with a prize.
                Assert.Equal("20 1 " + (prize > 0 ? 1 : 0), board.GetProperty("game_time").GetString() + " " + board.GetProperty("total_game") + " " + board.GetProperty("game_win"));
                Assert.Equal(new[] { 1, player == host ? 1 : 0, prize > 0 ? 1 : 0, prize },
                    new[] { "t_played", "t_host", "t_won", "t_gold_won" }.Select(k => achieved.GetProperty(k).GetInt32()));

                player.Do("click TournamentResultPanel/CloseButton");
                player.Do("click ReplaysButton");
                // Each replay line is cut to the part after the row's clone name, giving
                // MatchName, MatchDate and ChipsWon in that order.
                List<string> replay = player.Show().Where(l => l.Contains("/ReplayContent(Clone)/")).Select(l => l.Split("(Clone)/")[1]).ToList();
                Assert.StartsWith("clicked", player.Do("click ReplayContent(Clone)/PlayButton"));

                Assert.Equal(new[] { "MatchName: Derby", "ChipsWon: Chips Won : " + prize }, new[] { replay[0], replay[2] });
                Assert.Matches("^MatchDate: Date : " + DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " [0-9]{2}:[0-9]{2}$", replay[1]);
                // Playing must print the path of the only video in the player's replays directory.
                Assert.Contains("Playing video: " + Directory.GetFiles(player.replays, "*.mp4").Single(), player.printed);
            }
        }
    }

    // How TableManager.ShowWinners places the players PlayerManager ranks by the chips won in the
    // tournament's hands and splits the prize: the three result lines (less colour), a's prize.
    [Theory]
    [InlineData(new[] { 500 }, 1000, "", "Winner! a wins 1000 chips", "", 1000)]
    [InlineData(new[] { 300, 300 }, 2000, "", "Winners! a,b wins 1000 chips", "", 1000)]
    [InlineData(new[] { 100, 300 }, 2000, "", "Winner! b wins 2000 chips", "", 0)]
    [InlineData(new[] { 300, 100 }, 3000, "First! a wins 1800 chips", "Second! b wins 1200 chips", "", 1800)]
    [InlineData(new[] { 100, 300, 200 }, 3000, "First! b wins 1500 chips.", "Second! c wins 900 chips", "Third! a win 600 chips", 600)]
    [InlineData(new[] { 300, 300, 100 }, 3000, "Firsts! a,b wins 1200 chips.", "Second! c wins 600 chips", "", 1200)]
    [InlineData(new[] { 200, 200, 200 }, 3000, "Winners! a,b,c wins 1000 chips.", "", "", 1000)]
    [InlineData(new[] { 400, 0, 0, 100 }, 4000, "First! a wins 2000 chips.", "Second! d wins 1200 chips", "Thirds! b,c wins 400 chips", 2000)]
    [InlineData(new[] { 0, 400, 200, 200 }, 4000, "First! b wins 2000 chips.", "Seconds! c,d wins 1000 chips", "", 0)]
    public void ThePlacesAndPrizesFollowTheChipsWonInTheTournament(int[] won, int prize, string first, string second, string third, int toA)
    {
        Game.Load();
        UIManager.Instance.ShowPage("GamePlayUIPanel");
        // Only the buy-in, play time and total prize are set. No hand is played, so places rest on
        // chipsWonInTournament alone.
        TournamentManager._instance.selectedTournament = new TournamentUIData { buyIn = 1000, gamePlayTime = 20 };
        TournamentManager._instance.totalPrize = prize;
        for (int i = 0; i < won.Length; i++)
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Player"));
            go.transform.SetParent(GameObject.Find("PlayerHolder").transform, false);
            PlayerClass player = go.GetComponent<PlayerClass>();
            player.mySeatIndex = i;
            player.playerSeat = PlayerManager.Instance.playerHolder[i];
            player.ArrangeAllComponentsForEachPlayer();
            player.playerAccountManager.playerID = i + 1;
            player.playerAccountManager.playerName = "abcd".Substring(i, 1);
            player.playerAccountManager.chipsWonInTournament = won[i];
            // The first player made, a, stays the local player, so tournamentPayOutChips is a's
            // prize.
            PlayerInfo.instance.thisPlayer = PlayerInfo.instance.thisPlayer ?? player;
            PlayerManager.Instance.AllPlayersBackup.Add(go);
        }

        // Three places split 3000 as 1500, 900 and 600, and tied places pool their shares. When a
        // and b tie for first they take (1500 + 900) / 2 = 1200 each. In the four-seat row, c and
        // d tie for second and take (1200 + 800) / 2 = 1000 each of 4000.
        TableManager.Instace.ShowWinners(PlayerManager.Instance.GetWinnerAndLooserList());

        // Colour tags are stripped so that only the place words, names and amounts are compared.
        Assert.Equal(new[] { first, second, third, toA.ToString() }, new[] { UIManager.Instance.first, UIManager.Instance.second, UIManager.Instance.third }
            .Select(t => t.text.Replace("<color=Red>", "").Replace("</color>", "")).Append(PlayerInfo.instance.tournamentPayOutChips.ToString()));
    }
}
