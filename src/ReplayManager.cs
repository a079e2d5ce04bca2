/*
 * Builds the replay list. Showing it creates one ReplayContent row per recorded video path under
 * replayHolder, and hiding it destroys every row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReplayManager : MonoBehaviour {
    GameObject replayContent;

    public Transform replayHolder;
    public Text searchingText;

    private void Start() {
        // The prefab is loaded once, from a Resources entry named ReplayContent.
        replayContent = Resources.Load<GameObject>("ReplayContent");
    }

    public void HideReplayPanel() {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        UIManager.Instance.HidePage("ReplaysPanel");
        // Destroy takes effect at the end of the frame, so children can be removed while the
        // transform is being iterated.
        foreach (Transform item in replayHolder) {
            Destroy(item.gameObject);
        }
    }

    public void ShowAllVideo() {
        SoundManager._instance.PlayButtonSound(SoundManager.SoundType.DefaultSound);
        UIManager.Instance.ShowPage("ReplaysPanel");
        searchingText.text = "Searching...";
        searchingText.gameObject.SetActive(true);
        List<string> allVideos = VideoRecorder.instance.GetAllVideosPath();
        Debug.Log("All Video Path Count : " + allVideos.Count);
        if (allVideos.Count != 0) {
            for (int i = 0; i < allVideos.Count; i++) {
                ReplayContent rc = Instantiate(replayContent).GetComponent<ReplayContent>();
                rc.transform.SetParent(replayHolder, false);
                rc.replayPath = allVideos[i];
                // Details are split on '_' and need at least three parts: "Final_Today_500" gives
                // name Final, date Today and chips 500. Fewer parts throw.
                string videoDetails = WriteData.GetVideoDetails(allVideos[i]);
                rc.txtMatchName.text = videoDetails.Split('_')[0];
                rc.txtMatchDate.text = "Date : " + videoDetails.Split('_')[1];
                rc.txtChipsWon.text = "Chips Won : " + videoDetails.Split('_')[2];
            }
            searchingText.gameObject.SetActive(false);
        } else {
            searchingText.text = "No replay found.";
        }
    }
}
