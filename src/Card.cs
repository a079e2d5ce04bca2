/*
 * Shows one playing card in the UI. After CardSuit and CardValue are assigned, SetCardProperty
 * caches the card's Image, halves its scale, recentres it and draws the suit sprite, text colour
 * and value text. FlipCard either snaps to the back face at once or plays a flip sound and starts
 * AnimateCard, which turns the card and swaps in the front face halfway.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[System.Serializable]
public class Card : MonoBehaviour {
	public Utils.VALUE CardValue = Utils.VALUE.TWO;
	public Sprite[] AllCardSuitsImage;
	public Image cardBackground;
	public Image cardSuit;
	public Sprite cardBackImage,cardFrontImage;
	public Text[] cardValueText;
	public Utils.SUIT CardSuit;
	public bool isShown;
	/// <summary>
	/// Set only by SetCardProperty, which must run before FlipCard or ShowCard use it.
	/// </summary>
	private Image mainImage;
	
	//Sets up card suit and value
	public void SetCardProperty(){
		mainImage=GetComponent<Image>();
		this.transform.localScale=new Vector3(.5f,.5f,1f);
		this.transform.localPosition=new Vector3(0f,0f,0f);
		SetSuit();
		SetValue();
	}

	private void SetSuit(){
		// AllCardSuitsImage needs four sprites ordered clubs, diamonds, hearts, spades; diamonds
		// and hearts get red value text, the other two black.
		switch(CardSuit){
			case Utils.SUIT.CLUBS:
				cardSuit.sprite=AllCardSuitsImage[0];
				cardValueText[0].color=Color.black;
			break;
			case Utils.SUIT.DIAMONDS:
				cardSuit.sprite=AllCardSuitsImage[1];
				cardValueText[0].color=new Color(0.7374f, 0f, 0f);
			break;
			case Utils.SUIT.HEARTS:
				cardSuit.sprite=AllCardSuitsImage[2];
				cardValueText[0].color=new Color(0.7374f, 0f, 0f);
			break;
			case Utils.SUIT.SPADES:
				cardSuit.sprite=AllCardSuitsImage[3];
				cardValueText[0].color=Color.black;
			break;
		}
	}
	private void SetValue(){
		switch(CardValue){
			case Utils.VALUE.TWO:
			case Utils.VALUE.THREE:
			case Utils.VALUE.FOUR:
			case Utils.VALUE.FIVE:
			case Utils.VALUE.SIX:
			case Utils.VALUE.SEVEN:
			case Utils.VALUE.EIGHT:
			case Utils.VALUE.NINE:
			case Utils.VALUE.TEN:
			// The number shown is the enum's integer value, so each of these members displays
			// correctly only while its integer equals its face.
			cardValueText[0].text=((int)CardValue).ToString();
			break;
			case Utils.VALUE.JACK:
			cardValueText[0].text="J";
			break;
			case Utils.VALUE.QUEEN:
			cardValueText[0].text="Q";
			break;
			case Utils.VALUE.KING:
			cardValueText[0].text="K";
			break;
			case Utils.VALUE.ACE:
			cardValueText[0].text="A";
			break;
		}
	}

	//when flip the card as 'true' value
	public void FlipCard(bool show){
		if(show){
			SoundManager._instance.PlayButtonSound(SoundManager.SoundType.CardFlip);
			StartCoroutine(AnimateCard());
		}else{
			isShown=false;
			mainImage.enabled=true;
			cardBackground.sprite=cardBackImage;
			cardSuit.gameObject.SetActive(false);
			cardValueText[0].gameObject.SetActive(false);
		}
	}

	//card flip animation
	public IEnumerator AnimateCard(){
        bool isCardShown = false;
        transform.localRotation = Quaternion.Euler (0, 1f, 0);
        // Each frame turns part of the remaining way toward 180 degrees from a 1-degree start;
        // ShowCard runs once when the angle passes 90, and the loop ends near 180, snapping the
        // angle exactly.
        while (true) {
        	transform.localRotation = Quaternion.Lerp (transform.localRotation, Quaternion.Euler (0, 180f, 0), .3f);

        	if (!isCardShown) {
                if (transform.localRotation.eulerAngles.y >= 90f) {
                    isCardShown = true;
                    ShowCard();
                }
            }
        	if (Mathf.Approximately (transform.localRotation.eulerAngles.y, 180f)) {
				transform.localRotation = Quaternion.Euler (0, 180f, 0);
              break;
            }
            yield return null;
        }
	}

	//set the properties when card flipping
	public void ShowCard()
	{
		isShown=true;
		mainImage.enabled=true;
		cardBackground.sprite=cardFrontImage;
		cardSuit.gameObject.SetActive(true);
		cardValueText[0].gameObject.SetActive(true);	
	}
}
