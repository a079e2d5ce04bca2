using UnityEngine;
using System;

public class DeckOfCards : Card {

	const int NUMBER_OF_CARDS=52;
    public Card[] deck; 					//hold the decks card

    public DeckOfCards(){
		deck = new Card[NUMBER_OF_CARDS];
	}

    //return the deck card to use multiple player class
    public Card[] getDeck{
        get{
            return deck;
        }
    }
    //set up the all deck cards
	public void SetUpDeck(GameObject emptyCardPrefab) {
		// Cards are filled suit by suit and value by value. The product of the two enum sizes must
		// not exceed 52, or the array index overruns.
		int index=0;
		//foreach suit value create entire deck to each suit
		foreach (Utils.SUIT suit in Enum.GetValues(typeof(Utils.SUIT))) {
			//foreach card value create entire deck to each card
			foreach (Utils.VALUE value in Enum.GetValues(typeof (Utils.VALUE))) {
				GameObject cardObj=Instantiate(emptyCardPrefab);
				Card cardProterty=cardObj.GetComponent<Card>();
				cardProterty.CardSuit=suit;
				cardProterty.CardValue=value;
				deck[index]=cardProterty;
				index++;
			}
		}
	}

	//Shuffle the deck
	public void ShuffleCards(){
		System.Random rng = new System.Random();
        // Each of the 20000 passes swaps every position with a random position anywhere in the
        // deck.
        for (int i = 0; i < 20000; i++) {
            for (int j = 0; j < NUMBER_OF_CARDS; j++) {
            	int randomIndex = rng.Next(NUMBER_OF_CARDS);
                Card temp = deck[j];
                deck[j] = deck[randomIndex];
                deck[randomIndex] =temp;
            }
        }
	} 
}
