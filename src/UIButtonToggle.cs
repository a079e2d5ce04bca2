/*
 * Two-state sprite button for the music and sound settings. It finds out which one it is by
 * comparing itself with UIManager's musicButton and soundButton and reads its starting state from
 * SoundManager. On click it flips, saves the state to PlayerPrefs and applies the change.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonToggle : MonoBehaviour {
    public Image buttonSourceGraphics;
    public Sprite[] toggleSprites;

    public bool isActive;

    /// <summary>
    /// UIManager.Instance and SoundManager._instance must be set before this Awake runs; a toggle
    /// that is neither button keeps its inspector isActive.
    /// </summary>
    private void Awake() {
        buttonSourceGraphics = GetComponent<Image>();
        if (UIManager.Instance.musicButton == this) {
            isActive = SoundManager._instance.isMusicEnabled;
        } else if (UIManager.Instance.soundButton == this) {
            isActive = SoundManager._instance.isSoundEnabled;
        }
        // toggleSprites[0] shows the on state and toggleSprites[1] the off state.
        buttonSourceGraphics.sprite = isActive ? toggleSprites[0] : toggleSprites[1];
    }

    public void OnToggleButtonClicked() {

        isActive = !isActive;

        buttonSourceGraphics.sprite = isActive ? toggleSprites[0] : toggleSprites[1];

        if (UIManager.Instance.musicButton == this) {
            if (isActive) {
                // Stores 0 when the toggle is turned on and 1 when it is turned off.
                PlayerPrefs.SetInt("IsMusicEnabled", 0);
                SoundManager._instance.backGroundAudioSource.Play();
            } else {
                PlayerPrefs.SetInt("IsMusicEnabled", 1);
                SoundManager._instance.backGroundAudioSource.Stop();
            }

        } else if (UIManager.Instance.soundButton == this) {
            if (isActive) {
                PlayerPrefs.SetInt("IsSoundEnabled", 0);
            } else {
                PlayerPrefs.SetInt("IsSoundEnabled", 1);
            }
            SoundManager._instance.isSoundEnabled = isActive;
        }
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
    }

}
