// Stand-in for the game's server: login, lobby and rooms, over the project's own NetworkingTools.
// One thread accepts connections, reads each one and handles its packets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NetworkingTools;

namespace GameServer {
    public class Player {
        public TcpClient Client;
        public TcpNetworkConnection Connection;
        public string Name;
        public int Icon;
        public Room Room;
    }

    public class Server {
        public int RoomLimit = 20;
        readonly TcpListener listener;
        readonly List<Player> players = new List<Player>();
        readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        readonly Random random = new Random();
        Thread thread;
        volatile bool running;

        public Server(int port) {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Start() {
            listener.Start();
            running = true;
            thread = new Thread(Loop) { IsBackground = true };
            thread.Start();
        }

        /// <summary>Stops the loop and resets every connection, as a server that went away.</summary>
        public void Stop() {
            running = false;
            thread.Join();
            foreach (var p in players) {
                p.Client.LingerState = new LingerOption(true, 0);
                p.Client.Close();
            }
            players.Clear();
            listener.Stop();
        }

        void Loop() {
            while (running) {
                while (listener.Pending()) {
                    var player = new Player { Client = listener.AcceptTcpClient() };
                    player.Connection = new TcpNetworkConnection(player.Client, (packet, conn) => Handle(player, new SerialPacket(packet.Data)));
                    players.Add(player);
                    Console.WriteLine("Connection from " + player.Connection.RemoteEndPoint);
                }
                foreach (var p in players.ToArray()) {
                    if (Closed(p)) {
                        Remove(p);
                    } else {
                        p.Connection.Update();
                    }
                }
                Thread.Sleep(5);
            }
        }

        static bool Closed(Player p) {
            try {
                return p.Connection.Status != ConnectionStatus.Connected
                    || (p.Client.Client.Poll(0, SelectMode.SelectRead) && p.Client.Available == 0);
            } catch (Exception) {
                return true;
            }
        }

        void Remove(Player p) {
            Console.WriteLine("Connection closed: " + (p.Name ?? "no name"));
            if (p.Room != null) LeaveRoom(p);
            players.Remove(p);
            p.Connection.Close();
        }

        public static SerialPacket Packet(string header, params object[] values) {
            var packet = new SerialPacket(header);
            foreach (var v in values) {
                if (v is string s) packet.AddString(s); else packet.AddInt((int)v);
            }
            return packet;
        }

        internal static void Send(Player p, string header, params object[] values) {
            p.Connection.Send(Packet(header, values));
        }

        void Handle(Player p, SerialPacket packet) {
            try {
                if (p.Name == null) {
                    if (packet.Header == "SetName") SetName(p, packet.ReadString());
                } else if (p.Room == null) {
                    Lobby(p, packet);
                } else if (packet.Header == "Leave") {
                    LeaveRoom(p);
                    Send(p, "WelcomeLobby");
                } else if (p.Room.Playing) {
                    p.Room.GamePacket(p, packet);
                } else {
                    RoomPacket(p, packet);
                }
            } catch (Exception e) {
                Console.WriteLine("Bad packet " + packet.Header + " from " + p.Name + ": " + e.Message);
            }
        }

        void SetName(Player p, string name) {
            if (string.IsNullOrWhiteSpace(name)) {
                Send(p, "InvalidName");
            } else if (players.Any(o => o.Name == name)) {
                Send(p, "NameTaken");
            } else {
                p.Name = name;
                Send(p, "WelcomeLobby");
            }
        }

        void Lobby(Player p, SerialPacket packet) {
            switch (packet.Header) {
                case "CreateRoom":
                case "CreatePokerRoom":
                    bool isPublic = packet.ReadInt() != 0;
                    if (rooms.Count >= RoomLimit) {
                        Send(p, "ServerFull");
                        return;
                    }
                    string code;
                    do {
                        code = new string(Enumerable.Range(0, 4).Select(i => (char)('A' + random.Next(26))).ToArray());
                    } while (rooms.ContainsKey(code));
                    Room room = packet.Header == "CreateRoom" ? new Take5Room() : new PokerRoom();
                    room.Code = code;
                    room.Public = isPublic;
                    rooms[code] = room;
                    Console.WriteLine("Room " + code + " (" + room.GetType().Name + ") created by " + p.Name);
                    Join(p, room);
                    break;
                case "JoinRoom":
                    string joinCode = packet.ReadString();
                    if (!rooms.TryGetValue(joinCode, out var target)) {
                        Send(p, "InvalidRoomCode");
                    } else if (!target.Open) {
                        Send(p, "RoomFull");
                    } else {
                        Join(p, target);
                    }
                    break;
                case "ListRooms":
                    var open = rooms.Values.Where(r => r.Public && r.Open).ToList();
                    Send(p, "RoomCodes", Room.Counted(open.OfType<Take5Room>().Select(r => r.Code))
                        .Concat(Room.Counted(open.OfType<PokerRoom>().Select(r => r.Code))).ToArray());
                    break;
            }
        }

        void Join(Player p, Room room) {
            p.Room = room;
            p.Icon = room.Players.Count;
            room.Players.Add(p);
            Send(p, room is PokerRoom ? "PokerRoomJoined" : "RoomJoined", room.Code);
            if (room.Players.Count == 1) Send(p, "RoomOwner");
            room.SendState();
        }

        void LeaveRoom(Player p) {
            var room = p.Room;
            p.Room = null;
            bool wasOwner = room.Players[0] == p;
            room.Players.Remove(p);
            if (room.Players.Count == 0) {
                rooms.Remove(room.Code);
                Console.WriteLine("Room " + room.Code + " removed");
            } else if (!room.Playing) {
                if (wasOwner) Send(room.Players[0], "RoomOwner");
                room.SendState();
            }
        }

        void RoomPacket(Player p, SerialPacket packet) {
            var room = p.Room;
            bool owner = room.Players[0] == p;
            int index = Array.FindIndex(room.Specs, s => s.Set == packet.Header);
            if (index >= 0) {
                var spec = room.Specs[index];
                int value = packet.ReadInt();
                if (owner && value >= spec.Min && value <= spec.Max && (index != 0 || value >= room.Players.Count)) {
                    room.Parameters[index] = value;
                    room.SendParameters();
                } else {
                    Send(p, spec.Error);
                }
            } else if (packet.Header == "SelectIcon") {
                p.Icon = packet.ReadInt();
                room.SendState();
            } else if (packet.Header == "Start" && owner) {
                if (room.Players.Count < room.Parameters[0]) {
                    Send(p, "WaitingForMorePlayers");
                } else {
                    room.Playing = true;
                    room.ToAll(Packet("LoadGame"));
                    room.StartGame();
                }
            }
        }
    }

    public class ParameterSpec {
        public string Set, Error;
        public int Min, Max;
        public ParameterSpec(string set, string error, int min, int max) { Set = set; Error = error; Min = min; Max = max; }
    }

    public abstract class Room {
        protected const int TimeLeftMs = 30000;
        public string Code;
        public bool Public, Playing;
        public readonly List<Player> Players = new List<Player>();
        public int[] Parameters;
        public abstract ParameterSpec[] Specs { get; }

        public bool Open { get { return !Playing && Players.Count < Parameters[0]; } }

        public void ToAll(SerialPacket packet) {
            foreach (var p in Players) p.Connection.Send(packet);
        }

        public void SendState() {
            ToAll(Server.Packet("PlayerNames", Counted(Players.Select(p => p.Name)).ToArray()));
            ToAll(Server.Packet("PlayerIcons", Counted(Players.Select(p => (object)p.Icon)).ToArray()));
            SendParameters();
        }

        public void SendParameters() {
            ToAll(Server.Packet("GameParameters", Parameters.Cast<object>().ToArray()));
        }

        /// <summary>The number of items, then the items, as the lists of the protocol go.</summary>
        public static IEnumerable<object> Counted(IEnumerable<object> items) {
            var list = items.ToList();
            return new object[] { list.Count }.Concat(list);
        }

        /// <summary>Name and icon of every player, in seat order.</summary>
        protected IEnumerable<object> Seats() {
            return Players.SelectMany(p => new object[] { p.Name, p.Icon });
        }

        public abstract void StartGame();
        public abstract void GamePacket(Player p, SerialPacket packet);
    }
}
