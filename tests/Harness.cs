// Servers: the game server and the room server on free loopback ports (settings web, photon;
// Post(endpoint, "key=value"...) answers the server's JSON); killed on Dispose.
// Player: the start run as its own process; Do(command) gives its line, Show() the shown lines,
// WaitFor(line) shows until that line is there; SignUp/LogIn fill the login screen; its recordings
// go to its own replays folder. Killed on Dispose.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Xunit;

/// <summary>
/// Starts the game server and the Photon room server as separate dotnet processes and runs the
/// game's start the same way, talking to each over its standard streams. Servers picks a free
/// loopback port for each server and waits for that server's ready line. Player passes both
/// servers' addresses to the start, gathers the start's printed lines in a queue on a background
/// reader, and matches them to the commands written to its input. Any failure while constructing
/// either object kills the processes already started before the exception rises.
/// </summary>
public class Servers : IDisposable
{
    public readonly string web, photon;
    readonly List<Process> running = new List<Process>();
    readonly HttpClient http = new HttpClient();

    public const int chips = 10000;   // a new account's chips

    public Servers()
    {
        try
        {
            web = "http://127.0.0.1:" + Run("stubs/GameServer", "Game server listening on ", "--chips " + chips) + "/";
            photon = "127.0.0.1:" + Run("stubs/PhotonServer", "Photon room server listening on ", "");
        }
        catch
        {
            // The constructor is failing, so no caller will get an object to dispose; this kills
            // the first server if the second one did not start.
            Dispose();
            throw;
        }
    }

    public string Post(string endpoint, params string[] fields)
    {
        // Each field is split at its first '=', so "note=a=b" posts note with the value "a=b"; a
        // field with no '=' uses the whole text as both key and value.
        var form = new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Split('=')[0], f.Substring(f.IndexOf('=') + 1))));
        return http.PostAsync(web + endpoint, form).Result.Content.ReadAsStringAsync().Result;
    }

    // The server built with the tests: its own bin folder, same configuration.
    public static string Dll(string project)
    {
        DirectoryInfo bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));
        // The tests' bin folder ends in configuration and target folders; four parents up is the
        // folder holding the projects, and the same two folder names are reused under the server
        // project's bin.
        return Path.Combine(bin.Parent.Parent.Parent.Parent.FullName, project, "bin", bin.Parent.Name, bin.Name, Path.GetFileName(project) + ".dll");
    }

    // Starts a server on a free port.
    int Run(string project, string ready, string args)
    {
        // A port found free can be taken before the server binds it, so a failed start retries on
        // a new port; the fourth failure (attempt 3) fails the test.
        for (int attempt = 0; ; attempt++)
        {
            int port = FreePort();
            Process server = Spawn(Dll(project), "--port " + port + " " + args);
            // Added before the ready check, so Dispose also kills a server that never printed its
            // ready line.
            running.Add(server);
            var line = server.StandardOutput.ReadLineAsync();
            if (line.Wait(20000) && line.Result != null && line.Result.StartsWith(ready))
            {
                // Draining the rest of the output keeps the redirected pipe from filling up and
                // stalling the server.
                _ = server.StandardOutput.ReadToEndAsync();
                return port;
            }
            Assert.True(attempt < 3, project + " did not start: " + line.Result);
        }
    }

    public static int FreePort()
    {
        // Port 0 lets the system choose a free port; the listener is stopped so the server can
        // bind to that port.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static Process Spawn(string dll, string args)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        Process process = Process.Start(start);
        // Standard error is read and discarded, again so that its pipe never fills.
        process.ErrorDataReceived += (s, e) => { };
        process.BeginErrorReadLine();
        return process;
    }

    public static void Kill(Process process)
    {
        if (!process.HasExited)
        {
            process.Kill(true);
        }
        process.WaitForExit();
        process.Dispose();
    }

    public void Dispose()
    {
        running.ForEach(Kill);
        http.Dispose();
    }
}

public sealed class Player : IDisposable
{
    public readonly string prefs, log, replays;
    public readonly List<string> printed = new List<string>();
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    readonly Process process;

    /// <summary>
    /// Do skips printed lines until one starts with one of these replies.
    /// </summary>
    static readonly string[] Replies = { "clicked ", "typed into ", "set ", "picked in ", "cannot use ", "failed: ", "no object ", "more than one object", "Commands:" };

    public Player(Servers servers, string prefs = null, string image = null, float speed = 10f)
    {
        string folder = Directory.CreateTempSubdirectory("player").FullName;
        this.prefs = prefs ?? Path.Combine(folder, "prefs.txt");
        log = Path.Combine(folder, "game.log");
        replays = Path.Combine(folder, "replays");
        string args = "server=" + servers.web + " photon=" + servers.photon + " prefs=\"" + this.prefs + "\" log=\"" + log + "\" replays=\"" + replays + "\" speed=" + speed.ToString(System.Globalization.CultureInfo.InvariantCulture)
            + (image != null ? " image=\"" + image + "\"" : "");
        process = Servers.Spawn(Path.Combine(AppContext.BaseDirectory, "Host.dll"), args);
        // Null data means the output has closed; CompleteAdding lets Next report that the start
        // ended instead of waiting the full 20 seconds.
        process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); else lines.CompleteAdding(); };
        process.BeginOutputReadLine();
        try
        {
            // The start is usable only once it prints "Ready." and its shown lines include a page
            // line.
            Next(l => l.StartsWith("Ready."));
            Until(shown => shown.Any(l => l.StartsWith("page ")), "GameScene");
        }
        catch
        {
            Servers.Kill(process);
            throw;
        }
    }

    // Types a command; returns the start's line for it.
    public string Do(string command)
    {
        process.StandardInput.WriteLine(command);
        return Next(l => Replies.Any(l.StartsWith));
    }

    // The lines between "== show" and "== end".
    public List<string> Show()
    {
        process.StandardInput.WriteLine("show");
        Next(l => l == "== show");
        List<string> shown = new List<string>();
        // Every line up to the closing marker is taken, whatever it holds.
        for (string line; (line = Next(l => true)) != "== end";)
        {
            shown.Add(line);
        }
        return shown;
    }

    // Shows until a shown line is the given one (or the condition holds); fails after 10 seconds
    // (or the seconds given).
    public List<string> WaitFor(string line)
    {
        return Until(shown => shown.Contains(line), line);
    }

    public List<string> Until(Func<List<string>, bool> condition, string what = "condition", double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        List<string> shown;
        // Show runs at least once, and the condition is checked before the time limit, so a match
        // on the last look still passes.
        while (!condition(shown = Show()))
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what + " in:\n" + string.Join("\n", shown));
            System.Threading.Thread.Sleep(50);
        }
        return shown;
    }

    public List<string> SignUp(string name, string email, string password)
    {
        Do("click SignUpLink");
        Do("type SignUpPanel/UserName " + name);
        Do("type SignUpPanel/Email " + email);
        Do("type SignUpPanel/Password " + password);
        Do("type SignUpPanel/ConfirmPassword " + password);
        Do("click SignUpButton");
        return WaitFor("text Canvas/UIManager/MainMenuPanel/UserName: " + name);
    }

    // Logs in and returns what shows once the login screen is gone.
    public List<string> LogIn(string email, string password)
    {
        Do("type LogInPanel/Email " + email);
        Do("type LogInPanel/Password " + password);
        Do("click LogInButton");
        // The wait ends when no shown line lies under the login panel, whether the login succeeded
        // or an alert shows.
        return Until(shown => !shown.Any(l => l.Contains(" Canvas/LoginPanel/")), "the login screen to go");
    }

    // The next printed line that matches; every line read is kept in printed.
    string Next(Func<string, bool> match)
    {
        while (true)
        {
            // TryTake returns false after 20 seconds, or at once when the output has closed and
            // the queue is empty.
            if (!lines.TryTake(out string line, 20000))
            {
                // Assert.Fail throws, so the loop stops here; the last 20 printed lines explain
                // the failure.
                Assert.Fail((lines.IsCompleted ? "the start ended" : "the start printed nothing for 20 s") + "; printed:\n" + string.Join("\n", printed.TakeLast(20)));
            }
            printed.Add(line);
            if (match(line))
            {
                return line;
            }
        }
    }

    public void Dispose()
    {
        try
        {
            // The start is asked to quit first; if it has already exited, writing or waiting can
            // throw, and Kill still runs.
            process.StandardInput.WriteLine("quit");
            process.WaitForExit(3000);
        }
        catch (Exception e) when (e is IOException || e is InvalidOperationException)
        {
        }
        Servers.Kill(process);
    }
}
