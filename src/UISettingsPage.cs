/*
 * Runs a tabbed settings page: opening it always shows the first tab, and each tab button shows
 * its own panel and hides the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettingsPage : MonoBehaviour {

    public int tabNumber;

    public GameObject[] allPanels;
    public GameObject[] allButtons;

    void OnEnable()
    {
        ActivatePanel(0);
    }

    public void ActivatePanel(int id)
    {
        // The click sound plays only when the tab actually changes.
        if (tabNumber != id)
        {
            SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        }

        tabNumber = id;

        for (int i = 0; i < allPanels.Length; i++ )
        {
            if (i == tabNumber)
            {
                allPanels[i].SetActive(true);
                ChangeTabButtonStatus(i, true);
            }
            else
            {
                allPanels[i].SetActive(false);
                ChangeTabButtonStatus(i, false);
            }
        }
    }

    /// <summary>
    /// Each tab button needs children named Active and Deactive, and allButtons must be at least as
    /// long as allPanels.
    /// </summary>
    public void ChangeTabButtonStatus(int index, bool isActive)
    {
        allButtons[index].transform.Find("Active").gameObject.SetActive(isActive);
        allButtons[index].transform.Find("Deactive").gameObject.SetActive(!isActive);
    }

    public void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }
}
