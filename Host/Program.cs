// The start: builds in code what the game's scenes and prefabs hold, as Unity would load them,
// then runs one command a line from standard input and a frame after each.
using System;
using System.Reflection;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Start();
        // The loop stops at end of input or once the game has asked to quit, whichever comes
        // first. Each command's output is written as it is, and carries its own line breaks where
        // it has any.
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) Console.Write(Run(line));
    }

    // Registers the scenes by build index and loads the main menu
    public static void Start()
    {
        Engine.Reset();
        // The order of AddScene sets the build indices: MainMenu is 0, GameScene is 1 and Lobby is
        // 2, so LoadScene(0) opens the main menu.
        SceneManager.AddScene("MainMenu", MainMenu);
        SceneManager.AddScene("GameScene", GameScene);
        SceneManager.AddScene("Lobby", Lobby);
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    // click NAME, type NAME TEXT, key BUTTON, tile X Y, wait N, show [NAME]
    public static string Run(string line)
    {
        // Splitting at most once keeps everything after the first space as one argument. For
        // example, "type Username Some Name" gives the command "type" and the argument "Username
        // Some Name". A line with no space gives an empty argument.
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : "", output = "";
        // Every command runs at least one frame afterwards, even an unknown or failing one. Only
        // wait changes the count, and "wait 0" runs none.
        int frames = 1;
        // Any exception is logged, the frames still run and the output stays empty. Examples are a
        // name that GameObject.Find does not find, which gives null and then a null reference, or
        // a number that int.Parse rejects.
        try
        {
            switch (words[0])
            {
                case "click":
                    Button button = GameObject.Find(arg).GetComponent<Button>();
                    // Calling onClick directly would skip the interactable check that a real click
                    // goes through, so it is made here. A disabled button takes the click
                    // silently.
                    if (button.interactable) button.onClick.Invoke();
                    break;
                case "type":
                    string[] field = arg.Split(' ', 2);
                    // A field given with no text after its name is cleared to an empty string.
                    GameObject.Find(field[0]).GetComponent<InputField>().text = field.Length > 1 ? field[1] : "";
                    break;
                case "key":
                    Input.Press(arg);
                    break;
                case "tile":
                    string[] xy = arg.Split(' ');
                    // The tiles array is indexed [x, y]. SendMessage reaches the private
                    // TileHandler.OnMouseDown on that tile, standing in for a mouse click. Outside
                    // the game scene there is no GameManager instance, so this throws and is
                    // logged.
                    GameManager.instance.map.tiles[int.Parse(xy[0]), int.Parse(xy[1])].gameObject.SendMessage("OnMouseDown");
                    break;
                case "wait":
                    frames = int.Parse(arg);
                    break;
                case "show":
                    StringBuilder text = new StringBuilder();
                    // With no argument, every root (an object without a parent) is printed with
                    // its subtree. With a name, every object of that name is printed with its
                    // subtree, wherever it sits in the hierarchy.
                    foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
                    {
                        if (arg == "" ? t.parent == null : t.name == arg) Show(t, "", text);
                    }
                    output = text.ToString();
                    break;
                default:
                    output = "Unknown command: " + line + "\n";
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }
        for (int i = 0; i < frames; i++)
        {
            // No sleep comes before the first frame, so a one-frame command returns at once.
            // Further frames of a wait are spaced by 16 ms of sleep.
            if (i > 0) Thread.Sleep(16);
            Engine.Frame();
        }
        return output;
    }

    /// <summary>
    /// Prints one line per active object, indented two spaces per depth. Each line holds the name
    /// and world position, then any TextMeshProUGUI or InputField text in quotes, any Image color,
    /// and a mark for a disabled button. The early return sits before the children are walked, so
    /// an inactive object hides its whole subtree.
    /// </summary>
    static void Show(Transform t, string indent, StringBuilder text)
    {
        if (!t.gameObject.activeSelf) return;
        text.Append(indent + t.name + " " + t.position);
        if (t.GetComponent<TextMeshProUGUI>() != null) text.Append(" \"" + t.GetComponent<TextMeshProUGUI>().text + "\"");
        if (t.GetComponent<InputField>() != null) text.Append(" \"" + t.GetComponent<InputField>().text + "\"");
        if (t.GetComponent<Image>() != null) text.Append(" " + t.GetComponent<Image>().color);
        Button button = t.GetComponent<Button>();
        if (button != null && !button.interactable) text.Append(" not interactable");
        text.AppendLine();
        foreach (Transform child in t) Show(child, indent + "  ", text);
    }

    // An object of a scene, under its parent
    static GameObject Obj(string name, Transform parent, bool ui = false)
    {
        // UI objects get a RectTransform in place of the plain Transform.
        GameObject obj = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        obj.transform.SetParent(parent);
        return obj;
    }

    /// <summary>
    /// Every component added this way sits on a UI object, including the Canvas and Image objects.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent, true).AddComponent<T>();
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text = "")
    {
        TextMeshProUGUI label = Add<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent, UnityAction click = null)
    {
        Button button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        // The label shows the button's own name, so the name given here is both what click looks
        // up and what show prints inside the button.
        Text("Label", button.transform, name);
        // A button made without a listener does nothing when clicked, unless other code adds a
        // listener. The build button prefab and the research nodes are made this way.
        if (click != null) button.onClick.AddListener(click);
        return button;
    }

    // A scene's root, inactive until all its fields are set
    static Transform Root(string name)
    {
        GameObject root = new GameObject(name);
        // Components added to an inactive object do not run Awake until SetActive(true). The
        // fields set in between are therefore already in place when the scripts wake.
        root.SetActive(false);
        return root.transform;
    }

    // Prefabs lie under an inactive object, out of the scene's life
    static Transform Prefabs(Transform root)
    {
        GameObject prefabs = Obj("Prefabs", root);
        // Objects under an inactive parent run no Awake, Start or Update, so these templates stay
        // idle while the scene runs.
        prefabs.SetActive(false);
        return prefabs.transform;
    }

    // A field that the inspector sets
    static void Set(object target, string field, object value)
    {
        // Only non-public instance fields are found this way. A public or misspelled field name
        // makes GetField return null, and SetValue then throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static T Asset<T>(string name) where T : ScriptableObject, new()
    {
        T asset = ScriptableObject.CreateInstance<T>();
        // The asset's name is what Technology.ByName compares against.
        asset.name = name;
        return asset;
    }

    /// <summary>
    /// The modifications are the tiles this tile can be turned into. A technology of "" needs no
    /// research, since TileHandler's click accepts an empty requirement through IsNullOrEmpty.
    /// </summary>
    static Tile Tile(string name, bool standable, GameObject model, string technology = "", params Tile[] modifications)
    {
        Tile tile = Asset<Tile>(name);
        tile.standable = standable;
        tile.tilePrefab = model;
        tile.requiredTechnology = technology;
        tile.modifications = modifications;
        return tile;
    }

    static MapController Map(Transform parent, Transform prefabs)
    {
        MapController map = Obj("Map", parent).AddComponent<MapController>();
        // The map is 8 by 8 tiles.
        map.size = new Vector2Int(8, 8);
        map.tilesParent = Obj("Tiles", map.transform).transform;
        map.worldCanvas = Add<Canvas>("WorldCanvas", map.transform);
        // A quarter turn about x lays the world canvas flat over the ground.
        map.worldCanvas.transform.localRotation = Quaternion.Euler(90, 0, 0);
        // Set is needed here because Highlight and borderPrefab are non-public fields of
        // MapController.
        Set(map, "Highlight", Add<Image>("Highlight", prefabs).gameObject);
        Set(map, "borderPrefab", Add<Image>("Border", prefabs).gameObject);

        // Blank models: a sign that bobs and spins, a wheel that turns
        GameObject model = Obj("Model", prefabs);
        InfoSignHandler sign = model.AddComponent<InfoSignHandler>();
        sign.verticalSpeed = 1;
        sign.verticalOffset = .2f;
        sign.rotationSpeed = .5f;
        Obj("Sign", model.transform);
        GameObject wheel = Obj("Wheel", prefabs);
        wheel.AddComponent<Rotate>().rpm = 10;

        Tile farm = Tile("Farm", true, wheel);
        // Only Mine needs a technology, Mining, which matches one of the names the game scene
        // registers.
        Tile mine = Tile("Mine", true, wheel, "Mining");
        // Farm and Mine appear twice: as the modifications of Grass, and as entries of the first
        // biom after its base tile Grass and the Mountain tile. Forest and Desert form bioms of a
        // single tile.
        Tile[][] bioms =
        {
            new[] { Tile("Grass", true, model, "", mine, farm), Tile("Mountain", false, model), farm, mine },
            new[] { Tile("Forest", true, model) },
            new[] { Tile("Desert", true, model) }
        };
        map.Bioms = new Biom[bioms.Length];
        for (int i = 0; i < bioms.Length; i++)
        {
            map.Bioms[i] = Asset<Biom>("Biom " + i);
            map.Bioms[i].tiles = bioms[i];
            // Every biom gets the same count of 10.
            map.Bioms[i].count = 10;
        }
        return map;
    }

    static void MainMenu()
    {
        // The Client sits outside the menu root and is activated before it. Its Awake therefore
        // sets Client.instance and keeps the object across later scene loads before any menu
        // script runs.
        GameObject client = new GameObject("Client");
        client.SetActive(false);
        client.AddComponent<Client>();

        Transform root = Root("MainMenuManager");
        MainMenuManager menu = root.gameObject.AddComponent<MainMenuManager>();
        menu.MainMenu = Obj("MainMenu", root, true);
        Button("New Game", menu.MainMenu.transform, menu.NewGame);
        Button("Join Server", menu.MainMenu.transform, menu.OpenJoinServerMenu);
        Button("Exit", menu.MainMenu.transform, menu.Exit);
        menu.JoinServerMenu = Obj("JoinServerMenu", root, true);
        menu.JoinServerMenu.SetActive(false);
        menu.ipAdress = Add<InputField>("IP", menu.JoinServerMenu.transform);
        menu.username = Add<InputField>("Username", menu.JoinServerMenu.transform);
        Button("Join", menu.JoinServerMenu.transform, menu.JoinServer);
        Button("Back", menu.JoinServerMenu.transform, menu.OpenMainMenu);

        client.SetActive(true);
        root.gameObject.SetActive(true);
    }

    static void Lobby()
    {
        Transform root = Root("ServerLobbyManager");
        Transform prefabs = Prefabs(root);
        ServerLobbyManager lobby = root.gameObject.AddComponent<ServerLobbyManager>();
        lobby.PlayerList = Obj("PlayerList", root, true).transform;
        // The item's own Image carries the player color, and its one TextMeshProUGUI child carries
        // the name. PlayerLobbyManager reaches them through GetComponent and
        // GetComponentInChildren.
        lobby.PlayerLobbyItemPrefab = Add<PlayerLobbyManager>("Player", prefabs).gameObject;
        lobby.PlayerLobbyItemPrefab.AddComponent<Image>();
        Text("Name", lobby.PlayerLobbyItemPrefab.transform);
        // The Image that Button adds is what PlayerLobbyManager.Ready recolors on this button.
        lobby.ReadyButton = Button("Ready", root, lobby.ReadyButtonClicked).gameObject;
        Button("Color", root, lobby.NewRandomColor);
        // The lobby's map lies under the inactive prefabs object, so it runs no Start of its own.
        // Client calls GenerateMap on it when the server's welcome arrives.
        lobby.MapPrefab = Map(prefabs, prefabs);
        root.gameObject.SetActive(true);
    }

    static void GameScene()
    {
        Transform root = Root("GameScene");
        Transform prefabs = Prefabs(root);
        GameManager game = Obj("GameManager", root).AddComponent<GameManager>();
        game.map = Map(root, prefabs);
        // These names match the research nodes and the Mine tile's requirement, so
        // Technology.ByName can find them.
        foreach (string name in new[] { "Basics", "Mining", "Smithing" }) game.technologies.Add(Asset<Technology>(name));

        // Global UI: turn, next turn, pause menu and the resource UI
        GlobalUIHandler ui = game.GlobalUI = Add<GlobalUIHandler>("GlobalUI", root);
        // The turn text goes into a non-public field, hence the use of Set.
        Set(ui, "turnInfo", Text("Turn", ui.transform));
        Button("Next Turn", ui.transform, game.NextTurn);
        ui.pauseMenu = Obj("PauseMenu", ui.transform, true);
        ui.pauseMenu.SetActive(false);
        Button("Continue", ui.pauseMenu.transform, ui.Continue);
        Button("Settings", ui.pauseMenu.transform, ui.Settings);
        Button("Exit", ui.pauseMenu.transform, ui.Exit);
        ui.RecourceUI = Obj("RecourceUI", ui.transform, true);
        ui.RecourceUI.SetActive(false);
        Obj("Buttons", ui.RecourceUI.transform, true);
        Button("Close", ui.RecourceUI.transform, ui.HideRecourceUI);
        game.ButtonPrefab = Button("Build", prefabs).gameObject;
        Add<Image>("Icon", game.ButtonPrefab.transform);
        game.InfoSign = Obj("InfoSign", prefabs);
        game.TileFrame = Obj("TileFrame", prefabs);
        game.CoinPrefab = Obj("Coin", prefabs);

        // Units: a settler that founds villages, a warrior
        Village village = Asset<Village>("Village");
        // Only the VillageController's object is kept as the village prefab.
        village.prefab = Obj("Village", prefabs).AddComponent<VillageController>().gameObject;
        village.groundTile = Tile("Village Ground", true, Obj("Houses", prefabs));
        Settler settler = Obj("Settler", prefabs).AddComponent<Settler>();
        settler.village = village;
        settler.UI = Add<Canvas>("Settler UI", settler.transform).gameObject;
        // Settle is the settler's only button, while the warrior's canvas stays empty.
        Button("Settle", settler.UI.transform, settler.Settle);
        Unit warrior = Obj("Warrior", prefabs).AddComponent<Unit>();
        warrior.UI = Add<Canvas>("Warrior UI", warrior.transform).gameObject;
        settler.stats = Asset<UnitStats>("Settler Stats");
        warrior.stats = Asset<UnitStats>("Warrior Stats");
        // Of the two stats assets, only the warrior's movesPerTurn is set here, to 2.
        warrior.stats.movesPerTurn = 2;
        game.unitPrefabs.Add(settler);
        game.unitPrefabs.Add(warrior);

        // Players: the local one with its clouds, research tree and permission menu
        game.NetworkPlayerPrefab = Obj("Network Player", prefabs);
        PlayerController player = Obj("Local Player", prefabs).AddComponent<PlayerController>();
        game.LocalPlayerPrefab = player.gameObject;
        Obj("CloudParent", player.transform);
        player.CloudPrefab = Obj("Cloud", prefabs).AddComponent<CloudController>().gameObject;
        player.UI = Obj("UI", player.transform, true);
        GameObject research = Obj("ResearchUI", player.UI.transform, true);
        research.SetActive(false);
        // Both lambdas capture the same research object, so these buttons show and hide that one
        // panel.
        Button("Research", player.UI.transform, () => research.SetActive(true));
        research.AddComponent<ResearchMenu>().arrowPrefab = Add<Image>("Arrow", prefabs).gameObject;
        Button("Close Research", research.transform, () => research.SetActive(false));
        ResearchNodeHandler previous = null;
        foreach (string name in new[] { "Basics", "Mining", "Smithing" })
        {
            Button node = Button(name, research.transform);
            // childCount is read after the node has been added, and research already holds Close
            // Research. The x positions therefore come out as 400, 600 and 800 for Basics, Mining
            // and Smithing.
            node.transform.localPosition = new Vector3(200 * research.transform.childCount, 0, 0);
            ResearchNodeHandler handler = node.gameObject.AddComponent<ResearchNodeHandler>();
            handler.technologyName = name;
            // Each node lists the node before it, so Basics gets an empty collection, Mining lists
            // Basics and Smithing lists Mining.
            handler.previous = previous == null ? new() : new() { previous };
            previous = handler;
        }
        PermissionMenuHandler permission = Add<PermissionMenuHandler>("AskPermissionUI", player.UI.transform);
        GameObject panel = Obj("Panel", permission.transform, true);
        panel.SetActive(false);
        permission.label = Text("Question", panel.transform);
        Button("Yes", panel.transform, permission.OnPermissionGiven);
        // "No" only hides the panel, while "Yes" calls OnPermissionGiven.
        Button("No", panel.transform, () => panel.SetActive(false));

        // The root is activated last, after every field above has been set.
        root.gameObject.SetActive(true);
    }
}
