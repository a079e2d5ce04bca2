/*
 * Drives the cash table end to end. Most tests sit several Player starts at one table through Sit
 * and TakeSeat, then wait on what each one shows or logs. Others load the game in process with
 * Game.Load and read its texts directly. Show lines take forms such as "text path: value" and
 * "page panel". Names, Chat and TurnStarts pick the seated names, the chat window and the master's
 * turn starts out of those lines and the log. Sit, TakeSeat, Leave and Names are internal, so the
 * assembly's other tests can use them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;

// The cash table: connecting, joining a table for a buy-in, chat, leaving. Players are
// starts run as their own processes at one table; what each table shows is read with show.
public class CashTableTests : IClassFixture<Servers>
{
    /// <summary>
    /// Prefix of each show line under the gameplay panel. The tests append a path to it for WaitFor
    /// and Contains checks.
    /// </summary>
    const string Table = "text Canvas/UIManager/GamePlayUIPanel/";
    readonly Servers servers;

    public CashTableTests(Servers servers)
    {
        this.servers = servers;
    }

    // A new player who signs up and sits at a cash table with the buy-in of the slider's step.
    internal static Player Sit(Servers servers, string name, int step = 2, float speed = 10f)
    {
        Player player = new Player(servers, speed: speed);
        // Each player's email is its name at poker.test, with password pw, so the name alone
        // identifies the account.
        player.SignUp(name, name + "@poker.test", "pw");
        TakeSeat(player, step);
        return player;
    }

    // From the main menu to a seat at a cash table.
    internal static void TakeSeat(Player player, int step = 2)
    {
        player.Do("click PlayButtonTransform");
        // The slider's step picks the buy-in. Players on the same step are expected at one table,
        // which is why carol, on step 1, sits alone in the meeting test.
        player.Do("slide BuyinSlider " + step);
        player.Do("click BuyinPanel/PlayButton");
        player.WaitFor("page GamePlayUIPanel");
    }

    // Back is hidden while the cards are dealt: pressed again once it shows.
    internal static void Leave(Player player)
    {
        string reply;
        while (!(reply = player.Do("click GamePlayUIPanel/BackButton")).StartsWith("clicked"))
        {
            // Any reply other than a click must be "cannot use". The loop then waits for the
            // button's Command text to read Back before pressing again, so it ends only when a
            // click goes through.
            Assert.StartsWith("cannot use", reply);
            player.WaitFor(Table + "BackButton/Command: Back");
        }
    }

    // The turns the master has started since the table was last rearranged for a new hand.
    static List<string> TurnStarts(string logged)
    {
        // LastIndexOf gives -1 when there is no rearrangement, and Max turns that into 0, which
        // keeps the whole log. The lines naming SendStartTurnCommandToAll are kept in log order,
        // e.g. starts A, then RearrangePlayers, then B and C, gives [B, C].
        return logged.Substring(Math.Max(0, logged.LastIndexOf("RearrangePlayers"))).Split('\n').Where(l => l.Contains("SendStartTurnCommandToAll")).ToList();
    }

    internal static List<string> Names(List<string> shown)
    {
        // Takes the text after "/Name: " from each PlayerHolder line, skipping the 7 characters of
        // that marker, and sorts it so comparisons ignore seat order.
        return shown.Where(l => l.StartsWith("text Canvas/PlayerHolder/") && l.Contains("/Name: ")).Select(l => l.Substring(l.IndexOf("/Name: ") + 7)).OrderBy(n => n).ToList();
    }

    static string Chat(List<string> shown)
    {
        // With no chat line this gives an empty string, and with two SingleOrDefault throws.
        return shown.SingleOrDefault(l => l.StartsWith(Table + "Chat/ChatWindow/Messages: ")) ?? string.Empty;
    }

    [Fact]
    public void ConnectsByItselfAndRetriesEveryTenSecondsUntilTheRoomServerIsUp()
    {
        int port = Servers.FreePort();
        int failed = 0;
        float attempted = 0f;
        string seen = "";
        // Counts log lines starting "Cause: " as failed attempts, and stamps the game time of the
        // latest line starting "Update() was called by Unity." into attempted. seen keeps each
        // line's time and first 20 characters for the failure message.
        LogCallback count = (text, stack, type) =>
        {
            failed += text.StartsWith("Cause: ") ? 1 : 0;
            attempted = text.StartsWith("Update() was called by Unity.") ? Time.time : attempted;
            seen += Time.time + " " + text.Substring(0, Math.Min(20, text.Length)) + "\n";
        };
        Application.logMessageReceived += count;
        try
        {
            Game.Load(servers.web, photon: "127.0.0.1:" + port);
            // Two failures prove the retrying runs while nothing listens on the port.
            Game.Until(() => failed == 2, 10f, 0.5f);
            Assert.False(PhotonNetwork.connected);

            using (Process roomServer = Servers.Spawn(Servers.Dll("stubs/PhotonServer"), "--port " + port))
            {
                // The server's first output line is read before up is taken, so up marks when the
                // server had started.
                roomServer.StandardOutput.ReadLine();
                float up = Time.time;
                // Near real time: a room server just started may take a second to answer.
                Game.Until(() => PhotonNetwork.connected, 30f, 0.1f, 50);

                // The last attempt must come within 10.5 seconds of up, which is the ten-second
                // retry plus half a second. failed staying at 2 shows that no attempt failed once
                // the server ran.
                Assert.True(attempted - up <= 10.5f, "up at " + up + ":\n" + seen);
                Assert.Equal(2, failed);
                PhotonNetwork.Disconnect();
                Servers.Kill(roomServer);
            }
        }
        finally
        {
            // Removed in finally, so the counter stops when the test ends, even if it fails.
            Application.logMessageReceived -= count;
        }
    }

    [Fact]
    public void TooFewChipsForTheBuyInGiveTheirAlert()
    {
        Game.Load(servers.web, photon: servers.photon);
        Game.SignUp("shortstack", "shortstack@poker.test", "pw");
        // The chips are lowered to 500 on the server. The game is then loaded again and logged
        // into, so it reads the new amount.
        servers.Post("updateChips", "user_id=" + LeaderboardManager._instance.uid, "chips=500");
        Game.Load(servers.web, photon: servers.photon);
        Game.LogIn("shortstack@poker.test", "pw");

        Game.Do("click PlayButtonTransform");
        Game.Do("slide BuyinSlider 2");
        Game.Do("click BuyinPanel/PlayButton");

        // On step 2 the alert names a minimum of 1010 chips, and the player stays off the gameplay
        // page.
        Assert.Equal("Sorry! you have 500 chips. Minimum 1010 chips required to enter the game.", Game.Text("AlertPanel/Text"));
        Assert.DoesNotContain("page GamePlayUIPanel", Game.Do("show"));
    }

    [Fact]
    public void PlayersWithOneBuyInMeetAtOneTableAroundTheirOwnSeat()
    {
        using (Player alice = Sit(servers, "alice"))
        {
            // The first waiting line is kept so the next wait can spot a different text, which
            // shows the dots moving.
            string waiting = alice.Until(shown => shown.Any(l => l.StartsWith(Table + "WaitingMessage: Waiting for other players.")), "waiting").Single(l => l.Contains("WaitingMessage"));
            alice.Until(shown => shown.Any(l => l.StartsWith(Table + "WaitingMessage: ") && l != waiting), "the dots to move");
            using (Player bob = Sit(servers, "bob"))
            using (Player carol = Sit(servers, "carol", 1))
            {
                // Two betting amounts on the table are taken as both blinds being down.
                Func<List<string>, bool> blinds = shown => shown.Count(l => l.Contains("/BettingChips/AmountText: ")) == 2;
                List<string> atAlice = alice.Until(blinds, "the blinds");
                List<string> atBob = bob.Until(blinds, "the blinds");

                Assert.Equal(new[] { "alice", "bob" }, Names(atAlice));
                Assert.Equal(new[] { "alice", "bob" }, Names(atBob));
                Assert.Equal(new[] { "carol" }, Names(carol.Show()));
                // The fifth part of an amount line, split at "/", is its seat. alice sees seats 1
                // and 2, and bob sees 1 and 9, because each table is laid out around its own
                // player.
                Assert.Equal(new[] { "Seat1", "Seat2" }, atAlice.Where(l => l.Contains("AmountText")).Select(l => l.Split('/')[4]).OrderBy(s => s));
                Assert.Equal(new[] { "Seat1", "Seat9" }, atBob.Where(l => l.Contains("AmountText")).Select(l => l.Split('/')[4]).OrderBy(s => s));
                Assert.Contains(Table + "RoleButtons/DealerButton/Text: D", atAlice);
                Assert.Equal(new[] { "BBlind", "SBlind" }, atAlice.Where(l => l.Contains("CommandSignifierBG/Command: ")).Select(l => l.Split(": ")[1]).OrderBy(s => s));
            }
        }
    }

    [Fact]
    public void ChatReachesEveryTableWithTheNameAndCountsUnreadWhileHidden()
    {
        using (Player alice = Sit(servers, "ann"))
        using (Player bob = Sit(servers, "ben"))
        {
            alice.Do("type ChatInput hello there");
            alice.Do("click SendButton");
            List<string> atBob = bob.WaitFor(Table + "Chat/UnreadBadge/Count: 1");
            // Show writes a newline as a backslash and n, so every message starts with one. The
            // sender's name is coloured and a full stop is added to the text.
            Assert.Equal(Table + "Chat/ChatWindow/Messages: \\n<color=YELLOW>ann</color>: hello there.", Chat(atBob));
            Assert.Equal(Chat(atBob), Chat(alice.Show()));

            // A message of spaces alone is sent here. The later check that bob holds just ann's
            // two messages shows that it was dropped.
            bob.Do("type ChatInput    ");
            bob.Do("click SendButton");
            // With the chat window open on bob's table, the next message leaves no unread badge.
            bob.Do("click ChatButton");
            alice.Do("type ChatInput again");
            alice.Do("click SendButton");
            atBob = bob.Until(shown => Chat(shown).EndsWith("again."), "the second message");

            Assert.Equal(Table + "Chat/ChatWindow/Messages: \\n<color=YELLOW>ann</color>: hello there.\\n<color=YELLOW>ann</color>: again.", Chat(atBob));
            Assert.DoesNotContain(atBob, l => l.Contains("UnreadBadge"));
        }
    }

    [Fact]
    public void LeavingFreesTheSeatTheMasterIsReplacedAndTheLastPlayerIsSentBack()
    {
        using (Player alice = Sit(servers, "amy"))
        using (Player bob = Sit(servers, "bill"))
        using (Player carol = Sit(servers, "cath"))
        {
            // The wait for all three names and a hole card allows 30 units, not the default, for
            // dealing a hand of three.
            carol.Until(shown => Names(shown).Count == 3 && shown.Any(l => l.Contains("/HoleCard1/")), "carol dealt in", 30);
            // The master starts the first turn of the three players' hand once, then the next.
            Func<List<string>> starts = () => TurnStarts(TournamentTests.Logged(alice));
            alice.Until(shown => starts().Count >= 2, "two turns of the hand");
            // Two different start lines show the turn moved on, rather than one start being sent
            // twice.
            Assert.NotEqual(starts()[0], starts()[1]);
            Leave(alice);
            // Back at the main menu, alice must show no line of the table.
            Assert.DoesNotContain(alice.WaitFor("page MainMenuPanel"), l => l.StartsWith(Table));

            // The chat is taken as it stands once amy's seat is free, so the next wait can see a
            // newer line naming chips, which marks a hand finished without the master.
            string before = Chat(carol.Until(shown => Names(shown).SequenceEqual(new[] { "bill", "cath" }), "amy's seat freed"));
            carol.Until(shown => Chat(shown).Length > before.Length && Chat(shown).Contains(" chips"), "a hand played without the master", 30);
            Leave(bob);

            // With bill gone, cath sits alone, and this alert sends her back to the main menu.
            List<string> atCarol = carol.WaitFor("text Canvas/AlertPanel/Text: All Players Leaves the game.");
            Assert.Contains("page MainMenuPanel", atCarol);
            Assert.DoesNotContain("page GamePlayUIPanel", atCarol);
        }
    }

    [Fact]
    public void InvitingAFriendSendsTheRequestForTheirIdToFacebook()
    {
        Game.Load();
        List<string> logged = new List<string>();
        // Every log line from here until the handler is removed is collected, so the assert
        // expects exactly these two.
        LogCallback keep = (text, stack, type) => logged.Add(text);
        Application.logMessageReceived += keep;

        Game.Do("click MainMenuPanel/InviteButton");
        Assert.True(Game.Find<Transform>("Friend1/Content").gameObject.activeInHierarchy);
        Game.Do("click Friend1/InviteButton");
        Game.Do("click Friend2/InviteButton");
        Application.logMessageReceived -= keep;

        // With no Facebook log-in, both sends are refused and logged. Friend1's invite goes out as
        // an app request, and Friend2's as a feed share.
        Assert.Equal(new[] { "Facebook: not logged in, app request to 100001 refused", "Facebook: not logged in, feed share to 100002 refused" }, logged);
    }
}
