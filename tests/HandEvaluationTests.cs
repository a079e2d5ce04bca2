/*
 * Checks HandEvaluationManager.EvaluateHand on hands written as two-character codes, rank then
 * suit, such as "TH" for the ten of hearts. Cards looks each code up in the deck that Game.Load
 * waits for. Evaluate passes hole and community cards to the manager, and Values turns a hand's
 * otherCards back into a rank string for comparison.
 */
using System;
using System.Collections.Generic;
using Xunit;

// Hands are evaluated on the cards of the game's own deck, made from the card prefab by
// DeckOfCards.SetUpDeck when GameScene starts.
public class HandEvaluationTests
{
    public HandEvaluationTests()
    {
        // xUnit builds a new instance for each test, so every test loads the game afresh.
        Game.Load();
    }

    static Card[] Cards(string cards)
    {
        Card[] deck = CardManager.Instance.GetComponent<DeckOfCards>().deck;
        // The rank is its index in the rank string plus two, so 'T' gives 10 and 'A' gives 14. The
        // suit must match the first letter of the suit's name, and a code with no matching card
        // gives null.
        return Array.ConvertAll(cards.Split(' '), c => Array.Find(deck, card =>
            card.CardValue == (Utils.VALUE)("23456789TJQKA".IndexOf(c[0]) + 2) && card.CardSuit.ToString()[0] == c[1]));
    }

    static Dictionary<string, HandDetails> Evaluate(string hole, string community)
    {
        return HandEvaluationManager.Instance.EvaluateHand(Cards(hole), Cards(community));
    }

    static string Values(HandDetails hand)
    {
        // This is the inverse of that mapping: a CardValue of 10 reads back as 'T'.
        return string.Concat(hand.otherCards.ConvertAll(c => "23456789TJQKA"[(int)c.CardValue - 2].ToString()));
    }

    [Theory]
    [InlineData("AH KH", "QH JH TH 2C 3D", "ROYAL_FLUSH")]
    [InlineData("AH KS", "KH QH JH TH 2C", "ROYAL_FLUSH")]
    [InlineData("AH AS", "KH QH JH TH 2C", "ROYAL_FLUSH")]
    [InlineData("9S 8S", "7S 6S 5S 2C 3D", "STRAIGHT_FLUSH")]
    [InlineData("9H 8S", "8H 7H 6H 5H 2C", "STRAIGHT_FLUSH")]
    [InlineData("7C 7D", "7H 7S KD 2C 3D", "FOUR_OF_A_KIND")]
    [InlineData("9C 9D", "9H 4S 4D 2C KD", "FULL_HOUSE")]
    [InlineData("AD 9D", "7D 4D 2D KC 3S", "FLUSH")]
    [InlineData("9C 8D", "7H 6S 5D 2C KD", "STRAIGHT")]
    [InlineData("9C 8C", "8D 7H 6S 5D KC", "STRAIGHT")]
    [InlineData("QC QD", "QH 8S 5D 2C 3H", "THREE_OF_A_KIND")]
    [InlineData("TC TD", "6H 6S KD 2C 3H", "TWO_PAIR")]
    [InlineData("8C 8D", "AH KS 5D 2C 3H", "ONE_PAIR")]
    [InlineData("AC QD", "9H 7S 5D 3C 2H", "NO_HAND")]
    public void EachCategoryIsFound(string hole, string community, string category)
    {
        Dictionary<string, HandDetails> hands = Evaluate(hole, community);

        // Only the best category comes back, as the single key.
        Assert.Equal(new[] { category }, hands.Keys);
        Assert.Equal(5, hands[category].otherCards.Count);
    }

    [Theory]
    [InlineData("TC 6D", "TH 6S 4D 2C 3H", "TWO_PAIR", "TT664")]
    [InlineData("TC 6D", "TH 6S KD 2C 3H", "TWO_PAIR", "KTT66")]
    [InlineData("QC 9D", "QH 7S 5D 2C 3H", "ONE_PAIR", "QQ975")]
    [InlineData("8C 8D", "AH KS 5D 2C 3H", "ONE_PAIR", "A88K5")]
    [InlineData("QC QD", "QH 8S 5D 2C 3H", "THREE_OF_A_KIND", "QQQ85")]
    [InlineData("7C 7D", "7H 7S 3D 2C 4D", "FOUR_OF_A_KIND", "77774")]
    [InlineData("9C 9D", "9H KS KD 2C 3D", "FULL_HOUSE", "KK999")]
    public void TheHigherGroupAndKickersAreOrderedInOtherCards(string hole, string community, string category, string order)
    {
        HandDetails hand = Evaluate(hole, community)[category];

        Assert.Equal(order, Values(hand));
        // highestCard must equal the rank of the first card in that order, for example 13 for
        // "KTT66".
        Assert.Equal("23456789TJQKA".IndexOf(order[0]) + 2, hand.highestCard);
    }

    [Fact]
    public void NoCardsGiveNoHand()
    {
        // With no cards the result is empty rather than holding NO_HAND.
        Assert.Empty(HandEvaluationManager.Instance.EvaluateHand(new Card[0], new Card[0]));
    }
}
