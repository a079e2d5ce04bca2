// Stand-in for the device's video player plug-in: it reports which file plays.
using System;
using UnityEngine;

public class MobileVideoPlayer : MonoBehaviour
{
    public void StartVideo(string path)
    {
        Console.WriteLine("Playing video: " + path);
    }
}
