using UnityEngine;

public class Settler : Unit
{
    public Village village;

    // Settle button: founds a village here, which uses up the settler
    public void Settle()
    {
        Vector2Int pos = GameManager.instance.ToVector2Int(transform.position);
        if (GameManager.instance.map.SpawnVillage(village, pos) == null) return;

        GameManager.instance.player.focus = null;
        player.Interactables.Remove(this);
        Destroy(gameObject);
    }
}
