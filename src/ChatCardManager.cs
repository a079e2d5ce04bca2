/*
 * Fills one chat card slot with a suit icon and a rank label. allSuitImage must hold clubs,
 * diamonds, hearts and spades sprites in that order; diamonds and hearts get a dark red label and
 * the other two suits black.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatCardManager : MonoBehaviour {
    public List<ChatCard> allChatCard = new List<ChatCard>();
    public List<Sprite> allSuitImage = new List<Sprite>();


    /// <summary>
    /// index selects a slot in allChatCard and must be in range. A suit or rank not listed here
    /// leaves that part of the card unchanged.
    /// </summary>
    public void SetChatCard(int index, Utils.SUIT suit, Utils.VALUE value) {
        switch (suit) {
            case Utils.SUIT.CLUBS: {
                allChatCard[index].suit.sprite = allSuitImage[0];
                allChatCard[index].value.color = Color.black;
            }
            break;
            case Utils.SUIT.DIAMONDS: {
                allChatCard[index].suit.sprite = allSuitImage[1];
                allChatCard[index].value.color = new Color(0.7374f, 0f, 0f);
            }
            break;
            case Utils.SUIT.HEARTS: {
                allChatCard[index].suit.sprite = allSuitImage[2];
                allChatCard[index].value.color = new Color(0.7374f, 0f, 0f);
            }
            break;
            case Utils.SUIT.SPADES: {
                allChatCard[index].suit.sprite = allSuitImage[3];
                allChatCard[index].value.color = Color.black;
            }
            break;
        }

        switch (value) {
            case Utils.VALUE.TWO:
            case Utils.VALUE.THREE:
            case Utils.VALUE.FOUR:
            case Utils.VALUE.FIVE:
            case Utils.VALUE.SIX:
            case Utils.VALUE.SEVEN:
            case Utils.VALUE.EIGHT:
            case Utils.VALUE.NINE:
            case Utils.VALUE.TEN:
                // Shows the enum's underlying integer, so the label matches the rank only when TWO
                // to TEN are numbered 2 to 10.
                allChatCard[index].value.text = ((int)value).ToString();
                break;
            case Utils.VALUE.JACK:
                allChatCard[index].value.text = "J";
                break;
            case Utils.VALUE.QUEEN:
                allChatCard[index].value.text = "Q";
                break;
            case Utils.VALUE.KING:
                allChatCard[index].value.text = "K";
                break;
            case Utils.VALUE.ACE:
                allChatCard[index].value.text = "A";
                break;
        }
    }
}
