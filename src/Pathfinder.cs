/*
 * Finds where a unit can go by a breadth-first flood from a start position over the map's
 * standable tiles. A diagonal step counts as one step, the same as a straight one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pathfinder
{
    private MapController map;

    public Pathfinder(MapController map)
    {
        this.map = map;
    }

    // Breadth-first search over the 8 neighbours: each standable position within steps, with its step count
    public Dictionary<Vector2Int, int> Reachable(Vector2Int start, int steps)
    {
        Dictionary<Vector2Int, int> reached = new Dictionary<Vector2Int, int>();
        Queue<Vector2Int> queue = new Queue<Vector2Int>();
        reached[start] = 0;
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            Vector2Int pos = queue.Dequeue();
            // A position already at the limit is not expanded. With steps 2, the result holds
            // tiles up to two steps away, and with steps 0 or less it is empty.
            if (reached[pos] >= steps) continue;
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    Vector2Int next = new Vector2Int(pos.x + x, pos.y + y);
                    if (next.x < 0 || next.y < 0 || next.x >= map.size.x || next.y >= map.size.y) continue;
                    if (reached.ContainsKey(next) || !map.TileStandable(next)) continue;
                    reached[next] = reached[pos] + 1;
                    queue.Enqueue(next);
                }
            }
        }
        // The start is removed, and it was never tested for being standable, so a unit is not
        // offered its own tile.
        reached.Remove(start);
        return reached;
    }
}
