// The start's settings, given as key=value arguments.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Parse builds an instance from the start's arguments and Apply copies its values into the
    /// static fields the game reads, so Apply has to run before a LogInManager is created.
    /// </summary>
    public class Settings
    {
        public string server = "http://127.0.0.1:8080/";
        public string photon = "127.0.0.1:5055";
        public string prefs = "PlayerPrefs.txt";
        public float speed = 1f;
        public string log;
        public string image;
        public string replays = "Replays";

        public static Settings Parse(string[] args)
        {
            Settings settings = new Settings();
            foreach (string arg in args)
            {
                int split = arg.IndexOf('=');
                string value = arg.Substring(split + 1);
                // An argument is split at its first '=', so "speed=1.5" gives the key "speed" and
                // the value "1.5"; an argument with no '=' uses its whole text as both key and
                // value.
                switch (split < 0 ? arg : arg.Substring(0, split))
                {
                    case "server": settings.server = value.EndsWith("/") ? value : value + "/"; break;
                    case "photon": settings.photon = value; break;
                    case "prefs": settings.prefs = value; break;
                    // With the invariant culture, "1.5" parses the same in every locale; text that
                    // is not a number throws FormatException.
                    case "speed": settings.speed = float.Parse(value, CultureInfo.InvariantCulture); break;
                    case "log": settings.log = value; break;
                    case "image": settings.image = value; break;
                    case "replays": settings.replays = value; break;
                    default: throw new ArgumentException("Unknown setting: " + arg);
                }
            }
            return settings;
        }

        public void Apply()
        {
            // LogInManager builds its sign-up and log-in addresses from this value when an
            // instance is created.
            LogInManager.serverPath = server;
            PlayerPrefs.path = prefs;
            ImageVideoContactPicker.AndroidPicker.imagePath = image;
            ScreenRecorder.folder = replays;
            PhotonNetwork.PhotonServerSettings.ServerAddress = photon.Split(':')[0];
            PhotonNetwork.PhotonServerSettings.ServerPort = int.Parse(photon.Split(':')[1]);
            if (log != null)
            {
                // With AutoFlush on, each error line reaches the log file as soon as it is
                // written.
                Console.SetError(new StreamWriter(log) { AutoFlush = true });
            }
        }
    }
}
