/*
 * Seats players made from the Player prefab straight into the table managers and checks one rule
 * of a hand at a time. Sit fills the next seat, Bet writes a player's stake and raises the table's
 * highest bet, and ShowDown deals the board, gathers the pot and evaluates. xUnit builds the class
 * anew for each test, so the game is reloaded before every one and seats are numbered in the order
 * of the Sit calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules a hand rests on, run by the game's own managers in GameScene on players made from the
// start's player prefab, as the table seats them.
public class TableRuleTests
{
    public TableRuleTests()
    {
        Game.Load();
        UIManager.Instance.ShowPage("GamePlayUIPanel");
        PlayerManager.Instance.smallBlindAmount = 5;
    }

    static PlayerClass Sit(int stack, string hole = null, Utils.PlayerRole role = Utils.PlayerRole.NONE)
    {
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Player"));
        go.transform.SetParent(GameObject.Find("PlayerHolder").transform, false);
        PlayerClass player = go.GetComponent<PlayerClass>();
        // The seat index is the number of players already added, so the first Sit takes seat 0
        // with SequenceID 1 and the second takes seat 1 with SequenceID 2. The turn test's
        // expected IDs are these sequence numbers.
        player.mySeatIndex = PlayerManager.Instance.AllPlayers.Count;
        player.SequenceID = player.mySeatIndex + 1;
        player.playerSeat = PlayerManager.Instance.playerHolder[player.mySeatIndex];
        player.isJoined = player.isEnoughMoneyAvailable = true;
        player.pRole = role;
        player.ArrangeAllComponentsForEachPlayer();
        player.playerAccountManager.totalAvailableChips = stack;
        player.GetComponent<ActionManager>().InitPlayerComponents();
        if (hole != null)
        {
            player.holeCards = Cards(hole);
        }
        PlayerManager.Instance.AllPlayers.Add(go);
        PlayerManager.Instance.AllPlayersBackup.Add(go);
        return player;
    }

    // What a bet leaves on the table, as PlayerHasRaised or PlayerHasCalled leave it.
    static void Bet(PlayerClass player, int onTable, bool allIn = false)
    {
        // This sets rather than adds, and leaves the stack alone. Sit's stack is what stays behind
        // the bet, so Sit(0) with an all-in of 50 is a player who has put in everything.
        player.playerAccountManager.inGameChips.currentChipsCountOnTable = onTable;
        player.GetComponent<ActionManager>().hasDoneAllIn = allIn;
        OnBoardGameManager.Instance.UpdateHighestBetAmountOnTable(onTable);
    }

    static Card[] Cards(string cards)
    {
        // Each code is rank then suit. The rank's place in the string plus 2 gives its value, so
        // '2' is 2, 'T' is 10 and 'A' is 14, and the suit letter must equal the first letter of
        // the suit's enum name. A code that matches no deck card yields the default value in its
        // slot.
        Card[] deck = CardManager.Instance.GetComponent<DeckOfCards>().deck;
        return Array.ConvertAll(cards.Split(' '), c => Array.Find(deck, card =>
            card.CardValue == (Utils.VALUE)("23456789TJQKA".IndexOf(c[0]) + 2) && card.CardSuit.ToString()[0] == c[1]));
    }

    // The showdown after the last betting round: chips to the pot, hands evaluated, pots paid.
    static void ShowDown(string community, params PlayerClass[] players)
    {
        // Only the first player passed is read here, and it becomes the local player.
        PlayerInfo.instance.thisPlayer = players[0];
        CardManager.Instance.CommunityCards = Cards(community);
        PotManager.instance.PutAllChipsInPot();
        CardEvaluationManager.Instance.EvaluateCards();
    }

    [Fact]
    public void AnAllInMakesSidePotsAndEachGoesToItsBestEligibleHand()
    {
        // Best and second are all in for 50 and 80; worst keeps 900 behind a bet of 100. The main
        // pot of 3 × 50 = 150 goes to the aces. The side pot of (80 − 50) × 2 = 60 goes to the
        // kings over worst. Worst's last 20 has no other contender and comes back, so 900 + 20 =
        // 920.
        PlayerClass best = Sit(0, "AH AD");
        PlayerClass second = Sit(0, "KH KD");
        PlayerClass worst = Sit(900, "2C 7D");
        PotManager.instance.CreateANewPot();
        Bet(best, 50, true);
        Bet(second, 80, true);
        Bet(worst, 100);

        ShowDown("AS KS 9H 5C 3D", best, second, worst);

        Assert.Equal(150, best.playerAccountManager.totalAvailableChips);
        Assert.Equal(60, second.playerAccountManager.totalAvailableChips);
        Assert.Equal(920, worst.playerAccountManager.totalAvailableChips);
    }

    /// <summary>
    /// winner is 0 or 1 for the hand that should win, and −1 for a split of the 200 pot. A winner
    /// ends on 900 + 200 = 1100, a loser on 900, and each splitter on 1000.
    /// </summary>
    [Theory]
    [InlineData("AH 2C", "9D 8D", "7D 6D 5H KS 2D", 1)]
    [InlineData("KH KD", "QH QD", "8C 5S 2D 9H 3C", 0)]
    [InlineData("AH KC", "KH QC", "8C 8S 2D 5H 3C", 0)]
    [InlineData("9H 9C", "9S 9D", "AC KS 7D 5H 3C", -1)]
    [InlineData("2C 3D", "4C 5D", "AS KS QS JS TS", -1)]
    public void HandsRankByCategoryThenWithinItAndEqualHandsSplit(string firstHole, string secondHole, string community, int winner)
    {
        PlayerClass first = Sit(900, firstHole);
        PlayerClass second = Sit(900, secondHole);
        PotManager.instance.CreateANewPot();
        Bet(first, 100);
        Bet(second, 100);

        ShowDown(community, first, second);

        Assert.Equal(winner == 0 ? 1100 : winner == 1 ? 900 : 1000, first.playerAccountManager.totalAvailableChips);
        Assert.Equal(winner == 1 ? 1100 : winner == 0 ? 900 : 1000, second.playerAccountManager.totalAvailableChips);
    }

    /// <summary>
    /// In the first row, first and second both hold kings with A, 7, 4, and the queens lose on pair
    /// rank. In the second row, all three pair the board's kings, and the queens lose at the first
    /// kicker, ace against queen. The equal pair split 300 as 150 each, and third must get nothing
    /// back at a later tie break.
    /// </summary>
    [Theory]
    [InlineData("KH 3C", "KD 3D", "QC QD", "KS AD 7C 4H 2S")]
    [InlineData("AC 4C", "AD 4D", "QH JH", "KS KD 8H 3S 2D")]
    public void AHandBeatenAtOneTieBreakIsLeftOutOfTheNext(string firstHole, string secondHole, string thirdHole, string community)
    {
        PlayerClass first = Sit(900, firstHole);
        PlayerClass second = Sit(900, secondHole);
        PlayerClass third = Sit(900, thirdHole);
        PotManager.instance.CreateANewPot();
        Bet(first, 100);
        Bet(second, 100);
        Bet(third, 100);

        ShowDown(community, first, second, third);

        Assert.Equal(1050, first.playerAccountManager.totalAvailableChips);
        Assert.Equal(1050, second.playerAccountManager.totalAvailableChips);
        Assert.Equal(900, third.playerAccountManager.totalAvailableChips);
    }

    /// <summary>
    /// allIn is the index of the all-in seat, or −1 for none. A 50 beside two 100s counts as equal
    /// only when that seat is all in, and all zeros count as equal.
    /// </summary>
    [Theory]
    [InlineData(new[] { 100, 100, 100 }, -1, true)]
    [InlineData(new[] { 100, 100, 50 }, -1, false)]
    [InlineData(new[] { 100, 100, 50 }, 2, true)]
    [InlineData(new[] { 0, 0, 0 }, -1, true)]
    public void BetsAreEqualWhenEveryoneNotAllInMatchesTheHighest(int[] bets, int allIn, bool equal)
    {
        for (int i = 0; i < bets.Length; i++)
        {
            Bet(Sit(1000), bets[i], i == allIn);
        }

        Assert.Equal(equal, OnBoardGameManager.Instance.CheckIfAllBetAmountEqual());
    }

    [Theory]
    [InlineData(80, 60)]
    [InlineData(50, 0)]
    public void TheCallAmountIsWhatIsOwedWhenTheStackCoversIt(int stack, int call)
    {
        // The other seat's 100 is the highest bet. With 40 on the table the player owes 60: a
        // stack of 80 covers it, while a stack of 50 does not and expects 0.
        Bet(Sit(1000), 100);
        PlayerClass player = Sit(stack);
        Bet(player, 40);

        Assert.Equal(call, player.GetComponent<PlayerActionManager>().CallAmount());
    }

    [Fact]
    public void TheBetSliderStepsByBigBlindsThenTwentiethsUpToAllIn()
    {
        // With a stack of 1000, positions 0 to 5 read 10 to 60 in steps of 10. After that each
        // step adds (1000 − 60) / 20 = 47, so position 6 reads 107 and position 24 reads 60 + 19 ×
        // 47 = 953. Position 25 is the whole stack, labelled ALL IN.
        PlayerClass player = Sit(1000);
        PlayerInfo.instance.thisPlayer = player;
        Game.Frames(1);
        PlayerInfo.instance.IsMyTurn = true;
        player.GetComponent<PlayerTurn>().isMyTurn = true;
        GameplayUI ui = GameplayUI.instance;

        Game.Do("click Raise_Button");
        Dictionary<int, string> steps = new Dictionary<int, string>();
        foreach (int position in new[] { 5, 6, 24, 25, 0 })
        {
            Game.Do("slide RaiseAmountSlider " + position);
            steps[position] = ui.raiseAmountText.text + " " + ui.raiseButtonCommandText.text;
        }

        Assert.Equal("10 BET", steps[0]);
        Assert.Equal("60 BET", steps[5]);
        Assert.Equal("107 BET", steps[6]);
        Assert.Equal("953 BET", steps[24]);
        Assert.Equal("1000 ALL IN", steps[25]);
    }

    [Fact]
    public void ABlindSeatActsOnlyInATurnAfterTheOneItsBlindWasPostedIn()
    {
        // This is the big blind's seat with its automatic call marked done. A Check before
        // hasRaisedBigBlind is set must leave the turn open, and the same Check after it must
        // complete the turn.
        PlayerClass player = Sit(1000, null, Utils.PlayerRole.BIG_BLIND);
        Sit(1000);
        PlayerInfo.instance.thisPlayer = player;
        Game.Frames(1);
        GameStateManager.instance.eCurrentState = Utils.GameStateMachine.ROUND_IN_PROGRESS;
        player.GetComponent<PlayerTurn>().isMyTurn = true;
        PlayerInfo.instance.IsMyTurn = true;
        PlayerInfo.instance.isAutomaticCallDone = true;

        Game.Do("click Check_Button");
        bool beforeBlind = player.isTurnCompleted;
        player.GetComponent<ActionManager>().hasRaisedBigBlind = true;
        PlayerInfo.instance.IsMyTurn = true;
        Game.Do("click Check_Button");

        Assert.False(beforeBlind);
        Assert.True(player.isTurnCompleted);
    }

    [Theory]
    [InlineData(2, Utils.Phase.PREFLOP, new[] { 1, 2, 1 })]
    [InlineData(2, Utils.Phase.FLOP, new[] { 2, 1, 2 })]
    [InlineData(3, Utils.Phase.PREFLOP, new[] { 2, 3, 1 })]
    public void TurnsStartAtTheDealerHeadsUpOrTheSmallBlindAndGoRound(int players, Utils.Phase phase, int[] order)
    {
        // Roles go to seats in order, so the dealer is ID 1, the small blind ID 2 and the big
        // blind the last ID. Heads-up, the dealer opens preflop and the big blind opens after the
        // flop. Three-handed preflop starts at 2, then 3, then wraps to 1.
        Utils.PlayerRole[] roles = players == 2
            ? new[] { Utils.PlayerRole.DEALER, Utils.PlayerRole.BIG_BLIND }
            : new[] { Utils.PlayerRole.DEALER, Utils.PlayerRole.SMALL_BLIND, Utils.PlayerRole.BIG_BLIND };
        foreach (Utils.PlayerRole role in roles)
        {
            Sit(1000, null, role);
        }
        PhaseManager.Instance.ePhase = phase;

        int[] turns = { TurnManager.Instance.GetCurrentTurnPlayerID(true), TurnManager.Instance.GetCurrentTurnPlayerID(false), TurnManager.Instance.GetCurrentTurnPlayerID(false) };

        Assert.Equal(order, turns);
    }
}
