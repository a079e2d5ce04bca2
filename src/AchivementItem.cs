/*
 * Holds the inspector references and data for one achievement row: star images, views for
 * in-progress and completed states, a progress slider, text fields, and arrays of slider targets
 * and rewards. It has no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchivementItem : MonoBehaviour {

    public Image star1;
    public Image star2;
    public Image star3;

    public GameObject beforeComplete;
    public GameObject complete;

    public Slider progressBar;

    public AchivementManager.AchivementType achivementType;

    // value of star
    public int star;

    public int value;

    public Text description;
    public Text progressText;
    public Text rewardsText;

    public string desriptionFirstPart;
    public string descriptionLastPart;

    public int[] targetSliderValue = { 5, 10000, 100000 };
    public int[] rewards = { 500, 1000, 3000 };
}
