/*
 * Centres one of three main-menu items in a horizontal scroll view. Clicking an item that is not
 * current makes it current and starts the snap, which Update drives each frame; clicking the
 * current item opens its mode. SnapScroller eases the content's x toward that item's xOffsets
 * entry and scales the items until the content is close.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollerSnap : MonoBehaviour {
    public bool scrollToTargetPosition;
    public int currentItemIndex;
    public Transform scrollContent;
    public GameObject[] allItems;
    /// <summary>
    /// Target content x for each item index.
    /// </summary>
    public float[] xOffsets;

    void Update() {
        if (scrollToTargetPosition) {
            SnapScroller();
        }
    }

    public void ScrollerButtonClicked(string buttonName) {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        switch (buttonName) {
            case "TournamentTransform": {
                    if (currentItemIndex != 0) {
                        currentItemIndex = 0;
                        scrollToTargetPosition = true;
                    } else {
                        UIManager.Instance.tournamentTime.gameObject.SetActive(true);
                        GameStateManager.instance.isTournament = true;
                        TournamentManager._instance.OpenTournamentPanel();
                        Debug.Log("Go to tournament");
                    }
                }
                break;
            case "PlayButtonTransform": {
                    if (currentItemIndex != 1) {
                        currentItemIndex = 1;
                        scrollToTargetPosition = true;
                    } else {
                        UIManager.Instance.buyinPanel.SetActive(true);
                    }
                }
                break;
            case "PokerWarTransform": {
                    if (currentItemIndex != 2) {
                        currentItemIndex = 2;
                        scrollToTargetPosition = true;
                    } else {
                        Debug.Log("Go to poker war");
                    }
                }
                break;

        }
    }

    public void SnapScroller() {
        for (int i = 0; i < allItems.Length; i++) {
            if (i == currentItemIndex) {
                // A Lerp with deltaTime times 20 covers a fixed share of the gap each frame: at 60
                // fps, about a third of the way toward 0.9 for the current item and 0.5 for the
                // others.
                allItems[i].GetComponent<RectTransform>().localScale = Vector3.Lerp(allItems[i].GetComponent<RectTransform>().localScale, new Vector3(0.9f, 0.9f, 1f), Time.deltaTime * 20f);
            } else {
                allItems[i].GetComponent<RectTransform>().localScale = Vector3.Lerp(allItems[i].GetComponent<RectTransform>().localScale, new Vector3(0.5f, 0.5f, 1f), Time.deltaTime * 20f);
            }
        }

        // At 60 fps t is about 0.17, so from 300 units away the first frame moves about 50. Lerp
        // clamps t at 1, so below 10 fps the content jumps straight to the target.
        float newX = Mathf.Lerp(scrollContent.GetComponent<RectTransform>().anchoredPosition.x, xOffsets[currentItemIndex], Time.deltaTime * 10f);

        // Within 5 units the snap ends, and StopMovement clears the ScrollRect's velocity so
        // inertia does not pull the content away. The assignment below still applies this frame's
        // x.
        if (Mathf.Abs(xOffsets[currentItemIndex] - newX) < 5f) {
            scrollToTargetPosition = false;
            GetComponent<ScrollRect>().StopMovement();
        }

        scrollContent.GetComponent<RectTransform>().anchoredPosition = new Vector3(newX, 0f, 0f);
    }
}
