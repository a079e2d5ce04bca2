// Runs the start's scenes in the test process, frame by frame on the engine clock.
using System;
using System.Diagnostics;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    public static string folder;

    // Starts the game as a player would, up to the login screen of GameScene.
    public static void Load(string server = "http://127.0.0.1:1/", string prefs = null)
    {
        Engine.Reset();
        folder = Directory.CreateTempSubdirectory("poker").FullName;
        Settings settings = Settings.Parse(new[] { "server=" + server, "log=" + Path.Combine(folder, "game.log") });
        settings.prefs = prefs ?? Path.Combine(folder, "prefs.txt");
        settings.Apply();
        Scenes.Register();
        Engine.LoadScene(0);
        Until(() => CardManager.Instance != null && CardManager.Instance.GetComponent<DeckOfCards>().deck[51] != null);
        Frames(1);
    }

    public static void Frames(int count, float deltaTime = 0.05f)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step(deltaTime);
        }
    }

    // Steps frames until the condition holds; fails after the given real seconds.
    public static void Until(Func<bool> condition, float seconds = 10f, float deltaTime = 0.05f)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting");
            Engine.Step(deltaTime);
            System.Threading.Thread.Sleep(1);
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
}
