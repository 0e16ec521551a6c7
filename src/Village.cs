/*
 * Asset pairing a village prefab with the Tile used as its ground.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Village", menuName = "Custom/Village")]
public class Village : ScriptableObject
{
    public GameObject prefab;

    public Tile groundTile;
}
