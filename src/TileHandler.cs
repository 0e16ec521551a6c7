using UnityEngine;

public class TileHandler : MonoBehaviour
{
    public Tile tileInfo;
    [HideInInspector]
    public Tile toBuild;
    // The village whose borders hold this tile
    [HideInInspector]
    public VillageController village;
    [HideInInspector]
    public bool villageOnTile = false;

    private GameObject model;

    private void Start()
    {
        if (model == null) SwitchTile(tileInfo, 0);
    }

    // Swaps the tile and its model, turned by quarter turns
    public void SwitchTile(Tile tile, int rotation)
    {
        tileInfo = tile;
        if (model != null) Destroy(model);
        model = Instantiate(tile.tilePrefab, transform);
        model.transform.rotation = transform.rotation * Quaternion.Euler(0, 90 * rotation, 0);
    }

    public void BuyTile(Tile tile)
    {
        SwitchTile(tile, 0);
        GameManager.instance.GlobalUI.HideRecourceUI();
    }

    // The click on the tile: moves the focused unit here, focuses an own unit here, or offers the tile's modifications
    private void OnMouseDown()
    {
        PlayerController player = GameManager.instance.player;
        Vector2Int pos = GameManager.instance.ToVector2Int(transform.position);
        Unit unit = GameManager.instance.GetUnit(pos);
        Unit focused = player.focus as Unit;

        if (unit == null && focused != null && focused.GetMoveablePos().Contains(pos))
        {
            focused.Move(pos);
            return;
        }
        player.focus = unit;
        if (unit != null || village == null || village.player != player.manager) return;

        for (int i = 0; i < tileInfo.modifications.Length; i++)
        {
            string technology = tileInfo.modifications[i].requiredTechnology;
            if (string.IsNullOrEmpty(technology) || player.IsResearched(Technology.ByName(technology)))
            {
                GameManager.instance.GlobalUI.ShowRecourceUI(this, i);
            }
        }
    }
}
