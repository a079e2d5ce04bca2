/*
 * One replay list row; Play opens the video player on the file path the list assigned to it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReplayContent : MonoBehaviour {
    public Text txtMatchName;
    public Text txtMatchDate;
    public Text txtChipsWon;

    public string replayPath;

    public void Play() {
        VideoRecorder.instance.videoPlayer.StartVideo(replayPath);
    }
}
