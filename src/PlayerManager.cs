/*
 * Holds one player's id, name and the interactables it owns. AddInteractable links each
 * interactable back to this player.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    public int ID;
    public string username;

    public List<Interacable> Interactables = new List<Interacable>();

    public bool isLocal { get => ID == Client.instance.myId; }

    public void AddInteractable(Interacable interactable)
    {
        interactable.player = this;
        Interactables.Add(interactable);
    }
}
