/*
 * Shows a chip pack's chip count and dollar price, both set in the inspector, once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class InAppItem : MonoBehaviour {
    public Text chipText;
    public Text priceText;

    public string sku;
    public int chips = 10;
    public float price = 0.99f;

    void Start() {
        chipText.text = chips.ToString();
        priceText.text = "$" + price;
    }
}
