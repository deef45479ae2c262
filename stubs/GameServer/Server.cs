/*
 * Stand-in for the game's web server: a small HTTP server on 127.0.0.1 that keeps its players in
 * memory and answers the paths the scripts post to, each answer made from what was posted.
 * Run: dotnet run --project stubs/GameServer -- [port] (default 8075, or the GAME_SERVER_PORT setting).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        private static readonly string[] Levels = { "choosechar", "SLVL", "money", "LASERLVL", "MAXHPLVL", "SPEEDLVL", "DAMAGELVL", "ENERGYLVL", "LASERSPEEDLVL", "RELODINGLVL" };
        private readonly HttpListener listener = new HttpListener();

        // Players by e-mail, each with the fields of the game's PlayerData plus its password.
        public readonly Dictionary<string, Dictionary<string, object>> Players = new Dictionary<string, Dictionary<string, object>>();
        public string Version = Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0";
        public string SpokenText;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8075");
            new Server().Start(port);
            Console.WriteLine($"Game server stand-in on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath;
                string body = new System.IO.StreamReader(context.Request.InputStream).ReadToEnd();
                var form = new Dictionary<string, string>();
                foreach (string[] pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')))
                {
                    // A field posted twice keeps its last value.
                    form[WebUtility.UrlDecode(pair[0])] = WebUtility.UrlDecode(pair.Length > 1 ? pair[1] : "");
                }
                byte[] answer;
                lock (Players)
                {
                    answer = Answer(path, form);
                }
                if (answer == null)
                {
                    context.Response.StatusCode = 404;
                    answer = new byte[0];
                }
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        private byte[] Answer(string path, Dictionary<string, string> form)
        {
            form.TryGetValue("EmailPost", out string email);
            form.TryGetValue("PasswordPost", out string password);
            switch (path)
            {
                case "/pw/checkver.php":
                    return Text(Version);
                case "/pw/CreateNewUser.php":
                    if (Players.ContainsKey(email))
                    {
                        return Text("This email is already registered");
                    }
                    var player = Levels.ToDictionary(k => k, k => (object)0f);
                    player["password"] = password;
                    player["playername"] = form["playernamePost"];
                    player["dob"] = form["dateofbirthPost"];
                    player["regdate"] = DateTime.Now.ToString("yyyy-MM-dd");
                    player["regtime"] = DateTime.Now.ToString("HH:mm:ss");
                    player["allowtoplay"] = 1;
                    player["position"] = "";
                    player["AllShipBuyChecker"] = "";
                    Players[email] = player;
                    return Text("New User created successfully");
                case "/pw/checkpass.php":
                    if (email != null && Players.TryGetValue(email, out var found) && (string)found["password"] == password)
                    {
                        return Text(JsonSerializer.Serialize(found.Where(f => f.Key != "password").ToDictionary(f => f.Key, f => f.Value)));
                    }
                    return Text("");
                case "/SaveData.php":
                case "/progress/SaveData.php":
                    var saved = Players.Values.FirstOrDefault(p => (string)p["playername"] == form.GetValueOrDefault("PNPost"));
                    if (saved == null)
                    {
                        return Text("No player named " + form.GetValueOrDefault("PNPost"));
                    }
                    foreach (var field in form.Where(f => saved.ContainsKey(f.Key) && f.Key != "playername"))
                    {
                        saved[field.Key] = Levels.Contains(field.Key) ? float.Parse(field.Value, System.Globalization.CultureInfo.InvariantCulture) : (object)field.Value;
                    }
                    return Text("Saved");
                case "/tts/tts.php":
                    SpokenText = form.GetValueOrDefault("msg");
                    return Text("ok");
                case "/tts/output.mp3":
                    return SpokenText == null ? null : Encoding.UTF8.GetBytes(SpokenText);
            }
            return null;
        }

        private static byte[] Text(string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }
    }
}
