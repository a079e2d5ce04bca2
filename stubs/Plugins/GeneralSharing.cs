// Stand-in for the device's share sheet plug-in: it shows what would be shared.
using System;
using UnityEngine;

public class GeneralSharing : MonoBehaviour
{
    public static GeneralSharing _instance;

    void Awake()
    {
        _instance = this;
    }

    public void OnShareSimpleText(string title, string text)
    {
        Console.WriteLine("Share: " + title + " - " + text);
    }
}
