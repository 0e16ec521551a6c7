using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLobbyManager : MonoBehaviour
{
    public int ID;
    private string username;
    private bool ready = false;

    public string Username
    {
        get => username;
        set
        {
            username = value;
            GetComponentInChildren<TextMeshProUGUI>().text = value;
        }
    }

    public Color Color
    {
        get => GetComponent<Image>().color;
        set => GetComponent<Image>().color = value;
    }

    public bool Ready
    {
        get => ready;
        set
        {
            ready = value;
            ServerLobbyManager lobby = ServerLobbyManager.instance;
            lobby.ReadyButton.GetComponent<Image>().color = ready ? lobby.ReadyColor : lobby.UnreadyColor;
        }
    }
}
