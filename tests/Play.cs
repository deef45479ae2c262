// Test helpers: a scene of the example built afresh, the game-server stand-in on this machine,
// the engine's log, and the example's typed commands.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Fusion;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    private static GameServer.Server server;
    private static string url;
    public static StringWriter Log;

    public static GameServer.Server Server
    {
        get
        {
            if (server == null)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                server = new GameServer.Server();
                server.Start(port);
                url = "http://127.0.0.1:" + port;
            }
            return server;
        }
    }

    // Loads a scene of the example with fresh PlayerPrefs (then those that before sets), the server
    // on or off, and runs 0.1 s of it, as the example does.
    public static void Scene(int index, bool serverOn = true, Action before = null)
    {
        Fresh();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverOn && Server != null ? url : "http://127.0.0.1:9");
        PlayerPrefs.DeleteAll();
        before?.Invoke();
        Scenes.Register();
        Engine.LoadScene(index);
        Engine.Run(0.1f);
    }

    // Starts from an empty scene that the test builds.
    public static void Empty(Action build)
    {
        Fresh();
        Engine.scenes[9] = build;
        Engine.LoadScene(9);
    }

    private static void Fresh()
    {
        Log = new StringWriter();
        Console.SetError(Log);
        Engine.quitRequested = false;
    }

    // Runs the example's typed commands; returns what the last one printed.
    public static string Do(params string[] commands)
    {
        return commands.Select(Host.Execute).ToArray().Last();
    }

    public static T Live<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    // Scene 2 for a player with that ship and these saved levels (pairs of key and value); the ship is
    // then moved far from the monsters, its log emptied, so that only what a test brings reaches it.
    public static SpaceshipController Match(float choice, float level, string name = "Ann", params object[] levels)
    {
        Scene(2, true, () =>
        {
            PlayerPrefs.SetString("PlayerName", name);
            PlayerPrefs.SetFloat("choosechar", choice);
            PlayerPrefs.SetFloat("SLVL", level);
            for (int i = 0; i < levels.Length; i += 2)
            {
                PlayerPrefs.SetFloat((string)levels[i], Convert.ToSingle(levels[i + 1]));
            }
        });
        SpaceshipController ship = Live<SpaceshipController>();
        ship.transform.position = new Vector3(10000, 0, 0);
        Engine.Step();
        ship.logs.text = "";
        return ship;
    }

    // Puts a monster of the scene that far ahead of the ship.
    public static SpaceshipMonster Ahead(SpaceshipController ship, float distance)
    {
        SpaceshipMonster monster = Live<SpaceshipMonster>();
        monster.transform.position = ship.transform.position + ship.transform.forward * distance;
        return monster;
    }

    // Spawns scene 2's prefab of that name.
    public static NetworkObject Spawn(string prefab, Vector3 at)
    {
        return Live<NetworkRunner>().Spawn(Scenes.prefabs.transform.Find(prefab).gameObject, at, Quaternion.identity);
    }

    public static int Count<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Length;
    }

    // Registers a player through scene 0's register page.
    public static void Register(string email, string password, string name)
    {
        Do("click LoginManager.GoToRegisty", "type LoginManager.RemailInput " + email, "type LoginManager.RpasswordInput " + password,
            "type LoginManager.confirmpasswordInput " + password, "type LoginManager.playerNameInput " + name,
            "type LoginManager.dateOfBirthInput 2000-01-01", "click LoginManager.OnRegistyButtonClick");
    }

    // Registers a player with that money and logs in from scene 0 with Enter: scene 1 is loaded.
    public static void LoggedIn(string email, string name, float money)
    {
        Scene(0);
        Register(email, "pw", name);
        Server.Players[email]["money"] = money;
        Do("type LoginManager.emailInput " + email, "type LoginManager.passwordInput pw", "key Return");
    }
}
