/*
 * A movable piece whose reachable tiles come from the Pathfinder and are cached. Every move
 * recomputes the cache from the new position using the moves left. Units of the local player clear
 * the clouds around them.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit : Interacable
{
    public UnitStats stats;
    // Canvas object with the unit's buttons
    public GameObject UI;

    [HideInInspector]
    public int moves = 0;

    /// <summary>
    /// Maps each reachable position to its step count from the current position.
    /// </summary>
    private Dictionary<Vector2Int, int> moveablePos = new Dictionary<Vector2Int, int>();

    private void Start()
    {
        UpdateMoveablePos();
        RevealClouds();
    }

    public List<Vector2Int> GetMoveablePos()
    {
        return new List<Vector2Int>(moveablePos.Keys);
    }

    public void UpdateMoveablePos()
    {
        Vector2Int pos = GameManager.instance.ToVector2Int(transform.position);
        // The moves left are movesPerTurn minus moves. With 2 moves per turn and a one-step move
        // already made, only the neighbouring tiles stay reachable.
        moveablePos = GameManager.instance.pathfinder.Reachable(pos, stats.movesPerTurn - moves);
    }

    public override void OnFocus()
    {
        base.OnFocus();
        GameManager.instance.map.SpawnHighlights(this);
    }

    public void Move(Vector2Int pos)
    {
        Vector2Int from = GameManager.instance.ToVector2Int(transform.position);
        moveablePos.TryGetValue(pos, out int steps);
        moves += steps;
        transform.position = GameManager.instance.ToVector3(pos);
        // The position is set before the cache is rebuilt, so the new reachable tiles count from
        // the destination. Highlights are redrawn only for a focused unit.
        UpdateMoveablePos();

        GameManager.instance.map.DeleteHighlights();
        if (inFocus) GameManager.instance.map.SpawnHighlights(this);
        RevealClouds();
        if (player.isLocal) Client.instance.Send(ClientPackets.unitMovement, w => { w.Write(from.x); w.Write(from.y); w.Write(pos.x); w.Write(pos.y); });
    }

    // A local unit clears the clouds within its view distance
    private void RevealClouds()
    {
        if (!player.isLocal) return;
        Vector2Int pos = GameManager.instance.ToVector2Int(transform.position);
        CloudController[,] clouds = GameManager.instance.player.clouds;
        // Both ranges are clamped to the cloud array. A unit at (0, 0) with view distance 2
        // reveals the 3 by 3 corner, whereas a unit in open ground reveals a square of side 5.
        for (int x = Mathf.Max(0, pos.x - stats.viewDistance); x <= Mathf.Min(clouds.GetLength(0) - 1, pos.x + stats.viewDistance); x++)
        {
            for (int y = Mathf.Max(0, pos.y - stats.viewDistance); y <= Mathf.Min(clouds.GetLength(1) - 1, pos.y + stats.viewDistance); y++)
            {
                clouds[x, y].Reveal();
            }
        }
    }
}
