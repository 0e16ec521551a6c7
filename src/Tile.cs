using UnityEngine;

/// <summary>
/// Tile types are assets made from the Custom/Tile menu. Most fields are hidden from the default
/// inspector.
/// </summary>
[CreateAssetMenu(fileName = "Tile", menuName = "Custom/Tile")]
public class Tile : ScriptableObject
{
    [HideInInspector]
    public int productionCost = 1;

    [HideInInspector]
    public int productionCoinsPerTurn = 0;

    //Prefab that will get imported in the server
    [HideInInspector]
    public GameObject tilePrefab;

    [HideInInspector]
    public bool standable;

    //Value used to tell how the tile ovverides the texture ON that tile. (ex. is there a road on that tile)
    [HideInInspector]
    public int prop;

    //Name of the technology required to use that tile.
    //If it is null that means you dont need a technology to use it
    [HideInInspector]
    public string requiredTechnology;

    [HideInInspector]
    public bool randomRotation = true;

    [HideInInspector]
    public bool IsRecource = false;

    [HideInInspector]
    public Sprite recourceIcon;

    [HideInInspector]
    public bool advanced = false;

    [HideInInspector]
    public bool inMapGeneration = true;

    [HideInInspector]
    public float countPerHoundred = 0f;

    [HideInInspector]
    public int distance = 0;

    /// <summary>
    /// Unlike the hidden fields above, modifications stays visible in the default inspector.
    /// </summary>
    [Space]
    public Tile[] modifications;

    public int id;
}
