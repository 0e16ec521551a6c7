/*
 * Drives the client through its own UI against a TcpListener on loopback, checking the lobby,
 * colour and ready state, the map exchange and unit movement. Every test starts with Join, which
 * completes the welcome handshake and registers two players. Send and Read frame each packet as an
 * int id followed by its fields, so both sides must agree on field order and types.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A small loopback server in the test plays the server's side
public class NetworkTests
{
    TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    BinaryReader reader;
    BinaryWriter writer;

    static string Run(string line) => Program.Run(line);

    /// <summary>
    /// Writes the id, then each field by its runtime type: ints and floats as they are, and
    /// anything else cast to string. Flush pushes the bytes onto the socket, and the wait gives the
    /// client time to handle them before the caller asserts.
    /// </summary>
    void Send(ServerPackets packet, params object[] fields)
    {
        writer.Write((int)packet);
        foreach (object field in fields)
        {
            if (field is int i) writer.Write(i);
            else if (field is float f) writer.Write(f);
            else writer.Write((string)field);
        }
        writer.Flush();
        Run("wait 1");
    }

    /// <summary>
    /// Fails unless the next id is the expected packet, then returns the next count ints.
    /// </summary>
    int[] Read(ClientPackets packet, int count)
    {
        Assert.Equal(packet, (ClientPackets)reader.ReadInt32());
        return Enumerable.Range(0, count).Select(_ => reader.ReadInt32()).ToArray();
    }

    // Ann joins as player 1; Bob is there too
    ServerLobbyManager Join()
    {
        listener.Start();
        Program.Start();
        // Port 0 lets the OS choose a free port, so the chosen one must reach the client before
        // Join is clicked.
        Client.instance.port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Run("click Join Server");
        Run("type IP 127.0.0.1");
        Run("type Username Ann");
        Run("click Join");
        NetworkStream stream = listener.AcceptTcpClient().GetStream();
        // If the client never sends an expected packet, the read fails after five seconds instead
        // of hanging the test.
        stream.ReadTimeout = 5000;
        reader = new BinaryReader(stream);
        writer = new BinaryWriter(stream);
        Send(ServerPackets.welcome, 1);
        Assert.Equal(1, Client.instance.myId);
        Assert.Equal(ClientPackets.welcomeReceived, (ClientPackets)reader.ReadInt32());
        Assert.Equal("Ann", reader.ReadString());
        // The client's map reply is 3 header ints plus 128 more; the first int of each pair must
        // lie between 0 and 2.
        Assert.All(Read(ClientPackets.map, 3 + 8 * 8 * 2).Skip(3).Where((_, i) => i % 2 == 0), b => Assert.InRange(b, 0, 2));
        Send(ServerPackets.playerJoin, 1, "Ann");
        Send(ServerPackets.playerJoin, 2, "Bob");
        return ServerLobbyManager.instance;
    }

    [Fact]
    public void JoiningListsThePlayersAndDropsOneThatLeaves()
    {
        ServerLobbyManager lobby = Join();
        Assert.Equal(new[] { "Ann", "Bob" }, lobby.players.Values.Select(p => p.Username));
        Send(ServerPackets.playerDisconnect, 2);
        // Player 2 must leave both the dictionary and the PlayerList rows.
        Assert.Equal(new[] { 1 }, lobby.players.Keys);
        Assert.Equal(1, lobby.PlayerList.childCount);
    }

    [Fact]
    public void ColourAndReadyAreSentAndOtherColoursShown()
    {
        ServerLobbyManager lobby = Join();
        Run("click Color");
        Color colour = lobby.players[1].Color;
        Assert.Equal(ClientPackets.playerNewColor, (ClientPackets)reader.ReadInt32());
        Assert.Equal(new[] { colour.r, colour.g, colour.b }, new[] { reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle() });
        Send(ServerPackets.playerNewColor, 2, .1f, .2f, .3f);
        Assert.Equal(new Color(.1f, .2f, .3f), lobby.players[2].Color);

        Run("click Ready");
        Assert.Equal(ClientPackets.playerReadyState, (ClientPackets)reader.ReadInt32());
        Assert.True(reader.ReadBoolean());
        Assert.Equal(lobby.ReadyColor, lobby.ReadyButton.GetComponent<Image>().color);
        Run("click Ready");
        Assert.Equal(ClientPackets.playerReadyState, (ClientPackets)reader.ReadInt32());
        Assert.False(reader.ReadBoolean());
        Assert.Equal(lobby.UnreadyColor, lobby.ReadyButton.GetComponent<Image>().color);
    }

    [Fact]
    public void GameStartsOnTheServersMapAndMovesGoBothWays()
    {
        Join();
        // Left unflushed, the map goes out with the next Send. Only position 19 of the 128 values
        // is 1, and the asserts expect tile [1,1] to be Mountain and the other 63 Grass.
        writer.Write((int)ServerPackets.map);
        foreach (int i in new[] { 8, 8, 2 }.Concat(Enumerable.Range(0, 8 * 8 * 2).Select(i => i == 19 ? 1 : 0))) writer.Write(i);
        Send(ServerPackets.startGameScene);
        // Going by the asserts, kind 1 spawns a Warrior for player 1 at (2,2), and kind 0 a
        // Settler for player 2 at (5,5).
        Send(ServerPackets.spawnUnit, 1, 1, 2, 2);
        Send(ServerPackets.spawnUnit, 2, 0, 5, 5);
        Run("wait 2");
        GameManager game = GameManager.instance;
        Assert.Equal("Mountain", game.map.tiles[1, 1].tileInfo.name);
        Assert.Equal(63, game.map.tiles.Cast<TileHandler>().Count(t => t.tileInfo.name == "Grass"));
        Unit warrior = game.GetUnit(new Vector2Int(2, 2));
        Assert.Equal("Warrior(Clone)", warrior.name);
        Settler settler = (Settler)game.players[2].Interactables.Single();

        Run("tile 2 2");
        Run("tile 3 3");
        Assert.Equal(new[] { 2, 2, 3, 3 }, Read(ClientPackets.unitMovement, 4));
        Send(ServerPackets.unitMovement, 2, 5, 5, 6, 6);
        // Tile (6,6) lands at world x 6, z 6.
        Assert.Equal(new Vector3(6, 0, 6), settler.transform.position);
    }
}
