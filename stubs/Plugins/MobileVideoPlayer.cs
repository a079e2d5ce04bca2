// Stand-in for the device's video player plug-in.
using System;
using UnityEngine;

public class MobileVideoPlayer : MonoBehaviour
{
    public void StartVideo(string path)
    {
        throw new NotImplementedException("issue 7");
    }
}
