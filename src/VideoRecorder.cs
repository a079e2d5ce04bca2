using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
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
        ScreenRecorder.StartRecording();
    }

    /// <summary>
    /// Ends the recording and keeps the replay's details beside its video, in the form
    /// WriteData.GetVideoDetails reads: "matchName_date_chipsWon". A tournament discarded after
    /// its prep time was never recorded, so it leaves no replay.
    /// </summary>
    public void StopRecording()
    {
        string path = ScreenRecorder.StopRecording();
        if (path != null)
        {
            string date = DateTime.Now.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
            File.WriteAllText(Path.ChangeExtension(path, ".txt"), replayStruct.matchName + "_" + date + "_" + replayStruct.chipsWon);
        }
    }

    public List<string> GetAllVideosPath()
    {
        return ScreenRecorder.GetRecordings();
    }
}
