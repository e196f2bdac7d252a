using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using GameServer;
using NetworkingTools;
using UnityEngine;

// The engine and the client's connection are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example's scenes through the engine stand-in against the server stand-in, started
/// in-process on a free port.
/// </summary>
public abstract class GameTest : IDisposable {
    protected readonly Server server = new Server(0);
    bool stopped;

    static GameTest() {
        Scenes.RegisterAll();
    }

    protected GameTest() {
        server.Start();
    }

    public void Dispose() {
        StopServer();
    }

    protected void StopServer() {
        if (!stopped) server.Stop();
        stopped = true;
    }

    protected static string Screen { get { return EngineHost.Screen(); } }
    protected static string RoomCode { get { return Regex.Match(Screen, "Room: ([A-Z]{4})").Groups[1].Value; } }

    /// <summary>Runs frames until done, and fails after ten seconds.</summary>
    public static void Until(Func<bool> done, string what) {
        var watch = Stopwatch.StartNew();
        while (!done()) {
            if (watch.ElapsedMilliseconds > 10000) throw new TimeoutException("Waited for " + what + "\n" + EngineHost.Screen());
            EngineHost.Frame();
            Thread.Sleep(1);
        }
        // what shows now runs for a frame before the player acts on it
        EngineHost.Frame();
    }

    protected static void UntilShown(string text) {
        Until(() => Screen.Contains(text), text);
    }

    protected static void UntilScene(string scene) {
        Until(() => EngineHost.SceneName == scene, "scene " + scene);
    }

    /// <summary>Clicks the numbered line of the screen that holds the fragment.</summary>
    protected static void ClickLine(string fragment) {
        var line = Screen.Split('\n').First(l => l.Contains(fragment) && l.TrimStart().StartsWith("["));
        EngineHost.Click(Regex.Match(line, @"\[(\d+)\]").Groups[1].Value);
    }

    protected void OpenLogin() {
        EngineHost.Load("Login");
        UnityEngine.Object.FindObjectOfType<LoginClient>().ServerPort = server.Port;
        EngineHost.Frame();
        EngineHost.TypeInto("IP", "127.0.0.1");
    }

    protected void LogIn(string name) {
        OpenLogin();
        EngineHost.TypeInto("Name", name);
        EngineHost.Click("Login");
        UntilScene("Lobby");
    }

    /// <summary>Logs in and creates a room; the room scene is open on return.</summary>
    protected void CreateRoom(string name, string button, string scene) {
        LogIn(name);
        EngineHost.Click(button);
        UntilScene(scene);
        UntilShown("Players: \"2\"");
    }

    /// <summary>Alice owns the room and Bob, played by the test, has joined it.</summary>
    protected Remote RoomWithBob(string button, string scene) {
        CreateRoom("Alice", button, scene);
        var bob = new Remote(server.Port, "Bob");
        bob.Send("JoinRoom", RoomCode);
        UntilShown("Ready to start");
        return bob;
    }
}

/// <summary>A second player, played by the test through NetworkingTools like any client.</summary>
public class Remote {
    readonly TcpNetworkConnection connection;
    readonly Queue<SerialPacket> inbox = new Queue<SerialPacket>();

    public Remote(int port, string name) {
        connection = new TcpNetworkConnection("127.0.0.1", port, (packet, conn) => inbox.Enqueue(new SerialPacket(packet.Data)));
        GameTest.Until(() => connection.Status == ConnectionStatus.Connected, "a connection");
        Send("SetName", name);
        Expect("WelcomeLobby");
    }

    public void Send(string header, params object[] values) {
        connection.Send(Server.Packet(header, values));
    }

    /// <summary>The packets that arrived since the last call.</summary>
    public List<SerialPacket> Receive() {
        connection.Update();
        var packets = inbox.ToList();
        inbox.Clear();
        return packets;
    }

    /// <summary>Runs frames until a packet with the header arrives; others are passed over.</summary>
    public SerialPacket Expect(string header) {
        SerialPacket found = null;
        GameTest.Until(() => {
            connection.Update();
            while (found == null && inbox.Count > 0) {
                var packet = inbox.Dequeue();
                if (packet.Header == header) found = packet;
            }
            return found != null;
        }, header);
        return found;
    }
}
