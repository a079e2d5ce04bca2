/*
 * Plays heads-up hands between game processes, each a Player seated through CashTableTests, and
 * reads every table from the lines that show prints. Seat cuts one player's lines out of a screen;
 * Turn, Cards, Said and Chips read that slice, while Board and Chat read the table as a whole.
 * Play waits for a player's turn and button, clicks it and waits for the turn to pass, and Account
 * reads a player's stored chips from the server. All tests share one Servers fixture, and each
 * test seats players under names of its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Hands at a cash table, played by starts run as their own processes; each table is
// read with show. The first player to sit is the dealer of the first hand: heads-up the dealer
// posts the small blind and acts first before the flop, last after it.
public class HandTests : IClassFixture<Servers>
{
    /// <summary>
    /// Prefix of the text lines under the game panel.
    /// </summary>
    const string Table = "text Canvas/UIManager/GamePlayUIPanel/";
    readonly Servers servers;

    public HandTests(Servers servers)
    {
        this.servers = servers;
    }

    // The lines of one player's seat object: from its name to the next player's name.
    static List<string> Seat(List<string> shown, string name)
    {
        // The name line itself is index zero and contains "/Name: ", so TakeWhile keeps it and
        // stops at the next name line. A name that is not on screen gives an empty list.
        return shown.SkipWhile(l => l != "text Canvas/PlayerHolder/Player(Clone)/Name: " + name).TakeWhile((l, i) => i == 0 || !l.Contains("/Name: ")).ToList();
    }

    static bool Turn(List<string> shown, string name)
    {
        // A player's turn shows as a Timer line in that player's seat.
        return Seat(shown, name).Any(l => l.Contains("/Timer: "));
    }

    static List<string> Cards(List<string> shown, string name)
    {
        // There is one entry per hole card line, taken from its fifth path segment; the tests
        // expect none for an opponent's cards before the showdown.
        return Seat(shown, name).Where(l => l.Contains("/HoleCard")).Select(l => l.Split('/')[4]).ToList();
    }

    static List<string> Board(List<string> shown)
    {
        // There is one entry per line under Deck, so the count is the number of board cards: 3 on
        // the flop, 4 on the turn, 5 on the river.
        return shown.Where(l => l.StartsWith(Table + "Deck/")).Select(l => l.Split('/')[4]).ToList();
    }

    static string Said(List<string> shown, string name)
    {
        // Returns null when the seat shows no command, and throws if it shows more than one.
        return Seat(shown, name).Where(l => l.Contains("CommandSignifierBG/Command: ")).Select(l => l.Split(": ")[1]).SingleOrDefault();
    }

    static int Chips(List<string> shown, string name)
    {
        return int.Parse(Seat(shown, name).First(l => l.Contains("/Chips: ")).Split(": ")[1]);
    }

    int Account(string name)
    {
        // Logs in as the test player, whose password is pw, and takes the chips figure from the
        // reply by pattern.
        return int.Parse(Regex.Match(servers.Post("log_in", "email=" + name + "@poker.test", "password=pw"), "\"chips\":([0-9]+)").Groups[1].Value);
    }

    static string Chat(List<string> shown)
    {
        return shown.Single(l => l.StartsWith(Table + "Chat/ChatWindow/Messages: "));
    }

    // Waits for the player's turn with the button shown and enabled, and presses it. A player who
    // ends a betting round may open the next one: a new card shows that the turn ended.
    static List<string> Play(Player player, string name, string click, bool toTheEnd = true)
    {
        List<string> shown = player.Until(s => Turn(s, name) && s.Any(l => l.StartsWith(Table + "ActionButtons/" + click + "/Command: "))
            && !s.Contains("button Canvas/UIManager/GamePlayUIPanel/ActionButtons/" + click + ": disabled"), name + "'s turn to " + click);
        Assert.StartsWith("clicked", player.Do("click " + click));
        // The tests follow a Raise_Button click with a second click, so the turn is not awaited
        // here. With toTheEnd false, Play returns right after the click.
        if (click != "Raise_Button" && toTheEnd)
        {
            player.Until(s => !Turn(s, name) || Board(s).Count != Board(shown).Count, name + "'s turn to end");
        }
        return shown;
    }

    // At twice real time, as the showdown shows for two game seconds before the table resets.
    [Fact]
    public void AHandPlaysFromTheDealThroughTheShowdownToTheNextHand()
    {
        using (Player ada = CashTableTests.Sit(servers, "ada", 2, 2f))
        using (Player bo = CashTableTests.Sit(servers, "bo", 2, 2f))
        {
            // The blinds are posted once two bet amounts show, with ada, the dealer, to act.
            Func<List<string>, bool> blinds = s => Turn(s, "ada") && s.Count(l => l.Contains("/BettingChips/AmountText: ")) == 2;
            List<string> atAda = ada.Until(blinds, "the blinds");
            List<string> atBo = bo.Until(blinds, "the blinds");
            // Each player sees only their own hole cards.
            Assert.Equal(2, Cards(atAda, "ada").Count);
            Assert.Empty(Cards(atAda, "bo"));
            Assert.Equal(2, Cards(atBo, "bo").Count);
            Assert.Empty(Cards(atBo, "ada"));
            Assert.Empty(Board(atAda));
            // Seat1 posts the small blind of 5 and Seat2 the big blind of 10. Ada faces 5 more, so
            // Check is disabled for her.
            Assert.Contains(Table + "Seats/Seat1/PlayersBetChipPosition/BettingChips/AmountText: 5", atAda);
            Assert.Contains(Table + "Seats/Seat2/PlayersBetChipPosition/BettingChips/AmountText: 10", atAda);
            Assert.Contains("button Canvas/UIManager/GamePlayUIPanel/ActionButtons/Check_Button: disabled", atAda);

            // Ada calls and bo checks to close the first round. After the flop, bo, who is not the
            // dealer, acts first.
            Play(ada, "ada", "Call_Button");
            Play(bo, "bo", "Check_Button");
            Play(bo, "bo", "Check_Button");
            Assert.Equal(3, Board(ada.Show()).Count);
            // Two Raise_Button clicks make ada's bet, which bo calls; her seat then says Bet.
            Play(ada, "ada", "Raise_Button");
            Assert.StartsWith("clicked", ada.Do("click Raise_Button"));
            atBo = Play(bo, "bo", "Call_Button");
            Assert.Equal("Bet", Said(atBo, "ada"));
            Play(bo, "bo", "Check_Button");
            Play(ada, "ada", "Check_Button");
            Play(bo, "bo", "Check_Button");
            Play(ada, "ada", "Check_Button");

            Func<List<string>, bool> showdown = s => Chat(s).Contains(" chips with ") && Cards(s, "ada").Count == 2 && Cards(s, "bo").Count == 2;
            atAda = ada.Until(showdown, "the showdown");
            atBo = bo.Until(showdown, "the showdown");
            Assert.Equal(Chat(atAda), Chat(atBo));
            // The winner depends on the deal, so either name is accepted.
            Assert.Matches("(ada|bo) won (40|20) chips with [a-z ]+\\.", Chat(atAda));
            Assert.Equal(Cards(atBo, "bo"), Cards(atAda, "bo"));
            Assert.Equal(Cards(atAda, "ada"), Cards(atBo, "ada"));
            Assert.Equal(5, Board(atAda).Count);

            Assert.Equal(Chips(atAda, "ada"), Chips(atBo, "ada"));
            Assert.Equal(Chips(atAda, "bo"), Chips(atBo, "bo"));
            // Chips only move between the two seats, so the stacks still add up to 2000.
            Assert.Equal(2000, Chips(atAda, "ada") + Chips(atAda, "bo"));

            // In the next hand bo deals and so acts first, and ada holds new cards.
            ada.Until(s => Cards(s, "ada").Count == 2 && Turn(s, "bo") && !Cards(s, "ada").SequenceEqual(Cards(atAda, "ada")), "the next hand, bo to act first");
            CashTableTests.Leave(ada);
            ada.Until(s => s.Contains("text Canvas/UIManager/MainMenuPanel/UserChips: " + Account("ada")), "the account on the server");
        }
    }

    [Fact]
    public void AtASecondTableOfTheSameRunTheButtonsActForTheNewSeat()
    {
        using (Player ada = CashTableTests.Sit(servers, "xia", 2, 5f))
        using (Player bo = CashTableTests.Sit(servers, "yul", 2, 5f))
        {
            bo.Until(s => Turn(s, "xia"), "the first hand");
            // Yul leaves during the first hand, which sends xia back to the main menu with an
            // alert.
            CashTableTests.Leave(bo);
            bo.WaitFor("page MainMenuPanel");
            ada.Until(s => s.Contains("text Canvas/AlertPanel/Text: All Players Leaves the game.") && s.Contains("page MainMenuPanel"), "xia sent back");
            ada.Do("click AlertPanel/OkButton");
            CashTableTests.TakeSeat(ada);
            CashTableTests.TakeSeat(bo);

            // Whoever acts first, that player's Call_Button must work for the new seat.
            bool first = Turn(ada.Until(s => Turn(s, "xia") || Turn(s, "yul"), "the first turn at the new table"), "xia");
            Play(first ? ada : bo, first ? "xia" : "yul", "Call_Button");
        }
    }

    // The player left alone is paid the pot once when the other leaves as soon as the left one has
    // closed the first betting round (a turn completion pending), or once the other has folded and
    // the hand is over (the table not yet reset).
    [Theory]
    [InlineData("kai", "lia", false)]
    [InlineData("mo", "ned", true)]
    public void APlayerLeftAloneIsPaidThePotOnceWhateverTheMomentTheOtherLeaves(string first, string second, bool afterTheHand)
    {
        using (Player ada = CashTableTests.Sit(servers, first, 2, 2f))
        using (Player bo = CashTableTests.Sit(servers, second, 2, 2f))
        {
            // Folding ends the hand at once; calling leaves the second player to close the first
            // round.
            Play(ada, first, afterTheHand ? "Fold_Button" : "Call_Button");
            if (afterTheHand)
            {
                ada.Until(s => Chat(s).Contains(second + " takes down the pot"), "the hand's end");
            }
            else
            {
                // Not waiting for the turn to end lets the first player leave while that turn
                // completion is still pending.
                Play(bo, second, "Check_Button", false);
            }
            Assert.StartsWith("clicked", ada.Do("click GamePlayUIPanel/BackButton"));
            bo.WaitFor("text Canvas/AlertPanel/Text: All Players Leaves the game.");

            // The other's blind, or call, is won; a first cash win earns 500.
            bo.Until(s => s.Contains("text Canvas/UIManager/MainMenuPanel/UserChips: " + Account(second)), "the account on the server");
            // The amount won is the first player's stake: the small blind of 5 after a fold, or 10
            // after the call. A fold, for example, gives Servers.chips + 5 + 500.
            Assert.Equal(Servers.chips + (afterTheHand ? 5 : 10) + 500, Account(second));
        }
    }

    [Fact]
    public void PreselectedAndTimedOutTurnsAreTakenAndTheLastPlayerTakesThePotWithoutShowdown()
    {
        using (Player ada = CashTableTests.Sit(servers, "ida", 2, 2f))
        using (Player bo = CashTableTests.Sit(servers, "ian", 2, 5f))
        {
            Play(ada, "ida", "Call_Button");
            Play(bo, "ian", "Check_Button");
            bo.Until(s => Turn(s, "ian") && Board(s).Count == 3, "ian to act on the flop");
            // Both checks are clicked early: ida's before her turn comes, ian's during his.
            ada.Do("click Check_Button");
            bo.Do("click Check_Button");
            Stopwatch clock = Stopwatch.StartNew();

            List<string> atBo = bo.Until(s => Board(s).Count == 4, "the turn card");
            // A pre-selected check must be taken as soon as ida's turn comes, well within four
            // real seconds.
            Assert.True(clock.Elapsed.TotalSeconds < 4, "ida's pre-selected check waited for her timer");
            // Ian does not click on the turn, so his timer runs out into a check.
            atBo = bo.Until(s => Said(s, "ian") == "Check" && Turn(s, "ida"), "ian's timed out check");
            Play(ada, "ida", "Raise_Button");
            ada.Do("click Raise_Button");

            // Ian again lets his timer run out, this time facing ida's bet, and he is folded.
            atBo = bo.Until(s => Chat(s).Contains("takes down the pot"), "ian's timed out fold");
            // The pot is 30: the blinds and call made 20, and ida's uncalled bet adds 10.
            Assert.EndsWith("<color=YELLOW>Dealer</color>: ida takes down the pot with 30 chips.", Chat(atBo));
            Assert.Empty(Cards(atBo, "ida"));
        }
    }

    [Fact]
    public void APlayerWhoJoinsDuringAHandGetsTheTableAndPlaysFromTheNextHand()
    {
        using (Player ada = CashTableTests.Sit(servers, "una", 2, 2f))
        using (Player bo = CashTableTests.Sit(servers, "vic", 2, 2f))
        {
            Play(ada, "una", "Call_Button");
            Play(bo, "vic", "Check_Button");
            // Records the flop as the seated players see it, before wes joins.
            List<string> board = Board(ada.Until(s => Board(s).Count == 3, "the flop"));
            using (Player carol = CashTableTests.Sit(servers, "wes", 2, 2f))
            {
                List<string> atCarol = carol.Until(s => Board(s).Count == 3, "the table's flop");

                Assert.Equal(board, Board(atCarol));
                // Wes sees the table's board but holds no cards in the hand under way.
                Assert.Empty(Cards(atCarol, "wes"));
                // Vic's fold ends the hand, so the next one deals wes in.
                Play(bo, "vic", "Fold_Button");
                carol.Until(s => Cards(s, "wes").Count == 2, "wes dealt in the next hand");
            }
        }
    }
}
