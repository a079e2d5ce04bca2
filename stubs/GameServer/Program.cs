// Stand-in for the game's web API server: answers the game's form posts with JSON and keeps
// accounts, leaderboards, achievements, tournaments and charity payments in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Web;

public static class GameServer
{
    private class User
    {
        public int Id;
        public string Username, Email, Password, ProfileImage = "";
        public long Chips, Xp;
        public List<LeaderboardRow> Rows = new List<LeaderboardRow>();
        public long[] Achievement;
    }

    private class LeaderboardRow
    {
        public string GameTime;
        public long TotalGame, GameWin;
    }

    private class Tournament
    {
        public string Name, Desc, StartDate, StartTime, PrepTime, Time, Password;
        public long UserId, RoomId, MaxPlayer, Cost, Charity;
    }

    // Stored achievement names, in answer order, each with the form field the game sends for it.
    private static readonly string[,] AchievementFields =
    {
        { "donation_star", "donation_star" }, { "donation", "donation_val" },
        { "frnd_star", "frnd_star" }, { "frnd", "frnd_val" },
        { "level_star", "level_star" }, { "level_val", "level_val" },
        { "replay_star", "replay_star" }, { "replay", "replay_val" },
        { "t_host_star", "tournament_host_star" }, { "t_host", "tournament_host" },
        { "t_won_star", "tournament_won_star" }, { "t_won", "tournament_won" },
        { "t_played_star", "tournament_played_star" }, { "t_played", "tournament_played" },
        { "t_gold_won_star", "tournament_gold_won_star" }, { "t_gold_won", "tournament_gold_won" },
        { "c_game_hnd_star", "cash_game_hnd_star" }, { "c_game_hnd", "cash_game_hnd" },
        { "c_game_gold_star", "cash_game_gold_star" }, { "c_game_gold", "cash_game_gold" }
    };

    private static readonly string[] UserEndpoints =
    {
        "updateChips", "add_tournament_chips", "get_lb_by_user", "add_leader_board",
        "get_achievement_by_user", "update_achievement"
    };

    private static readonly object[] Empty = new object[0];
    private static readonly object Gate = new object();
    private static readonly List<User> Users = new List<User>();
    private static readonly List<Tournament> Tournaments = new List<Tournament>();
    private static readonly List<KeyValuePair<long, long>> Payments = new List<KeyValuePair<long, long>>();
    private static long startChips = 10000;

    public static int Main(string[] args)
    {
        long port = 8080;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = ToLong(args[++i]);
            else if (args[i] == "--chips") startChips = ToLong(args[++i]);
        }
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        try
        {
            listener.Start();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Cannot listen on port " + port + ": " + e.Message);
            return 1;
        }
        Console.Out.WriteLine("Game server listening on http://127.0.0.1:" + port + "/");
        Console.Out.Flush();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            ThreadPool.QueueUserWorkItem(state => Serve(context));
        }
    }

    private static void Serve(HttpListenerContext context)
    {
        try
        {
            HttpListenerRequest request = context.Request;
            NameValueCollection fields = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    NameValueCollection form = HttpUtility.ParseQueryString(reader.ReadToEnd());
                    foreach (string key in form.AllKeys)
                    {
                        if (key != null) fields[key] = form[key];
                    }
                }
            }
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string endpoint = path.Substring(path.LastIndexOf('/') + 1);
            Console.Error.WriteLine(endpoint + " " + string.Join("&", fields.AllKeys.Select(key =>
                key + "=" + (key != null && key.Contains("password") ? "***" : fields[key]))));
            string json;
            lock (Gate)
            {
                json = Handle(endpoint, fields);
            }
            byte[] body = Encoding.UTF8.GetBytes(json);
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Error: " + e.Message);
        }
        finally
        {
            context.Response.Close();
        }
    }

    private static string Handle(string endpoint, NameValueCollection f)
    {
        long userId = ToLong(Get(f, "user_id"));
        User user = Users.Find(u => u.Id == userId);
        if (user == null && UserEndpoints.Contains(endpoint)) return Reply(0, "Invalid user_id", Empty);
        string gameTime = ToLong(Get(f, "game_time")).ToString(CultureInfo.InvariantCulture);
        string name = Get(f, "t_name");
        Tournament tournament = Tournaments.Find(t => t.Name == name);
        switch (endpoint)
        {
            case "sign_up":
                string username = Get(f, "username"), email = Get(f, "email"), password = Get(f, "password");
                if (username.Trim() == "" || email.Trim() == "" || password.Trim() == "")
                    return Reply(0, "All fields are required", Empty);
                if (Users.Any(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase)))
                    return Reply(0, "Email already registered", Empty);
                user = new User { Id = Users.Count + 1, Username = username, Email = email, Password = password, Chips = startChips };
                Users.Add(user);
                return Reply(1, "Sign up successful", UserRow(user));
            case "log_in":
                user = Users.Find(u => string.Equals(u.Email, Get(f, "email"), StringComparison.OrdinalIgnoreCase)
                    && u.Password == Get(f, "password"));
                if (user == null) return Reply(0, "Invalid email or password", Empty);
                return Reply(1, "Login successful", UserRow(user));
            case "updateChips":
                user.Chips = ToLong(Get(f, "chips"));
                return Reply(1, "Chips updated", UserRow(user));
            case "add_tournament_chips":
                user.Chips += ToLong(Get(f, "chips"));
                return Reply(1, "Chips added", UserRow(user));
            case "get_lb_by_user":
                return Reply(1, "Success", user.Rows.Select(r => new { game_time = r.GameTime, total_game = r.TotalGame, game_win = r.GameWin }));
            case "add_leader_board":
                LeaderboardRow row = user.Rows.Find(r => r.GameTime == gameTime);
                if (row == null)
                {
                    row = new LeaderboardRow { GameTime = gameTime };
                    user.Rows.Add(row);
                }
                row.TotalGame = ToLong(Get(f, "total_game"));
                row.GameWin = ToLong(Get(f, "game_win"));
                user.Xp = ToLong(Get(f, "xp"));
                return Reply(1, "Leaderboard updated", Empty);
            case "get_all_leader_board":
                return Reply(1, "Success", Users
                    .Select(u => new { User = u, Row = u.Rows.Find(r => r.GameTime == gameTime) })
                    .Where(x => x.Row != null)
                    .OrderByDescending(x => x.Row.GameWin)
                    .ThenBy(x => x.Row.TotalGame - x.Row.GameWin)
                    .ThenBy(x => x.User.Id)
                    .Select(x => new { username = x.User.Username, game_win = x.Row.GameWin, total_game = x.Row.TotalGame, xp = x.User.Xp, profileimage = x.User.ProfileImage }));
            case "get_achievement_by_user":
                if (user.Achievement == null) return Reply(1, "No achievement yet", Empty);
                Dictionary<string, long> achievement = new Dictionary<string, long>();
                for (int i = 0; i < 20; i++)
                {
                    achievement[AchievementFields[i, 0]] = user.Achievement[i];
                }
                return Reply(1, "Success", new[] { achievement });
            case "update_achievement":
                user.Achievement = new long[20];
                for (int i = 0; i < 20; i++) user.Achievement[i] = ToLong(Get(f, AchievementFields[i, 1]));
                return Reply(1, "Achievement updated", Empty);
            case "create_tournament":
                Tournaments.Remove(tournament);
                tournament = new Tournament { Name = name, UserId = userId, RoomId = ToLong(Get(f, "room_id")) };
                Tournaments.Add(tournament);
                SetTournament(tournament, f);
                return Reply(1, "Tournament created", Empty);
            case "update_tournament":
                if (tournament == null) return Reply(0, "Tournament not found", Empty);
                SetTournament(tournament, f);
                return Reply(1, "Tournament updated", Empty);
            case "delete_tournament":
                if (!Tournaments.Remove(tournament)) return Reply(0, "Tournament not found", Empty);
                return Reply(1, "Tournament deleted", Empty);
            case "get_all_tournament":
                return Reply(1, "Success", Tournaments.Select(TournamentRow));
            case "get_tournament_by_name":
                if (tournament == null) return Reply(0, "Tournament not found", Empty);
                return Reply(1, "Success", TournamentRow(tournament));
            case "add_payment":
                Payments.Add(new KeyValuePair<long, long>(ToLong(Get(f, "player_id")), ToLong(Get(f, "amount"))));
                return Reply(1, "Payment added", Empty);
            default:
                return Reply(0, "Unknown endpoint", Empty);
        }
    }

    private static void SetTournament(Tournament t, NameValueCollection f)
    {
        t.Desc = Get(f, "t_desc");
        t.Time = ToTime(Get(f, "t_time"));
        t.PrepTime = ToTime(Get(f, "prep_time"));
        t.MaxPlayer = ToLong(Get(f, "max_player"));
        t.Cost = ToLong(Get(f, "t_cost"));
        t.Password = Get(f, "t_password");
        t.Charity = ToLong(Get(f, "charity_amnt"));
        DateTime now = DateTime.Now;
        t.StartDate = now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        t.StartTime = now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
    }

    private static object UserRow(User u)
    {
        return new { id = u.Id, username = u.Username, email = u.Email, chips = u.Chips, profileimage = u.ProfileImage };
    }

    private static object TournamentRow(Tournament t)
    {
        return new
        {
            tournament_name = t.Name, tournament_desc = t.Desc, start_date = t.StartDate, start_time = t.StartTime,
            prep_time = t.PrepTime, tournament_time = t.Time, tournament_cost = t.Cost, tournament_password = t.Password,
            charity_amnt = t.Charity
        };
    }

    private static string Get(NameValueCollection f, string name)
    {
        return f[name] ?? "";
    }

    // A whole number, or 0 when the field is missing or not one.
    private static long ToLong(string text)
    {
        long value;
        return long.TryParse((text ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    // "0:20:0" (hours:minutes:seconds) becomes "00:20:00"; "0:60:0" becomes "01:00:00".
    private static string ToTime(string text)
    {
        string[] parts = text.Split(':');
        long seconds = 0;
        for (int i = 0; i < 3; i++) seconds = seconds * 60 + (i < parts.Length ? ToLong(parts[i]) : 0);
        seconds = Math.Max(seconds, 0);
        return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    // The game reads the result by name and as the third value, so the keys keep this order.
    private static string Reply(int status, string message, object result)
    {
        return JsonSerializer.Serialize(new { status, message, result });
    }
}
