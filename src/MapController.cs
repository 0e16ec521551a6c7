/*
 * Builds and edits the tile grid and draws overlays on a world-space canvas. Build turns an
 * int[x,y,2] array into TileHandler objects stored in tiles; layer 0 holds the biome index and
 * layer 1 the tile index within that biome, and GenerateMap fills such an array at random. Later
 * calls replace single tiles, find a tile's biome by the tile's name, place coloured move
 * highlights and draw square village borders. Highlights and borders are children of worldCanvas,
 * which Awake sizes to the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapController : MonoBehaviour
{
    public Canvas worldCanvas;

    [Space]
    [Header("UI")]
    [SerializeField] private GameObject Highlight = null;
    [SerializeField] private Color positiv = Color.blue;
    [SerializeField] private Color negativ = Color.red;

    [Space]
    [SerializeField] private GameObject borderPrefab = null;

    private List<GameObject> Highlights = new List<GameObject>();

    public Transform tilesParent;

    // TileMap Variables
    public Vector2Int size;

    // TileHandler Variables
    public Biom[] Bioms;

    [HideInInspector]
    public TileHandler[,] tiles;

    private int totalTiles;
    private TileHandler[,] next;
    private int currentTiles = 0;

    private void Awake()
    {
        // The sum of every biome's count must fit in the cell count: a 10x10 map allows counts
        // totalling up to 100, and a larger total makes Awake throw.
        if (!EnoughSize()) throw new Exception("The size of the map is to small to fit the amount of bioms!");
        if (tilesParent == null) tilesParent = transform;

        // Change size of canvas so its aligned perfectly
        RectTransform rect = worldCanvas.GetComponent<RectTransform>();
        // sizeDelta becomes the map size, such as (20,15) for a 20x15 map, which gives one canvas
        // unit per tile on each axis.
        rect.sizeDelta = size;

    }

    // Generates Map 
    public int[,,] GenerateMap()
    {
        int[,,] map = new int[size.x, size.y, 2];

        // x = rows, y = columns, a = tiles
        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                // Random.Range with ints excludes the upper bound, so the biome index is 0, 1 or
                // 2, and every cell uses tile 0 of its biome.
                map[x,y,0] = UnityEngine.Random.Range(0, 3);
                map[x, y, 1] = 0;
            }
        }
        return map;
    }

    public void Build(int[,,] _tiles)
    {
      
        int max_rows = _tiles.GetLength(0);
        int max_cols = _tiles.GetLength(1);

        // Old tile objects are destroyed before the array is replaced; Unity carries out Destroy
        // at the end of the frame, so until then the old objects still exist.
        Clear();
        tiles = new TileHandler[size.x, size.y];

        // x = rows, y = columns
        for (int x = 0; x < max_rows; x++)
        {
            for (int y = 0; y < max_cols; y++)
            {
                Vector2Int pos = new Vector2Int(x, y);
                // Layer 0 picks an entry of Bioms and layer 1 a tile of that biome:
                // _tiles[2,5,0]=1 with _tiles[2,5,1]=0 spawns Bioms[1].tiles[0] at (2,5).
                int biom = _tiles[x, y, 0];
                int tile = _tiles[x, y, 1];
                
                tiles[x, y] = SpawnTile(Bioms[biom].tiles[tile], pos);
            }
        }
    }

    /// <summary>
    /// True only if pos is at least distance away in straight-line distance from every entry. (0,0)
    /// and (3,4) are 5 apart, so distance 5 passes and 6 fails; an empty list passes.
    /// </summary>
    private bool KeepsDistance(Vector2Int pos, List<Vector2Int> others, int distance)
    {
        foreach (Vector2Int cmp in others)
        {
            if (Vector2Int.Distance(pos, cmp) < distance)
                return false;
        }
        return true;
    }

    /// <summary>
    /// The biome is looked up from the current tile's name before that tile is destroyed; then the
    /// biome's first tile is spawned in the same cell.
    /// </summary>
    public void ReplaceToBase(Vector2Int pos)
    {
        Biom biom = getBiom(pos);
        Destroy(tiles[pos.x, pos.y].gameObject);
        tiles[pos.x, pos.y] = SpawnTile(biom.tiles[0], pos);
    }



    public bool TileStandable(Vector2Int pos)
    {
        return GetTileHandler(pos).tileInfo.standable;
    }

    /// <summary>
    /// Indexes tiles directly, so positions outside the grid throw.
    /// </summary>
    public TileHandler GetTileHandler(Vector2Int pos) { return tiles[pos.x, pos.y].GetComponent<TileHandler>(); }

    public Biom getBiom(Vector2Int pos)
    {
        // Resolves through the name of the tile's Tile asset, not its position, using the private
        // Tile overload.
        return getBiom(tiles[pos.x, pos.y].GetComponent<TileHandler>().tileInfo);
    }

    public Biom getBiom(TileHandler tile) {
        // Truncates the tile's world x and z to a grid cell and resolves from there.
        Vector2Int pos = new Vector2Int((int)tile.transform.position.x, (int)tile.transform.position.z);
        return getBiom(pos);
    }


    public void SpawnHighlights(Unit unit) {
        SpawnHighlights(unit.GetMoveablePos());
    }
    /// <summary>
    /// Cells outside the map or already highlighted are skipped. A cell with no interactable is
    /// coloured positiv, a cell whose interactable belongs to another player is coloured negativ,
    /// and a cell holding the local player's own object gets no highlight.
    /// </summary>
    public void SpawnHighlights(List<Vector2Int> positions) {
        foreach (Vector2Int pos in positions)
        {
            if (pos.x >= 0 && pos.x < size.x && pos.y >= 0 && pos.y < size.y)
            {
                if (!HighlightAtPos(pos))
                {
                    Interacable i = GameManager.instance.GetInteractable(pos);
                    Color c;
                    if (i == null) c = positiv;
                    else if (i.player != GameManager.instance.player.manager) c = negativ;
                    else continue;

                    GameObject obj = Instantiate(Highlight, worldCanvas.transform);
                    // Placed half a tile in from the cell's corner in canvas units.
                    obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x + .5f, pos.y + .5f);
                    obj.GetComponent<Image>().color = c;
                    Highlights.Add(obj);
                }
            }
        }
    }

    /// <summary>
    /// Destroys every highlight and empties the list, so HighlightAtPos starts fresh;
    /// Interacable.OnUnfocus calls this.
    /// </summary>
    public void DeleteHighlights()
    {
        foreach (GameObject obj in Highlights)
        {
            Destroy(obj);
        }
        Highlights.Clear();
    }

    private bool HighlightAtPos(Vector2Int pos)
    {
        for (int i = 0; i < Highlights.Count; i++)
        {
            Vector3 cmp_pos = Highlights[i].transform.position;
            // Each highlight's world x and z are truncated and compared with pos, in a linear scan
            // over all highlights.
            if (new Vector2Int((int)cmp_pos.x, (int)cmp_pos.z) == pos)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Walks the (2s+1) by (2s+1) square around the village, where s is village.size, and keeps
    /// only the outer ring, where |x| or |y| equals s; the code compares squares instead of
    /// absolute values. Corner cells get two border pieces and edge cells one, each shifted half a
    /// tile outward. For s = 1 that visits 9 cells, skips the centre and spawns 4×2 + 4×1 = 12
    /// pieces, one per unit edge of the 3×3 outline.
    /// </summary>
    public void SpawnBorders(VillageController village)
    {
        for (int x = -village.size; x <= village.size; x++)
        {
            for (int y = -village.size; y <= village.size; y++)
            {
                // pos holds the map cell in x and y, matching the canvas plane; sub turns it back
                // into x and z relative to the village.
                Vector3 pos = new Vector3(village.transform.position.x + x, village.transform.position.z + y);
                Vector3 sub = new Vector3(pos.x, 0, pos.y) - village.transform.position;

                if (Mathf.Pow(sub.x, 2) != Mathf.Pow(village.size, 2) && Mathf.Pow(sub.z, 2) != Mathf.Pow(village.size, 2)) continue;

                if(Mathf.Pow(sub.x, 2) == Mathf.Pow(village.size, 2) && Mathf.Pow(sub.z, 2) == Mathf.Pow(village.size, 2))
                {
                    // Each corner gets one piece offset in y with rotation zero and one piece
                    // offset in x turned 90 degrees around y, the same rule the edge branch uses.
                    Vector3[] rotations = new Vector3[2];
                    Vector3[] positions = new Vector3[2];

                    // top right corner of quad
                    if (sub.x == village.size && sub.z == village.size)
                    {
                        rotations[0] = Vector3.zero;
                        rotations[1] = new Vector3(0, 90, 0);
                        positions[0] = new Vector3(0f, 0.5f, 0f);
                        positions[1] = new Vector3(0.5f, 0f, 0f);
                    }
                    // bottom left corner of quad
                    else if (sub.x == -village.size && sub.z == -village.size)
                    {
                        rotations[0] = new Vector3(0, 90, 0);
                        rotations[1] = Vector3.zero;
                        positions[0] = new Vector3(-0.5f, 0f, 0f);
                        positions[1] = new Vector3(0f, -0.5f, 0f);
                    }
                    // bottom right corner of quad
                    else if (sub.x == village.size && sub.z == -village.size)
                    {
                        rotations[0] = new Vector3(0, 90, 0);
                        rotations[1] = Vector3.zero;
                        positions[0] = new Vector3(0.5f, 0f, 0f);
                        positions[1] = new Vector3(0, -0.5f, 0f);
                    }
                    // top left corner of quad
                    else if (sub.x == -village.size && sub.z == village.size)
                    {
                        rotations[0] = Vector3.zero;
                        rotations[1] = new Vector3(0, 90, 0);
                        positions[0] = new Vector3(0f, 0.5f, 0f);
                        positions[1] = new Vector3(-0.5f, 0f, 0f);
                    }
                    

                    for (int i = 0; i < 2; i++)
                    {
                        GameObject cornerBorder = Instantiate(borderPrefab, worldCanvas.transform);
                        // Each piece sits at the cell position plus its outward offset, nudged
                        // -0.01 along local z.
                        cornerBorder.transform.localPosition = pos + new Vector3(0, 0, -0.01f) + positions[i];
                        cornerBorder.transform.eulerAngles = rotations[i];
                        cornerBorder.name = "Village Border " + sub;
                    }
                }
                else
                {
                    Vector3 additional = Vector3.zero;

                    // If x is not on the ring then y is, so the piece goes to the top or bottom
                    // edge; otherwise x is on the ring and the piece goes left or right.
                    if(Mathf.Pow(sub.x, 2) != Mathf.Pow(village.size, 2))
                    {
                        if (sub.z == village.size)
                        {
                            additional.y = .5f;
                        }
                        else if (sub.z == -village.size)
                        {
                            additional.y = -.5f;
                        }
                    }
                    else if(Mathf.Pow(sub.z, 2) != Mathf.Pow(village.size, 2))
                    {
                        if (sub.x == village.size)
                        {
                            additional.x = .5f;
                        }
                        else if (sub.x == -village.size)
                        {
                            additional.x = -.5f;
                        }
                    }

                    GameObject obj = Instantiate(borderPrefab, worldCanvas.transform);
                    obj.transform.localPosition = pos + new Vector3(0, 0, -0.01f) + additional;

                    // Pieces offset in y keep rotation zero; pieces offset in x turn 90 degrees
                    // around y.
                    if (additional == new Vector3(0, 0.5f, 0f) || additional == new Vector3(0, -.5f, 0f))
                    {
                        obj.transform.eulerAngles = new Vector3(0, 0, 0);
                    }
                    else if(additional == new Vector3(.5f, 0, 0) || additional == new Vector3(-.5f, 0, 0))
                    {
                        obj.transform.eulerAngles = new Vector3(0, 90, 0);
                    }
                    obj.name = "Village Border " + sub;
                }
            }
        }
    }

    public TileHandler SwitchTile(Tile newTile, Vector2Int pos)
    {
        TileHandler tile = tiles[pos.x, pos.y].GetComponent<TileHandler>();
        // Swaps the Tile on the existing handler in place, passing 0 as the second argument, and
        // returns that handler.
        tile.SwitchTile(newTile, 0);
        return tile;
    }

    public TileHandler SpawnVillage(Village village, Vector2Int pos)
    {
        TileHandler thandler = tiles[pos.x, pos.y].GetComponent<TileHandler>();

        // Returns null and spawns nothing when the handler already references a village.
        if (thandler.village != null) return null;

        // The village object is spawned through GameManager, centred on the tile and registered
        // with the local player, before the ground switches to village.groundTile.
        GameManager.instance.SpawnInteractable(village.prefab.GetComponent<VillageController>(), thandler);

        TileHandler returnTile = SwitchTile(village.groundTile, pos);
        returnTile.villageOnTile = true;
        return returnTile;
    }

    /// <summary>
    /// The first biome listing a tile with the same name wins; returns null if no biome has it.
    /// </summary>
    private Biom getBiom(Tile tile)
    {
        string cmpName = tile.name;
        for (int i = 0; i < Bioms.Length; i++)
        {
            for (int j = 0; j < Bioms[i].tiles.Length; j++)
            {
                if (Bioms[i].tiles[j].name.Equals(cmpName))
                {
                    return Bioms[i];
                }
            }
        }
        return null;
    }


    /// <summary>
    /// Creates a bare GameObject named "(Tile) " plus the tile name under tilesParent at local
    /// (x,0,y), and gives it a TileHandler holding the Tile asset.
    /// </summary>
    private TileHandler SpawnTile(Tile tile, Vector2Int pos)
    {
        // Spawn Tile
        GameObject obj = new GameObject("(Tile) " + tile.name);
        obj.transform.parent = tilesParent;
        obj.transform.localPosition = new Vector3(pos.x, 0, pos.y);
        TileHandler thandler = obj.AddComponent<TileHandler>();
        thandler.tileInfo = tile;

        if (tile.randomRotation)
        {
            // Random.Range(0,4) yields 0 to 3, so the y rotation is 0, 90, 180 or 270 degrees,
            // while x and z keep their values.
            obj.transform.eulerAngles = new Vector3(obj.transform.eulerAngles.x, 90 * UnityEngine.Random.Range(0, 4), obj.transform.eulerAngles.z);
        }

        currentTiles += 1;

        return thandler;
    }

    private void Clear()
    {
        // Only children of tilesParent are removed; highlights and borders on the canvas stay.
        for(int i = 0; i < tilesParent.childCount; i++)
        {
            Transform obj = tilesParent.GetChild(i);
            Destroy(obj.gameObject);
        }
    }

    private bool EnoughSize()
    {
        int sum = 0;
        for (int i = 0; i < Bioms.Length; i++)
        {
            sum += Bioms[i].count;
        }

        return sum <= size.x * size.y;
    }
}
