/*
 * Finds the best poker hand in a player's hole cards plus the community cards. EvaluateHand merges
 * both arrays into allCardSet, sorted lowest value first. It then tries the Check methods from
 * royal flush down to one pair and stops at the first that returns true; if none does, it records
 * the top five cards as a high card. Each check gets its own copy of the list, re-sorts it, and on
 * success writes a HandDetails into the shared dHandDetails under a fixed key. That dictionary is
 * created anew by EvaluateHand, so the checks need it to run first, and its result holds at most
 * one entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Result of one matched hand. otherCards holds the chosen five cards in the order each check
/// builds them, and highestCard is always the integer value of its first card. For pairs, sets and
/// quads, sumOfAvailableHands totals the matched groups and leaves out kickers; the high-card
/// result leaves it at zero.
/// </summary>
public class HandDetails
{
    public int sumOfAvailableHands; //total sum of hands e.g 11+12+9 = 32
    public int highestCard;        //highest pair
    public List<Card> otherCards;   // other card structure
    public string winningHand; //highest winning hand string
}

public class HandEvaluationManager : MonoBehaviour
{
	/// <summary>
	/// Overwritten by every EvaluateHand call with the merged array, sorted from lowest value to
	/// highest.
	/// </summary>
	public Card[] allCardSet;	// total Cards to evaluations e.g hole card + comminity cards
    /// <summary>
    /// Keys written: ROYAL_FLUSH, STRAIGHT_FLUSH, FOUR_OF_A_KIND, FULL_HOUSE, FLUSH, STRAIGHT,
    /// THREE_OF_A_KIND, TWO_PAIR, ONE_PAIR and NO_HAND.
    /// </summary>
    private Dictionary<string,HandDetails> dHandDetails;
	public static HandEvaluationManager Instance;

	private void Awake()
	{
		// Each Awake overwrites Instance, so with more than one component, the last one to wake is
		// the one reached through it.
		Instance = this;
	}

    //This function initialize player and communitycards to evaluate
	public Dictionary<string,HandDetails> EvaluateHand(Card[] playerHand,Card[] communityCard)
	{
        // A new dictionary per call keeps this evaluation's result apart from the last and leaves
        // dictionaries returned earlier untouched.
        dHandDetails=new Dictionary<string,HandDetails>();
        allCardSet = CombineHoleCardsWithCommunityCards(playerHand,communityCard);

        // An empty merge returns the empty dictionary; this guard also lets every check read index
        // 0 without testing.
        if(allCardSet.Length == 0)
        {
            Debug.LogError("******Error!*****Evaluating Cards has no data.");
            return dHandDetails;
        }

      	else if (CheckRoyalFlash(new List<Card>(allCardSet)))
     	{

     	}
     	else if (CheckStraightFlash(new List<Card>(allCardSet)))
		{

		}
		else if (CheckFourOfAKind(new List<Card>(allCardSet)))
		{

		}
		else if (CheckFullHouse(new List<Card>(allCardSet)))
		{

		}
		else if (CheckFlush(new List<Card>(allCardSet)))
		{

		}
		else if (CheckStraightFlash(new List<Card>(allCardSet)))
		{

		}
		else if (CheckStraight(new List<Card>(allCardSet)))
		{

		}
		else if (CheckThreeOfAKind(new List<Card>(allCardSet)))
		{

		}
		else if (CheckTwoPair(new List<Card>(allCardSet)))
		{

		}
		else if (CheckOnePair(new List<Card>(allCardSet)))
		{

		}
		else //if no hand present at all in this hand we pick the highest card
		{
			// High card needs at least five cards: the copy is sorted from highest value down and
			// its first five are kept, so highestCard is the largest value.
			List<Card> sortedCard = SortEvaluatedCards(new List<Card>(allCardSet));
            HandDetails handDet = new HandDetails();
            handDet.otherCards=new List<Card>();
            handDet.winningHand="high card";
            int totalValue=0;
			for(int i=0;i<5;i++)
			{
				handDet.otherCards.Add(sortedCard[i]);
                totalValue = totalValue+(int)sortedCard[i].CardValue;
			}
            handDet.highestCard=(int)sortedCard[0].CardValue;
            // The dictionary is new for this call, so the key is normally absent; every check ends
            // with the same add-or-replace step.
            if(!dHandDetails.ContainsKey("NO_HAND"))
            {
                dHandDetails.Add("NO_HAND",handDet);
            }
            else
            {
                dHandDetails["NO_HAND"] = handDet;
            }
		}
        return dHandDetails;
	}

	//sort all 7 cards in as sequence
	public Card[] CombineHoleCardsWithCommunityCards(Card[] holeCard, Card[] communityCard)
	{
        // Hole cards come first and community cards after; SortAllCard then reorders the merged
        // array in place.
        Card[] newArray = new Card[holeCard.Length + communityCard.Length];
        Array.Copy(holeCard, newArray, holeCard.Length);
        Array.Copy(communityCard, 0, newArray, holeCard.Length, communityCard.Length);

	    newArray = SortAllCard(newArray);

        return newArray;  
	}

	//Check for player royal flash and return total sum
	public bool CheckRoyalFlash(List<Card> evaluatingCards)
	{
		// Highest value first, so aces lead the list and the outer loop stops at the first card
		// that is not an ace.
		evaluatingCards = SortEvaluatedCards(evaluatingCards);
  
        int counter=0;
        int totalValue = 0;

        HandDetails handDet = new HandDetails();    // create new detail object to send for next
        List<Card> otherCards = new List<Card>();     // other card structure

        // Needs at least five cards. Each ace, from the top, is tried in turn: it must be followed
        // by the next four lower values in its suit, found anywhere among the cards. Stepping the
        // enum down by one assumes consecutive values. A missing value ends that ace's run.
        for(int a=0;a < evaluatingCards.Count && counter < 5 && evaluatingCards[a].CardValue == Utils.VALUE.ACE;a++)
        {
        	// Each ace restarts the count, the total and the chosen cards, so a failed run leaves
        	// nothing behind for the next ace.
        	counter=1;
        	Utils.SUIT CardSuit = evaluatingCards[a].CardSuit;
        	Utils.VALUE rankValue = evaluatingCards[a].CardValue;
            totalValue = (int)rankValue;
            otherCards.Clear();
            otherCards.Add(evaluatingCards[a]);
            for(int i=1;i <=4;i++)
            {
            	rankValue = (Utils.VALUE)((int)rankValue-1);
                // The expected value is added before it is looked up; if it is missing, the loop
                // breaks with counter below 5 and that total is never used. A full run from an ace
                // of value v totals 5v-10.
                totalValue = totalValue+(int)rankValue;
                Card next = evaluatingCards.Find(c => c.CardValue == rankValue && c.CardSuit == CardSuit);
            	if(next != null)
            	{
                    otherCards.Add(next);
            		counter++;
            	}
            	else{break;}
            }
        }  
        
		// Only a complete run reaches five; otherCards then runs from the ace down.
		if(counter == 5)
		{
            handDet.sumOfAvailableHands = totalValue;
            handDet.otherCards = otherCards;
            handDet.winningHand = "royal flush";
            handDet.highestCard = (int)otherCards[0].CardValue;
            if(!dHandDetails.ContainsKey("ROYAL_FLUSH"))
            {
                dHandDetails.Add("ROYAL_FLUSH",handDet);
            }
            else
            {
                dHandDetails["ROYAL_FLUSH"] = handDet;
            }
			return true;
		}
        return false;
	}


	//Check for player sstraight flash and return total sum
	public bool CheckStraightFlash(List<Card> evaluatingCards)
	{
		// Groups by suit in enum order, then highest value first within a suit, so any same-suit
		// run sits in consecutive slots.
		evaluatingCards.Sort((a, b) => a.CardSuit != b.CardSuit ? a.CardSuit.CompareTo(b.CardSuit) : b.CardValue.CompareTo(a.CardValue));
        
        int counter=0;
        int totalValue = 0;

        HandDetails handDet = new HandDetails();    // create new detail object to send for next
        List<Card> otherCards = new List<Card>();     // other card structure

        // The first card seeds a run of length one.
        counter++;
    	
    	Utils.SUIT CardSuit = evaluatingCards[0].CardSuit;
    	Utils.VALUE rankValue = evaluatingCards[0].CardValue;
        totalValue = totalValue + (int)rankValue;
        otherCards.Add(evaluatingCards[0]);
        // Scans the list, grouped by suit and descending by value within each suit, for five
        // consecutive values in one suit. Any card that breaks value or suit restarts the run from
        // itself. A run from value r totals 5r-10; for example, r=9 gives 9+8+7+6+5 = 35.
        for(int i=1;i < evaluatingCards.Count;i++)
        {
        	// The expected value is added to the total before the test; whenever the test passes,
        	// it equals the card's own value.
        	rankValue = (Utils.VALUE)((int)rankValue-1);
            totalValue = totalValue+(int)rankValue;
        	if(evaluatingCards[i].CardValue == rankValue && evaluatingCards[i].CardSuit == CardSuit)
        	{
                otherCards.Add(evaluatingCards[i]);
        		counter++;
                if(counter == 5)
                {
                    break;
                }
        	}
        	else{
                counter=1;
                CardSuit = evaluatingCards[i].CardSuit;
                rankValue = evaluatingCards[i].CardValue;
                totalValue = (int)rankValue;
                otherCards.Clear();
                otherCards.Add(evaluatingCards[i]);
            }
        }
    
		// The break at five leaves otherCards holding the run from its top value down.
		if(counter == 5)
		{
            handDet.sumOfAvailableHands = totalValue;
            handDet.otherCards = otherCards;
            handDet.winningHand = "straight flush";
            handDet.highestCard = (int)otherCards[0].CardValue;
            if(!dHandDetails.ContainsKey("STRAIGHT_FLUSH"))
            {
                dHandDetails.Add("STRAIGHT_FLUSH",handDet);
            }
            else
            {
                dHandDetails["STRAIGHT_FLUSH"] = handDet;
            }
			return true;
		}
        return false;
	}


	//checks for four of a kind and return total sum
	public bool CheckFourOfAKind(List<Card> evaluatingCards)
	{
        // Highest value first, so the kicker chosen after the quad is the largest value left.
        evaluatingCards = SortEvaluatedCards(evaluatingCards);
   
		int counter=0;
		int totalValue=0;

        HandDetails handDet = new HandDetails();    // create new detail object to send for next
        List<Card> otherCards = new List<Card>();     // other card structure

        otherCards.Add(evaluatingCards[0]);

		// For each card, other cards of the same value are gathered, with the card itself counted
		// in the total: four 9s give 9 + 9 + 9 + 9 = 36.
		for (int i = 0; i < evaluatingCards.Count; i++) {
            counter = 0;
            otherCards.Clear();
            otherCards.Add(evaluatingCards[i]);
            totalValue = (int)evaluatingCards[i].CardValue;
            for (int j = 0; j < evaluatingCards.Count; j++) {
                if (i!=j && evaluatingCards[i].CardValue == evaluatingCards[j].CardValue) {
                    totalValue = totalValue+(int)evaluatingCards[i].CardValue;
                    otherCards.Add(evaluatingCards[j]);
                    counter++;
                }
                if (counter == 3){break;}
            }
            if (counter == 3){break;}
        }      

        // The four matched cards leave the sorted list, so its first card is the largest remaining
        // value and becomes the fifth card.
        if(counter == 3)
        {
          
        	for(int i=0;i<otherCards.Count;i++)
        	{
        		evaluatingCards.Remove(otherCards[i]);	
        	}
        	
        	// The kicker goes in front only when its value beats the quad's, and then highestCard
        	// reports the kicker: four 5s with a 9 give 9, 5, 5, 5, 5.
        	if((int)evaluatingCards[0].CardValue > (int)otherCards[0].CardValue)
        	{
        		otherCards.Insert(0,evaluatingCards[0]);	
        	}
        	else{
        		otherCards.Add(evaluatingCards[0]);	
        	}
        }

        // Without four equal values, the last pass leaves at most three cards in otherCards, so
        // this test fails.
        if(otherCards.Count == 5)
		{
            handDet.sumOfAvailableHands = totalValue;
            handDet.otherCards = otherCards;
            handDet.winningHand = "four of a kind";
            handDet.highestCard = (int)otherCards[0].CardValue;
            if(!dHandDetails.ContainsKey("FOUR_OF_A_KIND"))
            {
                dHandDetails.Add("FOUR_OF_A_KIND",handDet);
            }
            else
            {
                dHandDetails["FOUR_OF_A_KIND"] = handDet;
            }
			return true;
		}
        return false;
	}

	//checks for full house and return total sum
	public bool CheckFullHouse(List<Card> evaluatingCards)
	{
        // Highest value first, so the first three-card group found has the highest value present.
        evaluatingCards = SortEvaluatedCards(evaluatingCards);
    
		int counter=0;
		int totalValue=0;

        HandDetails handDet = new HandDetails();    // create new detail object to send for next
        List<Card> otherCards = new List<Card>();     // other card structure

        otherCards.Add(evaluatingCards[0]);

		for (int i = 0; i < evaluatingCards.Count; i++) {
            counter = 0;
            otherCards.Clear();
            otherCards.Add(evaluatingCards[i]);
            totalValue = (int)evaluatingCards[i].CardValue;
            for (int j = 0; j < evaluatingCards.Count; j++) {
                if (i!=j && evaluatingCards[i].CardValue == evaluatingCards[j].CardValue) {
                    totalValue = totalValue+(int)evaluatingCards[i].CardValue;
                    otherCards.Add(evaluatingCards[j]);
                    counter++;
                }
                if (counter == 2){break;}
            }
            if (counter == 2){break;}
        }

		// The three set cards are removed so the pair search cannot reuse them.
		if(counter == 2)
        {

        	for(int i=0;i<otherCards.Count;i++)
        	{
        		evaluatingCards.Remove(otherCards[i]);	
        	}


        	// Searches the rest for any value with one match, highest first; a second three-card
        	// group also qualifies and gives two of its cards.
        	List<Card> secondgroup=new List<Card>();
        	secondgroup.Add(evaluatingCards[0]);
        	int totalValueSub=0;
        	for (int i = 0; i < evaluatingCards.Count; i++) {
	            counter = 0;
	            secondgroup.Clear();
	            secondgroup.Add(evaluatingCards[i]);
	            totalValueSub = (int)evaluatingCards[i].CardValue;
	            for (int j = 0; j < evaluatingCards.Count; j++) {
	                if (i!=j && evaluatingCards[i].CardValue == evaluatingCards[j].CardValue) {
	                    totalValueSub = totalValueSub+(int)evaluatingCards[i].CardValue;
	                    secondgroup.Add(evaluatingCards[j]);
	                    counter++;
	                }
	                if (counter == 1){break;}
	            }
	            if (counter == 1){break;}
	        }

	        if(counter == 1)
	        {
                // The total now covers all five cards: three 8s and two 4s give 24 + 8 = 32.
                totalValue=totalValue+totalValueSub;
                // The pair goes ahead of the set only when its value is higher, so otherCards
                // starts with the higher-valued group.
                if ((int)secondgroup[0].CardValue > (int)otherCards[0].CardValue) {
	        		otherCards.Insert(0,secondgroup[0]);
                    otherCards.Insert(1,secondgroup[1]);
	        	}
	        	else{
	        		otherCards.Add(secondgroup[0]);	
                    otherCards.Add(secondgroup[1]); 
	        	}
	        }
        	
        }

		// A set without a pair leaves three cards here and no set leaves at most two, so only a
		// full five-card house passes.
		if(otherCards.Count == 5)
		{
            handDet.sumOfAvailableHands = totalValue;
            handDet.otherCards = otherCards;
            handDet.winningHand = "full house";
            handDet.highestCard = (int)otherCards[0].CardValue;
            if(!dHandDetails.ContainsKey("FULL_HOUSE"))
            {
                dHandDetails.Add("FULL_HOUSE",handDet);
            }
            else
            {
                dHandDetails["FULL_HOUSE"] = handDet;
            }
			return true;
		}
        return false;
	}

	//Check for 5 cards of the same suit and return total sum
	public bool CheckFlush(List<Card> evaluatingCards)
	{
        // Highest first, so the first card found of a suit with five or more cards is that suit's
        // top card, and the four partners collected after it are the next highest of that suit.
        evaluatingCards = SortEvaluatedCards(evaluatingCards);
   
		int counter=0;
		int totalValue = 0;

        HandDetails handDet = new HandDetails();    // create new detail object to send for next
        List<Card> otherCards = new List<Card>();     // other card structure

		for (int i = 0; i < evaluatingCards.Count; i++) {
            counter = 0;
            otherCards.Clear();
            otherCards.Add(evaluatingCards[i]);
            totalValue = (int)evaluatingCards[i].CardValue;
            for (int j = 0; j < evaluatingCards.Count; j++) {
                if (i!=j && evaluatingCards[i].CardSuit == evaluatingCards[j].CardSuit) {
                    totalValue = totalValue+(int)evaluatingCards[i].CardValue;
                    otherCards.Add(evaluatingCards[j]);
                    counter++;
                }
                if (counter == 4){break;}
            }
            if (counter == 4){break;}
        }

		// If no suit reaches five cards, the last pass leaves at most four in otherCards.
		if(otherCards.Count == 5)
		{
            handDet.sumOfAvailableHands = totalValue;
            handDet.otherCards = otherCards;
            handDet.winningHand = "flush";
            handDet.highestCard = (int)otherCards[0].CardValue;
            if(!dHandDetails.ContainsKey("FLUSH"))
            {
                dHandDetails.Add("FLUSH",handDet);
            }
            else
            {
                dHandDetails["FLUSH"] = handDet;
            }
			return true;
		}
        return false;
	}

	//Checks for 5 card straight and return total sum
	public bool CheckStraight(List<Card> evaluatingCards)
	{
		// Highest value first, so the first complete run found is the highest straight.
		evaluatingCards = SortEvaluatedCards(evaluatingCards);
 
		int counter=0;
		int totalValue=0;

        HandDetails handDet = new HandDetails();    // create new detail object to send for next
        List<Card> otherCards = new List<Card>();     // other card structure

        counter++;

    	Utils.SUIT CardSuit = evaluatingCards[0].CardSuit;
    	Utils.VALUE rankValue = evaluatingCards[0].CardValue;
        totalValue = totalValue + (int)rankValue;
        otherCards.Add(evaluatingCards[0]);
        // Same run scan as the straight flush, ignoring suit. A repeated value is passed over. A run
        // from value r totals 5r-10.
        for(int i=1;i < evaluatingCards.Count;i++)
        {
            if(evaluatingCards[i].CardValue == evaluatingCards[i-1].CardValue){continue;}
        	rankValue = (Utils.VALUE)((int)rankValue-1);
            totalValue = totalValue+(int)rankValue;
        	if(evaluatingCards[i].CardValue == rankValue)
        	{
                otherCards.Add(evaluatingCards[i]);
        		counter++;
                if(counter == 5)
                {
                    break;
                }
        	}
        	else{
                counter=1;
                // A gap restarts the run at the current card; for example, 9, 8, 8, 7, 6, 5 skips
                // the second 8 and completes 9 down to 5 with a total of 35.
                rankValue = evaluatingCards[i].CardValue;
                totalValue = (int)rankValue;
                otherCards.Clear();
                otherCards.Add(evaluatingCards[i]);
            }
        }

		if(counter == 5)
		{
            handDet.sumOfAvailableHands = totalValue;
            handDet.otherCards = otherCards;
            handDet.winningHand = "straight";
            handDet.highestCard = (int)otherCards[0].CardValue;
            if(!dHandDetails.ContainsKey("STRAIGHT"))
            {
                dHandDetails.Add("STRAIGHT",handDet);
            }
            else
            {
                dHandDetails["STRAIGHT"] = handDet;
            }
			return true;
		}

        return false;
	}


	//Checks for three cards with the same rank and total sum
	public bool CheckThreeOfAKind(List<Card> evaluatingCards)
	{
		// Highest value first, so the first three-card group found has the highest value present.
		evaluatingCards = SortEvaluatedCards(evaluatingCards);
   
		int counter=0;
		int totalValue=0;

        HandDetails handDet = new HandDetails();    // create new detail object to send for next
        List<Card> otherCards = new List<Card>();     // other card structure

        otherCards.Add(evaluatingCards[0]);

		for (int i = 0; i < evaluatingCards.Count; i++) {
            counter = 0;
            otherCards.Clear();
            otherCards.Add(evaluatingCards[i]);
            totalValue = (int)evaluatingCards[i].CardValue;
            for (int j = 0; j < evaluatingCards.Count; j++) {
                if (i!=j && evaluatingCards[i].CardValue == evaluatingCards[j].CardValue) {
                    totalValue = totalValue+(int)evaluatingCards[i].CardValue;
                    otherCards.Add(evaluatingCards[j]);
                    counter++;
                }
                if (counter == 2){break;}
            }
            if (counter == 2){break;}
        }      

        if(counter == 2)
        {
          
        	// With the set removed, the first two remaining cards are the two highest kickers, the
        	// first no lower than the second; at least two must remain.
        	for(int i=0;i<otherCards.Count;i++)
        	{
        		evaluatingCards.Remove(otherCards[i]);	
        	}
        	
        	// Kickers are placed around the set by value: three 7s with 9 and 3 give 9, 7, 7, 7,
        	// 3; with 9 and 8 they give 9, 8, 7, 7, 7; with 6 and 3 they give 7, 7, 7, 6, 3.
        	if((int)evaluatingCards[0].CardValue > (int)otherCards[0].CardValue)
        	{
        		if((int)evaluatingCards[1].CardValue > (int)otherCards[0].CardValue)
	        	{
	        		otherCards.Insert(0,evaluatingCards[1]);
	        	}
	        	else{
	        		otherCards.Add(evaluatingCards[1]);
	        	}
        		otherCards.Insert(0,evaluatingCards[0]);	
        	}
        	else{
        		otherCards.Add(evaluatingCards[0]);	
	        	otherCards.Add(evaluatingCards[1]);	
        	}
        }

		// No set leaves at most two cards in otherCards, so the count test fails.
		if(otherCards.Count == 5)
		{
            handDet.sumOfAvailableHands = totalValue;
            handDet.otherCards = otherCards;
            handDet.winningHand = "three of a kind";
            handDet.highestCard = (int)otherCards[0].CardValue;
            if(!dHandDetails.ContainsKey("THREE_OF_A_KIND"))
            {
                dHandDetails.Add("THREE_OF_A_KIND",handDet);
            }
            else
            {
                dHandDetails["THREE_OF_A_KIND"] = handDet;
            }
			return true;
		}
        return false;
	}


	//Check for two pairs and return total sum
	public bool CheckTwoPair(List<Card> evaluatingCards)
	{
        // Highest value first, so the first pair found is the highest value with a match; a
        // three-card group also counts here and gives two of its cards.
        evaluatingCards = SortEvaluatedCards(evaluatingCards);
       
		int counter=0;
		int totalValue=0;

        HandDetails handDet = new HandDetails();    // create new detail object to send for next
        List<Card> otherCards = new List<Card>();     // other card structure

		for (int i = 0; i < evaluatingCards.Count; i++) {
            counter = 0;
            otherCards.Clear();
            otherCards.Add(evaluatingCards[i]);
            totalValue = (int)evaluatingCards[i].CardValue;
            for (int j = 0; j < evaluatingCards.Count; j++) {
                if (i!=j && evaluatingCards[i].CardValue == evaluatingCards[j].CardValue) {
                    totalValue = totalValue+(int)evaluatingCards[i].CardValue;
                    otherCards.Add(evaluatingCards[j]);
                    counter++;
                }
                if (counter == 1){break;}
            }
            if (counter == 1){break;}
        }
        

		// The first pair's cards leave the list before the second search.
		if(counter == 1)
        {

        	for(int i=0;i<otherCards.Count;i++)
        	{
        		evaluatingCards.Remove(otherCards[i]);	
        	}


        	List<Card> secondgroup=new List<Card>();
        	secondgroup.Add(evaluatingCards[0]);
        	int totalValueSub=0;
        	for (int i = 0; i < evaluatingCards.Count; i++) {
	            counter = 0;
	            secondgroup.Clear();
	            secondgroup.Add(evaluatingCards[i]);
	            totalValueSub = (int)evaluatingCards[i].CardValue;
	            for (int j = 0; j < evaluatingCards.Count; j++) {
	                if (i!=j && evaluatingCards[i].CardValue == evaluatingCards[j].CardValue) {
	                    totalValueSub = totalValueSub+(int)evaluatingCards[i].CardValue;
	                    secondgroup.Add(evaluatingCards[j]);
	                    counter++;
	                }
	                if (counter == 1){break;}
	            }
	            if (counter == 1){break;}
	        }

	        // The total covers both pairs: 10s and 4s give 20 + 8 = 28.
	        if(counter == 1)
	        {
	        	totalValue=totalValue+totalValueSub;
	        	if ((int)secondgroup[0].CardValue > (int)otherCards[0].CardValue) {
	        		otherCards.Insert(0,secondgroup[0]);
                    otherCards.Insert(1,secondgroup[1]);
	        	}
	        	else{
	        		otherCards.Add(secondgroup[0]);	
                    otherCards.Add(secondgroup[1]);	
	        	}
                // Removing all four chosen cards clears the second pair; the first pair is already
                // gone, so those removals find nothing.
                for(int i=0;i<otherCards.Count;i++)
                {
                    evaluatingCards.Remove(otherCards[i]);  
                }

                // The remaining top card is the kicker and goes in front only when it beats the
                // first card: 10s and 4s with a 6 give 10, 10, 4, 4, 6.
                if((int)evaluatingCards[0].CardValue > (int)otherCards[0].CardValue)
                {
                    otherCards.Insert(0,evaluatingCards[0]);    
                }
                else{
                    otherCards.Add(evaluatingCards[0]); 
                }
	        }
        	
        }
   
		// A single pair leaves two cards in otherCards and no pair leaves one, so only two pairs
		// plus a kicker pass.
		if(otherCards.Count == 5)
		{
            handDet.sumOfAvailableHands = totalValue;
            handDet.otherCards = otherCards;
            handDet.winningHand = "two pair";
            handDet.highestCard = (int)otherCards[0].CardValue;
            if(!dHandDetails.ContainsKey("TWO_PAIR"))
            {
                dHandDetails.Add("TWO_PAIR",handDet);
            }
            else
            {
                dHandDetails["TWO_PAIR"] = handDet;
            }
			return true;
		}
        return false;
	}


	//Checks two cards with the same rank and return total sum
	public bool CheckOnePair(List<Card> evaluatingCards)
	{
       	evaluatingCards = SortEvaluatedCards(evaluatingCards);

		int counter=0;
		int totalValue=0;

        HandDetails handDet = new HandDetails();    // create new detail object to send for next
        List<Card> otherCards = new List<Card>();     // other card structure

		for (int i = 0; i < evaluatingCards.Count; i++) {
            counter = 0;
            otherCards.Clear();
            otherCards.Add(evaluatingCards[i]);
            totalValue = (int)evaluatingCards[i].CardValue;
            for (int j = 0; j < evaluatingCards.Count; j++) {
                if (i!=j && evaluatingCards[i].CardValue == evaluatingCards[j].CardValue) {
                    totalValue = totalValue+(int)evaluatingCards[i].CardValue;
                    otherCards.Add(evaluatingCards[j]);
                    counter++;
                }
                if (counter == 1){break;}
            }
            if (counter == 1){break;}
        }
        
		// With the pair removed, the three highest remaining cards become kickers, so at least
		// three must remain.
		if(counter == 1)
        {
        	for(int i=0;i<otherCards.Count;i++)
        	{
        		evaluatingCards.Remove(otherCards[i]);	
        	}
        	
        	// Only the top kicker may go ahead of the pair: a pair of 5s with 9, 7 and 3 left
        	// gives 9, 5, 5, 7, 3, and sumOfAvailableHands is 10.
        	if((int)evaluatingCards[0].CardValue > (int)otherCards[0].CardValue)
        	{
        		otherCards.Insert(0,evaluatingCards[0]);	
        	}
        	else{
        		otherCards.Add(evaluatingCards[0]);	
        	}
        	otherCards.Add(evaluatingCards[1]);	
        	otherCards.Add(evaluatingCards[2]);	
        }
   
		// No pair leaves a single card in otherCards.
		if(otherCards.Count == 5)
		{
            handDet.sumOfAvailableHands = totalValue;
            handDet.otherCards = otherCards;
            handDet.winningHand = "one pair";
            handDet.highestCard = (int)otherCards[0].CardValue;
            if(!dHandDetails.ContainsKey("ONE_PAIR"))
            {
                dHandDetails.Add("ONE_PAIR",handDet);
            }
            else
            {
                dHandDetails["ONE_PAIR"] = handDet;
            }
			return true;
		}
        return false;
	}


	//sort evaluated cards only for handevaluation
	private List<Card> SortEvaluatedCards(List<Card> evaluatingCards)
	{
		 // In-place exchange sort from highest value to lowest. It changes and returns the list it
		 // is given, and EvaluateHand passes each check a copy, so allCardSet keeps its ascending
		 // order.
		 for(int i=0; i< evaluatingCards.Count-1; i++)
		 {
		     for(int j=i+1; j< evaluatingCards.Count; j++)
		     {
		         if((int)evaluatingCards[i].CardValue < (int)evaluatingCards[j].CardValue)
		         {
	                 Card temp=evaluatingCards[i];
	                 evaluatingCards[i]=evaluatingCards[j];
	                 evaluatingCards[j]= temp;    
	             }
	          }
	      }       
	    return evaluatingCards;
	}

	//sort all card to combine with holecards and comminity cards
	public Card[] SortAllCard(Card[] allCardSet)
    {
    	// Same exchange sort, lowest value first, done on the array itself and returned;
    	// CombineHoleCardsWithCommunityCards relies on it for allCardSet.
    	for(int i=0; i<allCardSet.Length; i++)
		 {
		     for(int j=i+1; j< allCardSet.Length; j++)
		     {
		         if((int)allCardSet[i].CardValue > (int)allCardSet[j].CardValue)
		         {
	             Card temp=allCardSet[i];
	             allCardSet[i]=allCardSet[j];
	             allCardSet[j]= temp;    
	             }
	      }
	    }     
	    return allCardSet;
    }
}
