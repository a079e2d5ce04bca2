using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records tournaments as replays and lists them.
/// </summary>
public class VideoRecorder : MonoBehaviour
{
    public static VideoRecorder instance;

    public class ReplayStruct
    {
        public bool isTournament;
        public int chipsWon;
        public string matchName;
    }

    public ReplayStruct replayStruct;
    public List<ReplayStruct> allReplayStruct = new List<ReplayStruct>();
    public MobileVideoPlayer videoPlayer;

    void Awake()
    {
        instance = this;
    }

    public void StartRecording()
    {
        throw new System.NotImplementedException("issue 7");
    }

    public void StopRecording()
    {
        throw new System.NotImplementedException("issue 7");
    }

    public List<string> GetAllVideosPath()
    {
        throw new System.NotImplementedException("issue 7");
    }
}
