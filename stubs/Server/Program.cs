// Plain stand-in for the game's server (not the real server): listens on 127.0.0.1 and speaks the
// game's protocol with the games that join it: the lobby, the map, the start and the moves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

class Player
{
    public int id;
    public string username;
    public BinaryWriter writer;
    public float[] color;
    public bool welcomed, ready;
}

static class Program
{
    static readonly object sync = new object();
    static List<Player> players = new List<Player>();
    static int[,,] map;
    static int nextId = 1;

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 26950;
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Listening on 127.0.0.1:" + port);
        while (true)
        {
            TcpClient socket = listener.AcceptTcpClient();
            new Thread(() => Serve(socket)).Start();
        }
    }

    // One connection: a welcome, its packets until it closes, then its disconnect
    static void Serve(TcpClient socket)
    {
        BinaryReader reader = new BinaryReader(socket.GetStream());
        Player player = new Player { writer = new BinaryWriter(socket.GetStream()) };
        lock (sync)
        {
            player.id = nextId++;
            players.Add(player);
            Send(new[] { player }, ServerPackets.welcome, player.id);
        }
        try
        {
            while (true)
            {
                ClientPackets packet = (ClientPackets)reader.ReadInt32();
                lock (sync) Handle(player, packet, reader);
            }
        }
        catch (IOException) { }
        lock (sync)
        {
            players.Remove(player);
            Send(players, ServerPackets.playerDisconnect, player.id);
        }
        Console.WriteLine(player.username + " left");
    }

    static void Handle(Player player, ClientPackets packet, BinaryReader reader)
    {
        IEnumerable<Player> welcomed = players.Where(p => p.welcomed), others = welcomed.Where(p => p != player);
        switch (packet)
        {
            case ClientPackets.welcomeReceived:
                player.username = reader.ReadString();
                Console.WriteLine(player.username + " joined as " + player.id);
                foreach (Player p in others)
                {
                    Send(new[] { player }, ServerPackets.playerJoin, p.id, p.username);
                    if (p.color != null) Send(new[] { player }, ServerPackets.playerNewColor, p.id, p.color[0], p.color[1], p.color[2]);
                }
                player.welcomed = true;
                Send(welcomed, ServerPackets.playerJoin, player.id, player.username);
                if (map != null) Send(new[] { player }, ServerPackets.map, map);
                break;
            case ClientPackets.map:
                int[,,] received = new int[reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()];
                for (int x = 0; x < received.GetLength(0); x++)
                    for (int y = 0; y < received.GetLength(1); y++)
                        for (int layer = 0; layer < received.GetLength(2); layer++)
                            received[x, y, layer] = reader.ReadInt32();
                if (map != null) break;
                map = received;
                Send(welcomed, ServerPackets.map, map);
                break;
            case ClientPackets.playerNewColor:
                player.color = new[] { reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle() };
                Send(others, ServerPackets.playerNewColor, player.id, player.color[0], player.color[1], player.color[2]);
                break;
            case ClientPackets.playerReadyState:
                player.ready = reader.ReadBoolean();
                if (map != null && players.All(p => p.ready)) StartGame();
                break;
            case ClientPackets.unitMovement:
                Send(others, ServerPackets.unitMovement, player.id, reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
                break;
        }
    }

    // Every player is ready: the game starts, each player with a unit 0 and a unit 1 on free positions
    static void StartGame()
    {
        Console.WriteLine("Starting the game");
        Send(players, ServerPackets.startGameScene);
        int height = map.GetLength(1);
        Random random = new Random();
        Queue<int> free = new Queue<int>(Enumerable.Range(0, map.GetLength(0) * height).OrderBy(_ => random.Next()));
        foreach (Player p in players)
        {
            for (int unit = 0; unit < 2; unit++)
            {
                int pos = free.Dequeue();
                Send(players, ServerPackets.spawnUnit, p.id, unit, pos / height, pos % height);
            }
        }
    }

    static void Send(IEnumerable<Player> to, ServerPackets packet, params object[] fields)
    {
        foreach (Player p in to.ToList())
        {
            try
            {
                p.writer.Write((int)packet);
                foreach (object field in fields)
                {
                    switch (field)
                    {
                        case int i: p.writer.Write(i); break;
                        case float f: p.writer.Write(f); break;
                        case string s: p.writer.Write(s); break;
                        case int[,,] m:
                            for (int d = 0; d < 3; d++) p.writer.Write(m.GetLength(d));
                            foreach (int tile in m) p.writer.Write(tile);
                            break;
                    }
                }
                p.writer.Flush();
            }
            catch (IOException) { }
        }
    }
}
