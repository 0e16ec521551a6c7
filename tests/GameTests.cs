/*
 * Drives the game end to end. Each test calls Program.Start, either directly or through StartGame,
 * and sends text commands such as "click", "tile", "key" and "wait" through Program.Run. It then
 * checks the scene by finding objects by name and reading component fields. The helpers share the
 * engine's static lists, the singletons GameManager.instance, ServerLobbyManager.instance and
 * Client.instance, and Console output. Because of that shared state, parallel test runs are turned
 * off below. StartGame fixes the setup order: load Lobby, join both players, choose the map tiles,
 * load GameScene, run the optional hook, then wait.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine and the scripts keep static state
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static string Run(string line) => Program.Run(line);
    static GameObject Find(string name) => GameObject.Find(name);
    static string Text(string name) => Find(name).GetComponentInChildren<TextMeshProUGUI>().text;

    // The game started from a lobby of Ann (local, id 1) and Bob, as the server starts it
    internal static GameManager StartGame(int[,,] tiles = null, Action beforeStart = null)
    {
        Program.Start();
        SceneManager.LoadScene("Lobby");
        Run("wait 1");
        ServerLobbyManager lobby = ServerLobbyManager.instance;
        lobby.JoinPlayer(1, "Ann");
        lobby.JoinPlayer(2, "Bob");
        // This is set before GameScene is loaded, and GameStartsWithTheLobbysMapAndPlayers expects
        // Ann, id 1, to come out as the local player.
        Client.instance.myId = 1;
        lobby.tiles = tiles ?? lobby.MapPrefab.GenerateMap();
        SceneManager.LoadScene("GameScene");
        beforeStart?.Invoke();
        Run("wait 2");
        return GameManager.instance;
    }

    /// <summary>
    /// Spawns for player 1, the local player, and looks the unit up by tile only after one wait.
    /// Unit id 0 gives a Settler and id 1 a Warrior, as ServerUnitsSpawnByIdForTheirPlayer shows.
    /// </summary>
    static Unit Spawn(int unitId, int x, int y)
    {
        GameManager.instance.SpawnUnit(1, unitId, new Vector2Int(x, y));
        Run("wait 1");
        return GameManager.instance.GetUnit(new Vector2Int(x, y));
    }

    /// <summary>
    /// Founds a village at (x, y) by spawning a Settler there, selecting its tile and clicking
    /// Settle. On success the settler is gone afterwards; inside an existing village it stays.
    /// </summary>
    static void Settle(int x, int y)
    {
        Spawn(0, x, y);
        Run($"tile {x} {y}");
        Run("click Settle");
        Run("wait 1");
    }

    /// <summary>
    /// Gives a fresh Technology sharing only the name of an existing one. Adding it to
    /// GameManager.technologies leaves two technologies with one name.
    /// </summary>
    static Technology Copy(Technology technology)
    {
        Technology copy = ScriptableObject.CreateInstance<Technology>();
        copy.name = technology.name;
        return copy;
    }

    /// <summary>
    /// Redirects Console output, where the stub Debug writes, so the test can search what was
    /// logged after this call.
    /// </summary>
    static StringWriter CaptureLog()
    {
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        return log;
    }

    [Fact]
    public void MenuSwitchesPanelsLoadsTheGameAndQuits()
    {
        Program.Start();
        Run("click Join Server");
        Assert.NotNull(Find("JoinServerMenu"));
        Assert.Null(Find("MainMenu"));
        Run("key Cancel");
        Assert.NotNull(Find("MainMenu"));
        Assert.Null(Find("JoinServerMenu"));
        Run("click Exit");
        Assert.True(Application.quitRequested);
        // Exit only sets Application.quitRequested in the stub, so the menu is still live and New
        // Game can be clicked afterwards.
        Run("click New Game");
        Assert.NotNull(Find("GameManager"));
        Assert.Null(Find("MainMenu"));
    }

    [Fact]
    public void GameStartsWithTheLobbysMapAndPlayers()
    {
        StringWriter log = CaptureLog();
        GameManager game = StartGame(null, () => GameManager.instance.technologies.Add(Copy(Technology.ByName("Mining"))));
        int[,,] tiles = ServerLobbyManager.instance.tiles;
        for (int x = 0; x < 8; x++)
        {
            for (int y = 0; y < 8; y++)
            {
                // Each tile shows the first tile of the biom named by its layer-0 index, and every
                // tile starts under a cloud.
                Assert.Equal(game.map.Bioms[tiles[x, y, 0]].tiles[0], game.map.tiles[x, y].tileInfo);
                Assert.True(game.player.clouds[x, y].gameObject.activeSelf);
            }
        }
        Assert.Equal(new[] { "Ann (Local)", "Bob(Network)" }, game.players.Values.Select(p => p.name));
        Assert.Equal(game.players[1], game.player.manager);
        Assert.NotNull(Find("Research"));
        Assert.Equal("Turn 1 / 30", Text("Turn"));
        // The duplicate Mining added in the hook before the wait is reported by name in the log.
        Assert.Contains("more than one technology with the name Mining", log.ToString());
    }

    [Fact]
    public void ServerUnitsSpawnByIdForTheirPlayer()
    {
        GameManager game = StartGame();
        game.SpawnUnit(1, 1, new Vector2Int(1, 1));
        game.SpawnUnit(2, 0, new Vector2Int(6, 6));
        Run("wait 1");
        Assert.Equal("Warrior(Clone)", game.GetUnit(new Vector2Int(1, 1)).name);
        Unit other = (Unit)game.players[2].Interactables.Single();
        Assert.IsType<Settler>(other);
        // The other player's unit has no UI; the Object == operator treats an unset or destroyed
        // reference as null.
        Assert.True(other.UI == null);
        // Ann's warrior at (1, 1) uncovers the cloud at (0, 0), while Bob's settler at (6, 6)
        // leaves that tile covered for Ann.
        Assert.False(game.player.clouds[0, 0].gameObject.activeSelf);
        Assert.True(game.player.clouds[6, 6].gameObject.activeSelf);
    }

    [Fact]
    public void SelectedUnitMovesWithinItsMovesOntoStandableTiles()
    {
        int[,,] tiles = new int[8, 8, 2];
        // A non-zero layer 1 makes (3, 3) unstandable, so clicking it below clears the focus
        // instead of moving the settler.
        tiles[3, 3, 1] = 1;
        GameManager game = StartGame(tiles);
        Unit warrior = Spawn(1, 2, 2), settler = Spawn(0, 1, 1);
        Run("tile 2 2");
        Assert.Same(warrior, game.player.focus);
        // WorldCanvas holds 21 children while the warrior is selected; after its move they are all
        // gone again.
        Assert.Equal(21, Find("WorldCanvas").transform.childCount);
        Assert.DoesNotContain(new Vector2Int(4, 4), warrior.GetMoveablePos());
        Run("tile 1 1");
        Assert.Same(settler, game.player.focus);
        Run("tile 3 3");
        Assert.Null(game.player.focus);
        Run("tile 2 2");
        Run("tile 5 5");
        // (5, 5) is out of reach, so the warrior stays put. Tile (x, y) sits at world position (x,
        // 0, y).
        Assert.Equal(new Vector3(2, 0, 2), warrior.transform.position);
        Run("tile 2 2");
        Run("tile 4 2");
        Assert.Equal(new Vector3(4, 0, 2), warrior.transform.position);
        Assert.Equal(2, warrior.moves);
        // After moving to (4, 2), the warrior uncovers clouds two tiles further east, such as (6,
        // 4).
        Assert.False(game.player.clouds[6, 4].gameObject.activeSelf);
        Assert.Empty(warrior.GetMoveablePos());
        Assert.Equal(0, Find("WorldCanvas").transform.childCount);
    }

    [Fact]
    public void NextTurnCountsUpResetsMovesAndCallsVillagesFirst()
    {
        GameManager game = StartGame(new int[8, 8, 2]);
        Unit warrior = Spawn(1, 0, 0);
        Run("tile 0 0");
        Run("tile 2 2");
        Settle(5, 5);
        Run("click Next Turn");
        Assert.Equal("Turn 2 / 30", Text("Turn"));
        Assert.Equal(0, warrior.moves);
        Assert.Contains(new Vector2Int(4, 4), warrior.GetMoveablePos());
        // OnStartTurn is private and read by reflection. Its first subscriber must be the village
        // founded by Settle, so villages get the turn start before the other listeners.
        Delegate turn = (Delegate)typeof(GameManager).GetField("OnStartTurn", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
        Assert.IsType<VillageController>(turn.GetInvocationList()[0].Target);
    }

    [Fact]
    public void SettlerFoundsAVillageButNotInsideAnother()
    {
        GameManager game = StartGame(new int[8, 8, 2]);
        Settle(4, 4);
        VillageController village = Object.FindObjectsOfType<VillageController>().Single();
        Assert.Equal("Village Ground", game.map.tiles[4, 4].tileInfo.name);
        Assert.True(game.map.tiles[4, 4].villageOnTile);
        // The village claims the tiles around (4, 4): (5, 3) is inside it, while (6, 4), two tiles
        // away, is not.
        Assert.Same(village, game.map.tiles[5, 3].village);
        Assert.Null(game.map.tiles[6, 4].village);
        Assert.Equal(12, Find("WorldCanvas").transform.Cast<Transform>().Count(t => t.name.StartsWith("Village Border")));
        Assert.Null(game.GetUnit(new Vector2Int(4, 4)));
        Assert.Same(village, game.player.manager.Interactables.Single());

        // (5, 5) lies inside the first village, so settling there fails and the settler remains on
        // its tile.
        Settle(5, 5);
        Assert.Single(Object.FindObjectsOfType<VillageController>());
        Assert.IsType<Settler>(game.GetUnit(new Vector2Int(5, 5)));
    }

    [Fact]
    public void VillageTilesOfferModificationsWhoseTechnologyIsResearched()
    {
        GameManager game = StartGame(new int[8, 8, 2]);
        Settle(4, 4);
        Run("tile 6 6");
        // (6, 6) is outside the village, so clicking it opens no resource UI.
        Assert.Null(Find("RecourceUI"));
        Run("tile 5 5");
        // Before any research, one modification is offered; after Mining is researched, (3, 3)
        // offers two.
        Assert.Equal(1, Find("Buttons").transform.childCount);
        Run("click Build(Clone)");
        Assert.Equal("Build Farm for 1 Production Coins?", Text("Panel"));
        Run("click Yes");
        Assert.Equal("Farm", game.map.tiles[5, 5].tileInfo.name);
        Assert.Null(Find("RecourceUI"));

        Run("click Research");
        Run("click Mining");
        Run("click Yes");
        Run("click Close Research");
        Run("tile 3 3");
        Assert.Equal(2, Find("Buttons").transform.childCount);
        Run("click Build(Clone)");
        Run("click Yes");
        Assert.Equal("Mine", game.map.tiles[3, 3].tileInfo.name);
    }

    [Fact]
    public void ResearchUnlocksANodeOnceItsPrerequisitesAreResearched()
    {
        GameManager game = StartGame();
        Run("click Research");
        Button mining = Find("Mining").GetComponent<Button>(), smithing = Find("Smithing").GetComponent<Button>();
        Assert.True(mining.interactable);
        Assert.False(smithing.interactable);
        Assert.NotNull(Find("Arrow(Clone)"));
        // Smithing stays locked until Mining is researched, so clicking it opens no confirmation
        // Panel.
        Run("click Smithing");
        Assert.Null(Find("Panel"));
        Run("click Mining");
        Assert.Equal("Research Mining for 1 Production Coins?", Text("Panel"));
        Assert.False(game.player.IsResearched(Technology.ByName("Mining")));
        Run("click Yes");
        Assert.True(game.player.IsResearched(Technology.ByName("Mining")));
        Assert.True(smithing.interactable);
    }

    [Fact]
    public void CancelTogglesThePauseMenuUnlessAnotherMenuIsOpen()
    {
        StartGame();
        Run("key Cancel");
        Assert.NotNull(Find("PauseMenu"));
        Run("key Cancel");
        Assert.Null(Find("PauseMenu"));
        Run("click Research");
        // While the research menu is open, Cancel does not open the pause menu.
        Run("key Cancel");
        Assert.Null(Find("PauseMenu"));
        Run("click Close Research");
        Run("key Cancel");
        Run("click Continue");
        Assert.Null(Find("PauseMenu"));
        Run("key Cancel");
        Run("click Exit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void MapGeneratesBiomsAndTurnsTilesBackToTheirBiomsBase()
    {
        int[,,] tiles = new int[8, 8, 2];
        tiles[1, 1, 1] = 1;
        MapController map = StartGame(tiles).map;
        int[,,] generated = map.GenerateMap();
        Assert.Equal(new[] { 8, 8, 2 }, new[] { generated.GetLength(0), generated.GetLength(1), generated.GetLength(2) });
        // A generated map has the 8×8×2 shape, with every value from 0 to 2.
        Assert.All(generated.Cast<int>(), b => Assert.InRange(b, 0, 2));
        Assert.False(map.TileStandable(new Vector2Int(1, 1)));
        Assert.True(map.TileStandable(new Vector2Int(2, 1)));

        // Swapping in another tile of biom 0 keeps the tile's biom. ReplaceToBase then restores
        // that biom's base tile, here Grass.
        map.SwitchTile(map.Bioms[0].tiles[2], new Vector2Int(2, 2));
        Assert.Same(map.Bioms[0], map.getBiom(new Vector2Int(2, 2)));
        map.ReplaceToBase(new Vector2Int(2, 2));
        Assert.Equal("Grass", map.GetTileHandler(new Vector2Int(2, 2)).tileInfo.name);
    }

    [Fact]
    public void MapTooSmallForItsBiomsIsRefused()
    {
        MapController map = StartGame().map;
        StringWriter log = CaptureLog();
        // The copy is made under an inactive holder, so its size can be set to 5×5 before anything
        // wakes. Activating the holder then sends Awake, and no frame runs afterwards, so the
        // refusal is logged from that wake-up.
        GameObject holder = new GameObject("Holder");
        holder.SetActive(false);
        Object.Instantiate(map, holder.transform).size = new Vector2Int(5, 5);
        holder.SetActive(true);
        Assert.Contains("The size of the map is to small to fit the amount of bioms!", log.ToString());
    }

    [Fact]
    public void TileModelsBobSpinAndTurn()
    {
        MapController map = StartGame(new int[8, 8, 2]).map;
        map.SwitchTile(map.Bioms[0].tiles[2], new Vector2Int(0, 0));
        Run("wait 2");
        // The first grandchild of tile (1, 1) and the first child of the switched tile at (0, 0)
        // are sampled. After ten more waits, each must have moved or rotated.
        Transform sign = map.tiles[1, 1].transform.GetChild(0).GetChild(0), wheel = map.tiles[0, 0].transform.GetChild(0);
        Vector3 position = sign.localPosition;
        Quaternion spin = sign.localRotation, turn = wheel.localRotation;
        Run("wait 10");
        Assert.NotEqual(position, sign.localPosition);
        Assert.NotEqual(spin, sign.localRotation);
        Assert.NotEqual(turn, wheel.localRotation);
    }
}
