/*
 * Keeps the lobby's player list as a singleton component that Awake assigns to instance.
 * JoinPlayer creates a lobby item under PlayerList and records its PlayerLobbyManager in players
 * by ID, and DisconnectPlayer destroys that item and removes the entry. NewRandomColor and
 * ReadyButtonClicked change the entry keyed by Client.instance.myId, so the local player must have
 * joined first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ServerLobbyManager : MonoBehaviour
{
    public static ServerLobbyManager instance;

    public Transform PlayerList;
    public GameObject PlayerLobbyItemPrefab;
    public GameObject ReadyButton;


    [Space]
    public Color ReadyColor = Color.cyan;
    [HideInInspector]
    public Color UnreadyColor;

    public Dictionary<int, PlayerLobbyManager> players = new Dictionary<int, PlayerLobbyManager>();

    [Space(2)]
    public MapController MapPrefab;

    public int[,,] tiles;

    private void Awake()
    {
        // The first instance becomes the shared one, and a later copy removes this component.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Debug.Log("Instance already exists, destroying object!");
            Destroy(this);
        }
    }

    private void Start()
    {
        // Records the button's starting Image color as the unready color, so ReadyButton needs an
        // Image.
        UnreadyColor = ReadyButton.GetComponent<Image>().color;
    }

    public void JoinPlayer(int _id, string _username)
    {
        GameObject _player = Instantiate(PlayerLobbyItemPrefab, PlayerList);
        _player.GetComponent<PlayerLobbyManager>().ID = _id;
        _player.GetComponent<PlayerLobbyManager>().Username = _username;

        // Dictionary.Add throws if the same ID joins twice, so IDs must be unique.
        players.Add(_id, _player.GetComponent<PlayerLobbyManager>());
    }

    public void DisconnectPlayer(int _id)
    {
        // Throws KeyNotFoundException for an ID that never joined or already left.
        GameObject _player = players[_id].gameObject;
        Destroy(_player);
        players.Remove(_id);
    }

    public void NewRandomColor()
    {
        PlayerLobbyManager player = players[Client.instance.myId];
        // Each channel is drawn from 0 to 1, and alpha keeps the constructor's default of 1.
        player.Color = new Color(UnityEngine.Random.Range(0f, 1f),
                                 UnityEngine.Random.Range(0f, 1f),
                                 UnityEngine.Random.Range(0f, 1f));
    }

    public void ReadyButtonClicked()
    {
        PlayerLobbyManager player = players[Client.instance.myId];
        // Toggles the flag, so two clicks return the player to the earlier state.
        player.Ready = !player.Ready;
    }
}
