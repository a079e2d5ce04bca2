// Runs the start's scenes in the test process, frame by frame on the engine clock.
// Game.Load(server, photon, prefs, image) starts the game up to GameScene's login screen (Launch:
// the first scene only); Do(command) is a typed command; Until/Frames step the frames.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    public static string folder;

    // Starts the game as a player would, up to the login screen of GameScene.
    public static void Load(string server = "http://127.0.0.1:1/", string prefs = null, string photon = "127.0.0.1:1", string image = null)
    {
        Launch(server, prefs, photon, image);
        Until(() => CardManager.Instance != null && CardManager.Instance.GetComponent<DeckOfCards>().deck[51] != null);
        Frames(1);
    }

    // Loads the first scene (the preloader) only.
    public static void Launch(string server = "http://127.0.0.1:1/", string prefs = null, string photon = "127.0.0.1:1", string image = null)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        PhotonNetwork.Disconnect();
        Engine.Reset();
        folder = Directory.CreateTempSubdirectory("poker").FullName;
        Settings settings = Settings.Parse(new[] { "server=" + server, "photon=" + photon, "log=" + Path.Combine(folder, "game.log") });
        settings.prefs = prefs ?? Path.Combine(folder, "prefs.txt");
        settings.image = image;
        settings.Apply();
        Scenes.Register();
        Engine.LoadScene(0);
    }

    public static void Frames(int count, float deltaTime = 0.05f)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step(deltaTime);
        }
    }

    // Steps frames, pause real milliseconds apart, until the condition holds; fails after the given real seconds.
    public static void Until(Func<bool> condition, float seconds = 10f, float deltaTime = 0.05f, int pause = 1)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting");
            Engine.Step(deltaTime);
            System.Threading.Thread.Sleep(pause);
        }
    }

    public static string Do(string command)
    {
        return Commands.Run(command);
    }

    public static T Find<T>(string path)
    {
        return Commands.Find(path)[0].GetComponent<T>();
    }

    public static string Text(string path)
    {
        return Find<UnityEngine.UI.Text>(path).text;
    }

    // Fills the sign-up form and sends it; steps until the login screen is gone or an alert shows.
    public static void SignUp(string name, string email, string password, string again = null)
    {
        Do("click SignUpLink");
        Do("type SignUpPanel/UserName " + name);
        Do("type SignUpPanel/Email " + email);
        Do("type SignUpPanel/Password " + password);
        Do("type SignUpPanel/ConfirmPassword " + (again ?? password));
        Send("click SignUpButton");
    }

    public static void LogIn(string email, string password)
    {
        Do("type LogInPanel/Email " + email);
        Do("type LogInPanel/Password " + password);
        Send("click LogInButton");
    }

    static void Send(string click)
    {
        Assert.StartsWith("clicked", Do(click));
        Until(() => !UIManager.Instance.loginPanel.activeSelf || AlertManager._instance.alertPanel.activeSelf);
        Frames(2);
    }
}
