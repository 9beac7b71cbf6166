using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host's scene as a new run of the game would: the scripts' statics and the plug-in
/// stand-ins as a fresh process has them, a prefs file of the test's own, and no network but
/// loopback.
/// </summary>
static class Play
{
    public static string Prefs;
    static readonly int ClosedPort = FreePort();

    /// <summary>
    /// A loopback port that nothing listens on (until a test starts the leaderboard there).
    /// </summary>
    public static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public static void Start(string prefs = null)
    {
        Prefs = prefs ?? Path.GetTempFileName();
        Main.GameState = Main.State.MainMenu;
        Main.GameStarted = false;
        Main.EnableSound = false;
        Main.TradeBought = new bool[10];
        Main.CodeActivated = new bool[4];
        Main.Coins = Main.Score3X3 = Main.Score3X4 = Game.CurGameScore = 0;
        AdvertisementHandler.AdsDisabled = AdvertisementHandler.Created = AdvertisementHandler.Shown = false;
        AndroidPurchases.Bought.Clear();
        AndroidPurchases.Requested = null;
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ClosedPort);
        Program.Start(Prefs);
    }

    public static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Run(line);
        }
    }

    /// <summary>
    /// Through the menus into a game of that grid ("3x3" or "3x4"), then the two seconds before it starts.
    /// </summary>
    public static Game StartGame(string grid)
    {
        Run("wait 2", "press StartButton", "release", "press Play" + grid + "Button", "release", "wait 2.1");
        return Get<Game>("Game");
    }

    /// <summary>
    /// Presses the current task's first gyro and moves through the rest in the task's own order.
    /// </summary>
    public static int Link(Game game)
    {
        string grid = game.GameType == Game.GameTyp.G3X3 ? "Gyro3x3_" : "Gyro3x4_";
        List<int> ids = new List<int>(game.CurGameTask.GetComponent<GameTask>().TaskPointsId);
        Run("press " + grid + ids[0]);
        foreach (int id in ids.GetRange(1, ids.Count - 1))
        {
            Run("move " + grid + id);
        }
        Run("release");
        return ids.Count;
    }

    public static T Get<T>(string name) where T : Component
    {
        return Program.Lookup(name, Player.Roots).GetComponent<T>();
    }

    public static string Text(string name)
    {
        return Get<TextMesh>(name).text;
    }

    public static string Played(string name)
    {
        return Get<Animation>(name).lastPlayed;
    }
}
