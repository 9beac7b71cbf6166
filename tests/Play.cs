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
    /// A loopback port that nothing listens on.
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
