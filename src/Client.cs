/*
 * Holds one TCP connection to the game server across scene loads and turns server packets into
 * calls on the lobby and game singletons. Outgoing packets go through Send as an int code followed
 * by the fields that the caller's delegate writes. Incoming packets are read in Update as an int
 * code followed by fields in a fixed order. ConnectToServer has to run first, because Update
 * checks for a socket and Send checks for a writer, and neither does anything without one.
 */
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Client : MonoBehaviour
{
    public static Client instance;

    public int myId = 0;
    // The game server's port
    public int port = 26950;

    private string username;
    private TcpClient socket;
    private BinaryReader reader;
    private BinaryWriter writer;

    private void Awake()
    {
        // The first Client to wake becomes the instance and survives scene loads, and any later
        // copy destroys its whole GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Debug.Log("Instance already exists, destroying object!");
            Destroy(gameObject);
        }
    }

    public void ConnectToServer(string ip, string _username)
    {
        username = _username;
        socket = new TcpClient(ip, port);
        reader = new BinaryReader(socket.GetStream());
        writer = new BinaryWriter(socket.GetStream());
    }

    // A packet: its code, then its fields; nothing is sent without a connection
    public void Send(ClientPackets packet, Action<BinaryWriter> fields)
    {
        if (writer == null) return;
        writer.Write((int)packet);
        fields(writer);
        writer.Flush();
    }

    // One packet a frame, so that a scene that a packet loads starts before the next packet
    private void Update()
    {
        // Available only says that some bytes have arrived. The reads below block until each whole
        // field has been received.
        if (socket == null || socket.Available == 0) return;
        switch ((ServerPackets)reader.ReadInt32())
        {
            case ServerPackets.welcome:
                myId = reader.ReadInt32();
                Send(ClientPackets.welcomeReceived, w => w.Write(username));
                // After sending its name, the client sends its own generated map: three lengths
                // first, then every value with the last index running fastest. This is the same
                // order in which the nested x, y and layer loops of the map case read a map back.
                int[,,] map = ServerLobbyManager.instance.MapPrefab.GenerateMap();
                Send(ClientPackets.map, w =>
                {
                    for (int i = 0; i < 3; i++) w.Write(map.GetLength(i));
                    foreach (int tile in map) w.Write(tile);
                });
                break;
            case ServerPackets.playerJoin:
                ServerLobbyManager.instance.JoinPlayer(reader.ReadInt32(), reader.ReadString());
                break;
            case ServerPackets.playerDisconnect:
                ServerLobbyManager.instance.DisconnectPlayer(reader.ReadInt32());
                break;
            case ServerPackets.playerNewColor:
                // The players collection is indexed by the player id that comes first in the
                // packet.
                PlayerLobbyManager player = ServerLobbyManager.instance.players[reader.ReadInt32()];
                player.Color = new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                break;
            case ServerPackets.map:
                // The three lengths are read in order as the x, y and layer counts, since C#
                // evaluates arguments from left to right.
                int[,,] tiles = new int[reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()];
                for (int x = 0; x < tiles.GetLength(0); x++)
                    for (int y = 0; y < tiles.GetLength(1); y++)
                        for (int layer = 0; layer < tiles.GetLength(2); layer++)
                            tiles[x, y, layer] = reader.ReadInt32();
                ServerLobbyManager.instance.tiles = tiles;
                break;
            case ServerPackets.startGameScene:
                SceneManager.LoadScene("GameScene");
                break;
            case ServerPackets.spawnUnit:
                GameManager.instance.SpawnUnit(reader.ReadInt32(), reader.ReadInt32(), ReadPos());
                break;
            case ServerPackets.unitMovement:
                PlayerManager mover = GameManager.instance.players[reader.ReadInt32()];
                Vector2Int from = ReadPos(), to = ReadPos();
                // Only the mover's first unit standing on the from tile is moved. Move sends a
                // packet only for a local player's unit, so a remote move is not sent back.
                foreach (Interacable i in mover.Interactables)
                {
                    if (i is Unit unit && GameManager.instance.ToVector2Int(unit.transform.position) == from)
                    {
                        unit.Move(to);
                        break;
                    }
                }
                break;
        }
    }

    private Vector2Int ReadPos()
    {
        return new Vector2Int(reader.ReadInt32(), reader.ReadInt32());
    }
}
