// Stand-in for the Unity engine's platform services: Debug (to standard error, which the start
// may send to a file), PlayerPrefs (kept in a file), Application, Screen, and WWW/WWWForm, which
// make real HTTP requests (or read a file) without blocking the frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public class Logger
    {
        public bool logEnabled = true;
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception);
        }

        static void Write(LogType type, object message)
        {
            if (unityLogger.logEnabled)
            {
                string text = message == null ? "Null" : message.ToString();
                Console.Error.WriteLine(type + ": " + text);
                Application.Report(text, type);
            }
        }
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static bool runInBackground;
        public static event LogCallback logMessageReceived;

        public static NetworkReachability internetReachability
        {
            // Always reports a local network here, whereas Unity reports the device's actual
            // reachability, including NotReachable.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        // No browser here: the address is printed for the player.
        public static void OpenURL(string url)
        {
            Console.WriteLine("Open URL: " + url);
        }

        internal static void Report(string text, LogType type)
        {
            if (logMessageReceived != null)
            {
                logMessageReceived(text, string.Empty, type);
            }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// These are plain fields with fixed starting values. In Unity, width and height are
        /// read-only and give the actual screen or window size.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
        public static int sleepTimeout;
    }

    // Saved to the file at path (a setting of the start) on every change.
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.txt";
        static Dictionary<string, string> values;
        static string loadedFrom;

        static Dictionary<string, string> Values()
        {
            if (values == null || loadedFrom != path)
            {
                values = new Dictionary<string, string>();
                loadedFrom = path;
                if (File.Exists(path))
                {
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0)
                        {
                            values[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
            }
            return values;
        }

        public static bool HasKey(string key)
        {
            return Values().ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            return Values().TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values()[key] = value.ToString();
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values)
            {
                lines.Add(pair.Key + "\t" + pair.Value);
            }
            File.WriteAllLines(path, lines);
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }
    }

    // A GET (or a POST of the form's fields) to an http address, or the bytes of a local file.
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<KeyValuePair<byte[], string>> request;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            request = Fetch(url, form);
        }

        static async Task<KeyValuePair<byte[], string>> Fetch(string url, WWWForm form)
        {
            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    return new KeyValuePair<byte[], string>(await File.ReadAllBytesAsync(url.StartsWith("file://") ? url.Substring(7) : url), null);
                }
                HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                return new KeyValuePair<byte[], string>(body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e)
            {
                return new KeyValuePair<byte[], string>(new byte[0], e.Message);
            }
        }

        public bool isDone
        {
            get { return request.IsCompleted; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string error
        {
            get { return isDone ? request.Result.Value : null; }
        }

        public byte[] bytes
        {
            get { return isDone ? request.Result.Key : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Texture2D texture
        {
            get { return Texture2D.FromBytes(bytes); }
        }
    }
}
