using UnityEngine;

public class VillageController : Interacable
{
    // Border radius in tiles
    public int size = 1;

    // Claims the tiles within its borders and draws them
    private void Start()
    {
        MapController map = GameManager.instance.map;
        Vector2Int pos = GameManager.instance.ToVector2Int(transform.position);
        for (int x = Mathf.Max(0, pos.x - size); x <= Mathf.Min(map.size.x - 1, pos.x + size); x++)
        {
            for (int y = Mathf.Max(0, pos.y - size); y <= Mathf.Min(map.size.y - 1, pos.y + size); y++)
            {
                map.tiles[x, y].village = this;
            }
        }
        map.SpawnBorders(this);
    }
}
