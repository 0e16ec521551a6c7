/*
 * Sets up and runs a match scene. On Start it shows the turn counter, builds the map from the
 * lobby's tile data, creates a Pathfinder over that map, warns about duplicate technology names
 * and spawns one player object per lobby player. Awake sets the static instance, and other
 * components use it to reach the map, the prefabs and the local PlayerController. NextTurn raises
 * the counter, resets the local player's moves and then raises OnStartTurn, which calls each
 * Interacable registered through AddNextTurnCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    [Header("Unit Prefabs")]
    [SerializeField] private List<Unit> prefabs = new List<Unit>();

    public MapController map;
    public GameObject LocalPlayerPrefab;
    public GameObject NetworkPlayerPrefab;

    public Pathfinder pathfinder;

    public readonly int maxTurn = 30;
    private int currentTurn;

    public PlayerController player { get; private set; }
    public Dictionary<int, PlayerManager> players;

    [Header("Technologies")]
    [SerializeField] private List<Technology> _technologies = new List<Technology>();

    private void Awake()
    {
        // SINGLETON!
        if (instance != null) { Debug.LogWarning("More than one instance of GameManager found!"); return; }
        // Only the first GameManager to wake becomes instance; a later one logs a warning and
        // returns before this line but stays in the scene.
        instance = this;
    }

    public List<Unit> unitPrefabs { get => prefabs; }
    public List<Technology> technologies { get => _technologies; }

    [Header("UI/UX")]
    public GlobalUIHandler GlobalUI;

    public GameObject InfoSign;
    public GameObject TileFrame;

    public GameObject ButtonPrefab;

    public GameObject CoinPrefab;


    private void Start()
    {
        // Turn Info for GUI
        currentTurn = 1;
        GlobalUI.SetTurnInfo(currentTurn, maxTurn);

        // Map-Creating
        map.Build(ServerLobbyManager.instance.tiles);
        // Created after map.Build, once the tiles array exists.
        pathfinder = new Pathfinder(map);

        foreach (Technology technology in technologies)
        {
            string name = technology.name;
            foreach (Technology comp in technologies)
            {
                if (technology == comp) continue;
                // Every ordered pair is compared, so two technologies sharing a name give two
                // warnings, one from each side; duplicates are only reported.
                if (name == comp.name) Debug.LogWarning("There are more than one technology with the name " + name + " assigned");
            }
        }

        // Spawned last because PlayerController.Awake reads map.size while the local player prefab
        // is being instantiated.
        SpawnPlayers();
    }

    private void SpawnPlayers()
    {
        players = new Dictionary<int, PlayerManager>();
        foreach (PlayerLobbyManager player in ServerLobbyManager.instance.players.Values)
        {
            GameObject playerObj;
            // Only the lobby entry matching this client's ID gets the local prefab and is stored
            // as player; every other entry gets the network prefab.
            if (player.ID == Client.instance.myId)
            {
                playerObj = Instantiate(LocalPlayerPrefab, transform);
                this.player = playerObj.GetComponent<PlayerController>();
                playerObj.name = player.Username + " (Local)";
            }
            else
            {
                playerObj = Instantiate(NetworkPlayerPrefab, transform);
                playerObj.name = player.Username + "(Network)";
            }

            PlayerManager manager = playerObj.AddComponent<PlayerManager>();
            manager.ID = player.ID;
            manager.username = player.Username;
            // Keyed by lobby player ID; Add throws on a repeated ID.
            players.Add(player.ID, manager);
        }
    }

    public Unit GetUnitPrefab(string name)
    {
        foreach (Unit unit in unitPrefabs)
        {
            if (unit.name == name) return unit;
        }
        return null;
    }

    /// <summary>
    /// The unit is parented to the player's object and placed on the y=0 plane, so grid (3,4)
    /// becomes (3,0,4). With spawnWithMoves false, moves starts at stats.movesPerTurn, and
    /// ResetMoves sets it back to 0 on the local player's next turn. Non-local units lose their UI
    /// object.
    /// </summary>
    public void SpawnUnit(PlayerManager player, Unit unitPrefab, Vector2Int pos, bool spawnWithMoves = true)
    {
        Unit unit = Instantiate(unitPrefab, player.transform).GetComponent<Unit>();
        unit.transform.position = new Vector3(pos.x, 0, pos.y);
        if(spawnWithMoves == false) unit.moves = unit.stats.movesPerTurn;
        player.AddInteractable(unit);

        if (!player.isLocal)
        {
            Destroy(unit.UI.gameObject);
        }
    }

    public void SpawnUnit(int _playerId, int _unitId, Vector2Int pos, bool spawnWithMoves = true)
    {
        // _playerId must be a key in players and _unitId an index into unitPrefabs in its
        // serialized order, or the lookup throws.
        PlayerManager _player = players[_playerId];
        Unit _unitPrefab = unitPrefabs[_unitId].GetComponent<Unit>();

        SpawnUnit(_player, _unitPrefab, pos, spawnWithMoves);
    }

    public void SpawnInteractable(Interacable interactablePrefab, TileHandler tile)
    {
        // The tile position is truncated to a cell and shifted half a tile, so a tile at (3,0,4)
        // places the object at (3.5,0,4.5); it is registered with the local player's manager.
        Vector2 offset = instance.ToVector2Int(tile.transform.position) + Vector2.one * .5f;
        Interacable interactable = Instantiate(interactablePrefab.gameObject, tile.transform).GetComponent<Interacable>();
        interactable.transform.position = new Vector3(offset.x, 0, offset.y);
        player.manager.AddInteractable(interactable);
    }

    public delegate void StartTurn();
    public event StartTurn OnStartTurn;
    public void AddNextTurnCallback(Interacable i)
    {
        // Village callbacks go to the front of the invocation list and all others go to the end.
        // If a unit is added and then a village, OnStartTurn calls the village first.
        if (i is VillageController) OnStartTurn = new StartTurn(i.StartTurn) + OnStartTurn;
        else OnStartTurn += i.StartTurn;
    }


    public void NextTurn()
    {
        currentTurn++;
        GlobalUI.SetTurnInfo(currentTurn, maxTurn);
        player.StartTurn();
        OnStartTurn();
    }

    /// <summary>
    /// Searches only direct children of the local player's object and needs an exact match with
    /// (pos.x,0,pos.y); returns null when nothing matches.
    /// </summary>
    public Interacable GetInteractable(Vector2Int pos)
    {
        foreach (Transform child in player.transform)
        {
            Interacable interactable = child.GetComponent<Interacable>();
            if (interactable != null)
            {
                if (interactable.transform.position == new Vector3(pos.x, 0, pos.y)) return interactable;
            }
        }
        return null;
    }

    public Unit GetUnit(Vector2Int pos)
    {
        foreach (Transform child in player.transform)
        {
            Unit unit = child.GetComponent<Unit>();
            if (unit != null)
            {
                if (unit.transform.position == new Vector3(pos.x, 0, pos.y)) return unit;
            }
        }
        return null;
    }

    public delegate void Research();
    public event Research OnResearch;
    public void ResearchCallback()
    {
        OnResearch();
    }

    public Vector2Int ToVector2Int(Vector3 pos)
    {
        // Drops y and truncates toward zero, so (2.7, 1, -0.5) gives (2, 0).
        return new Vector2Int((int)pos.x, (int)pos.z);
    }

    public Vector3 ToVector3(Vector2Int pos)
    {
        return new Vector3(pos.x, 0f, pos.y);
    }
}
