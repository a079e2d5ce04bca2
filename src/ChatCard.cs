/*
 * Holds the suit image and rank text that ChatCardManager fills in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatCard : MonoBehaviour {
    public Image suit;
    public Text value;
}
