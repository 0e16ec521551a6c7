/*
 * Controls the local player. It owns a grid of cloud objects, the currently focused interactable,
 * the researched technologies and the permission dialog in its UI. Changing focus calls OnUnfocus
 * on the old target before OnFocus on the new one, and StartTurn clears moves on every unit held
 * by the PlayerManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayerController : MonoBehaviour
{
    public GameObject UI;

    public CloudController[,] clouds { get; private set; }
    private Transform CloudParent;
    public GameObject CloudPrefab;

    private Interacable _focus;
    public PlayerManager manager { get => _manager; }
    private PlayerManager _manager;
    
    public Interacable focus { get => _focus;
        set {
            // Only a real change triggers callbacks; assigning null unfocuses the current target
            // without focusing anything.
            if (_focus != value)
            {
                if (_focus != null) _focus.OnUnfocus();
                _focus = value;
                if (_focus != null) _focus.OnFocus();
            }
        }
    }


    private void Awake()
    {
        // Runs while GameManager instantiates the prefab after the map is built, creating one
        // cloud per cell under the CloudParent child, for example 400 clouds for a 20x20 map.
        Vector2Int size = GameManager.instance.map.size;
        CloudParent = transform.Find("CloudParent");

        clouds = new CloudController[size.x, size.y];
        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                CloudController obj = Instantiate(CloudPrefab, CloudParent).GetComponent<CloudController>();
                obj.transform.localPosition = new Vector3(i, 0, j);
                clouds[i, j] = obj;
            }
        }
    }

    void Start()
    {
        // GameManager adds PlayerManager right after Instantiate, so it can be fetched here but
        // not in Awake.
        _manager = transform.GetComponent<PlayerManager>();
        Debug.Log(manager);
    }

    public void StartTurn()
    {
        ResetMoves();
    }

    public void ResetMoves()
    {
        for(int i = 0; i < _manager.Interactables.Count; i++)
        {
            Unit unit = _manager.Interactables[i].GetComponent<Unit>();
            if (unit != null)
            {
                // moves is set to 0 before the reachable cells are recomputed, so each unit starts
                // the turn with a refreshed set.
                unit.moves = 0;
                unit.UpdateMoveablePos();
            }
        }
    }

    public bool IsReasearchMenuActive()
    {
        foreach(Transform child in UI.transform)
        {
            if (child.name == "ResearchUI" && child.gameObject.activeSelf) return true;
            // The permission dialog counts as open when its first child, the panel
            // PermissionMenuHandler toggles, is active.
            if (child.name == "AskPermissionUI" && child.GetChild(0).gameObject.activeSelf) return true;
        }
        return false;
    }


    // for debug
    public override string ToString()
    {
        return base.ToString()+ " [name: " + name + "]";
    }

    private List<Technology> researchedTech = new List<Technology>();
    public void Research(Technology technology)
    {
        // Researching a technology that is already known changes nothing and raises no OnResearch.
        if (!IsResearched(technology)) {
            researchedTech.Add(technology);
            GameManager.instance.ResearchCallback();
        }
    }
    public void OpenPermissionMenu(string text, UnityAction call)
    {
        PermissionMenuHandler handler = UI.GetComponentInChildren<PermissionMenuHandler>();
        handler.Open();
        handler.SetContent(text);
        handler.OnGranted(call);
    }
    public bool IsResearched(Technology technology)
    {
        return researchedTech.Contains(technology);
    }
}
