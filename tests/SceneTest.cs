/*
 * Base for the scene tests, giving each test a private data folder with a database.json file and
 * isolated environment variables. Launch builds the scene through Scene.Build and runs two frames,
 * and Do sends text commands to Program.Run. The table helpers build cards, replace hands, set the
 * pile's top card and advance turns. Tests run one at a time because the environment, PlayerPrefs,
 * Console.Out and the engine are shared process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets an empty data folder with its own database file, and builds the start's scene
/// when it calls Launch; commands go through the start's own command reader.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// The GUID makes each test's folder unique, so leftover files from another test can't leak in.
    /// </summary>
    protected readonly string data = Path.Combine(Path.GetTempPath(), "cardparty-" + Guid.NewGuid().ToString("N"));

    protected SceneTest()
    {
        Directory.CreateDirectory(data);
        // Clears the variables that would change the platform, the database location or the
        // Facebook user, then routes web requests through a proxy on this machine that DateServer
        // can replace.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data);
        foreach (string name in new[] { "DATABASE_URL", "UNITY_PLATFORM", "FACEBOOK_USER_ID", "FACEBOOK_USER_NAME" })
            Environment.SetEnvironmentVariable(name, null);
        Environment.SetEnvironmentVariable("UNITY_WEB_PROXY", "http://127.0.0.1:9");
    }

    public void Dispose()
    {
        // Clears the engine before deleting the folder, so nothing from the scene is still using
        // it.
        Engine.Clear();
        Directory.Delete(data, true);
    }

    protected void Launch()
    {
        Engine.Clear();
        Scene.Build();
        // Two frames let the built scene finish starting up before a test issues commands.
        Engine.Frame();
        Engine.Frame();
    }

    protected void Relaunch()
    {
        // Quits the engine without touching the data folder, so the relaunched scene reads the
        // same files.
        Engine.Quit();
        Launch();
    }

    protected static void Do(params string[] commands)
    {
        // A non-null result fails the test at that command, and the commands after it don't run.
        foreach (string command in commands) Assert.Null(Program.Run(command));
    }

    protected static bool Shown(string path) { return Program.Find(path) != null; }

    /// <summary>
    /// Throws if the path isn't found, rather than returning null.
    /// </summary>
    protected static string Text(string path) { return Program.Find(path).GetComponent<Text>().text; }

    protected static int Pref(string key) { return PlayerPrefs.GetInt(key, 0); }

    /// <summary>
    /// Parses the file again on each access, so it reflects writes the app has made since the last
    /// read.
    /// </summary>
    protected JsonNode Db { get { return JsonNode.Parse(File.ReadAllText(Path.Combine(data, "database.json"))); } }

    protected void WriteDb(string json) { File.WriteAllText(Path.Combine(data, "database.json"), json); }

    protected static string Uid { get { return PlayerPrefs.GetString(GameManager.UID); } }

    /// <summary>What the app prints on standard output while the commands run.</summary>
    protected static string Printed(params string[] commands)
    {
        TextWriter old = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { Do(commands); }
        finally { Console.SetOut(old); }
        return output.ToString();
    }

    #region table
    /// <summary>
    /// Indexes the players array by the seat enum's value.
    /// </summary>
    protected static Player Seat(Player.PlayerAlign align) { return GameManager.Instance.players[(int)align]; }
    protected static Player Me { get { return Seat(Player.PlayerAlign.PLAYER); } }

    protected static void StartGame(int coins, string bet = "Bet0")
    {
        PlayerPrefs.SetInt(GameManager.COIN, coins);
        // Sets the coin balance before choosing the bet, then waits a second for the game to deal.
        Do("click Home/PlayComputer", "click Bet/Panel/Board/" + bet, "click ConfirmBet/Panel/Board/Confirm", "wait 1");
    }

    protected static UnoCard Card(UnoCard.CardColor color, UnoCard.CardType type)
    {
        // The new card is only created and coloured; it isn't in any hand or pile until Deal or
        // Top places it.
        UnoCard card = UnityEngine.Object.Instantiate(CardManager.Instance.cardPrefab).GetComponent<UnoCard>();
        card.cardColor = color;
        card.cardType = type;
        return card;
    }

    /// <summary>The seat's hand becomes these cards; a frame then takes the old ones away.</summary>
    protected static void Deal(Player seat, params UnoCard[] cards)
    {
        foreach (UnoCard old in seat.GetCards()) UnityEngine.Object.Destroy(old.gameObject);
        // Clearing the list right away matters because Destroy only takes effect at the frame
        // below.
        seat.GetCards().Clear();
        foreach (UnoCard card in cards)
        {
            card.MoveToPlayer(seat.playerAlign);
            seat.ClampCard(card, false);
        }
        Engine.Frame();
    }

    protected static void Top(UnoCard.CardColor color, UnoCard.CardType type) { CardManager.Instance.ShowCard(Card(color, type)); }

    protected static void TurnTo(Player seat)
    {
        while (!seat.CanMove()) GameManager.Instance.NextPlayer();
    }

    /// <summary>
    /// Entries read like "RED FIVE", the colour and the type joined by one space.
    /// </summary>
    protected static List<string> Hand(Player seat) { return seat.GetCards().Select(c => c.cardColor + " " + c.cardType).ToList(); }
    #endregion

    /// <summary>A proxy on this machine that answers one request with this Date header.</summary>
    protected static void DateServer(string date)
    {
        // Port 0 lets the system pick a free port, which is then written into the proxy variable.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Environment.SetEnvironmentVariable("UNITY_WEB_PROXY", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        Task.Run(async () =>
        {
            using (TcpClient client = await listener.AcceptTcpClientAsync())
            using (NetworkStream stream = client.GetStream())
            {
                // Stops listening after the first client, so it serves exactly one request.
                listener.Stop();
                byte[] buffer = new byte[4096];
                string request = string.Empty;
                int read = 1;
                while (read > 0 && !request.Contains("\r\n\r\n")) request += Encoding.ASCII.GetString(buffer, 0, read = await stream.ReadAsync(buffer));
                // Answers 200 with the given Date header and an empty body, then closes.
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nDate: " + date + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
            }
        });
    }
}
