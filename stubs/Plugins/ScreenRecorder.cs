// Stand-in for the device's screen recorder plug-in: nothing is drawn here, so a recording is a
// blank placeholder video file, kept in the recordings folder that the start's setting names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public static class ScreenRecorder
{
    // Stand-in only: the folder of the recordings.
    public static string folder = "Replays";

    static bool recording;

    public static void StartRecording()
    {
        recording = true;
    }

    // Ends the recording and returns the path of its video file; null when none was started.
    public static string StopRecording()
    {
        if (!recording)
        {
            return null;
        }
        recording = false;
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, "Replay" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + ".mp4");
        File.WriteAllBytes(path, new byte[0]);
        return path;
    }

    // The video files of every recording kept, oldest first.
    public static List<string> GetRecordings()
    {
        List<string> paths = new List<string>();
        if (Directory.Exists(folder))
        {
            paths.AddRange(Directory.GetFiles(folder, "*.mp4"));
            paths.Sort(StringComparer.Ordinal);
        }
        return paths;
    }
}
