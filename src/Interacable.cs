/*
 * Base class for selectable objects that react to turns. Awake collects the direct children
 * carrying a Canvas, hides them and subscribes StartTurn to GameManager's turn event, and
 * OnDestroy unsubscribes it. Focusing shows these canvases, while unfocusing hides them and clears
 * all map highlights.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class Interacable : MonoBehaviour
{
    [HideInInspector]
    public PlayerManager player = null;
    public bool hideUI = true;
    public bool cameraTarget = false;
    private List<GameObject> ui = new List<GameObject>();
    protected bool inFocus = false;

    private void Awake()
    {
        // Enables all children with Canvas as Component
        foreach (Transform child in transform)
        {
            if (child.GetComponent<Canvas>() != null) ui.Add(child.gameObject);
        }
        ShowUI(false);
        // Runs during Instantiate, so GameManager.instance must already be set.
        GameManager.instance.AddNextTurnCallback(this);
    }

    protected void ShowUI(bool b)
    {
        if (ui.Count > 0)
        {
            foreach (GameObject obj in ui)
            {
                // Entries destroyed since Awake, such as a non-local unit's UI, compare equal to
                // null and are skipped.
                if (obj != null) obj.SetActive(b);
            }
        }
    }

    public virtual void StartTurn() { }
    public virtual void OnFocus()
    {
        inFocus = true;
        ShowUI(true);
    }

    public virtual void OnUnfocus()
    {
        inFocus = false;
        if (ui.Count > 0) ShowUI(false);
        GameManager.instance.map.DeleteHighlights();
    }

    private void OnDestroy()
    {
        GameManager.instance.OnStartTurn -= StartTurn;
    }
}
