/*
 * Runs the in-game overlay: the turn label, a pause menu toggled by the Cancel button, and a
 * resource panel that lists buildable tile modifications as buttons. Pressing a button opens the
 * local player's permission dialog, and confirming the dialog calls BuyTile on the TileHandler
 * that produced the button.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GlobalUIHandler : MonoBehaviour
{
    [SerializeField]
    private TMPro.TextMeshProUGUI turnInfo = null;
    public GameObject pauseMenu = null;
    public GameObject RecourceUI = null;

    private Settler settlerSource;
    private TileHandler tileSource;

    private List<Tile> ButtonsInRecourceUI = new List<Tile>();

    /// <summary>
    /// True while the resource panel, the research panel or the permission dialog is open, so
    /// Update does not toggle the pause menu on Cancel over them.
    /// </summary>
    public bool IsMenuActive { 
        get
        {
            if (RecourceUI.activeSelf) return true;
            else if (GameManager.instance.player.IsReasearchMenuActive()) return true;
            else return false;
        } 
    }

    private PermissionType permissionType;

    private void Update()
    {
        if (Input.GetButtonDown("Cancel") && !IsMenuActive)
        {
            pauseMenu.SetActive(!pauseMenu.activeSelf);
        }
    }

    public void Continue()
    {
        pauseMenu.SetActive(!pauseMenu.activeSelf);
    }

    public void Settings()
    {
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void PermissionToBuild(Tile tile, TileHandler tileHandler)
    {
        GameManager.instance.player.OpenPermissionMenu("Build " + tile.name + " for " + tile.productionCost.ToString() + " Production Coins?", delegate {
            tileHandler.BuyTile(tile);
        });
    }

    public void ShowRecourceUI(TileHandler tileHandler, int modification)
    {
        Tile tile = tileHandler.tileInfo;

        // A modification that already has a button is skipped, so repeated calls add no
        // duplicates; different modifications pile up until HideRecourceUI.
        if (ButtonsInRecourceUI.Contains(tile.modifications[modification]))
            return;

        tileSource = tileHandler;
        // toBuild always follows the last modification added.
        tileHandler.toBuild = tile.modifications[modification];


        ButtonsInRecourceUI.Add(tile.modifications[modification]);
        GameObject obj = Instantiate(GameManager.instance.ButtonPrefab, RecourceUI.transform.GetChild(0));
        // The listener captures this tileHandler and modification, so each button buys for the
        // tile it was made from.
        obj.GetComponentInChildren<Button>().onClick.AddListener(delegate { PermissionToBuild(tile.modifications[modification], tileHandler); });
        obj.transform.Find("Icon").GetComponent<Image>().sprite = tile.modifications[modification].recourceIcon;
        RecourceUI.SetActive(true);
    }

    public void HideRecourceUI()
    {
        foreach (Transform child in RecourceUI.transform.GetChild(0))
        {
            Destroy(child.gameObject);
        }
        // Clearing the list lets the same modifications be shown again on the next call.
        ButtonsInRecourceUI.Clear();
        RecourceUI.SetActive(false);
    }

    public void SetTurnInfo(int current, int max)
    {
        turnInfo.text = "Turn " + current + " / " + max;
    }
}
