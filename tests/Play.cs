// Test helpers: a scene of the example built afresh, the game-server stand-in on this machine,
// the engine's log, and the example's typed commands.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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

    // Loads a scene of the example with fresh PlayerPrefs, the server on or off, and runs a frame.
    public static void Scene(int index, bool serverOn = true)
    {
        Log = new StringWriter();
        Console.SetError(Log);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverOn ? (Server != null ? url : null) : "http://127.0.0.1:9");
        PlayerPrefs.DeleteAll();
        Scenes.Register();
        Engine.LoadScene(index);
        Engine.Step();
    }

    // Starts from an empty scene that the test builds.
    public static void Empty(Action build)
    {
        Log = new StringWriter();
        Console.SetError(Log);
        Engine.scenes[9] = build;
        Engine.LoadScene(9);
    }

    // Runs the example's typed commands; returns what the last one printed.
    public static string Do(params string[] commands)
    {
        return commands.Select(Host.Execute).Last();
    }

    public static T Live<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    public static void Register(string email, string password, string name)
    {
        Do("type LoginManager.RemailInput " + email, "type LoginManager.RpasswordInput " + password,
            "type LoginManager.confirmpasswordInput " + password, "type LoginManager.playerNameInput " + name,
            "type LoginManager.dateOfBirthInput 2000-01-01", "click LoginManager.OnRegistyButtonClick", "wait 0.1");
    }
}
