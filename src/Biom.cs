using UnityEngine;

[CreateAssetMenu(fileName = "Biom", menuName = "Custom/Biom")]
public class Biom : ScriptableObject
{
    // tiles[0] is the base tile of the biom
    public Tile[] tiles;

    public int count;
}
