/*
 * Shows one lobby player as a row, with the name in the child text and the color in the item's
 * Image. Color and ready changes are passed on to the server.
 */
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
        set
        {
            GetComponent<Image>().color = value;
            // Only the local player's color is sent, so a color that arrives from the server is
            // not echoed back.
            if (ID == Client.instance.myId) Client.instance.Send(ClientPackets.playerNewColor, w => { w.Write(value.r); w.Write(value.g); w.Write(value.b); });
        }
    }

    public bool Ready
    {
        get => ready;
        set
        {
            ready = value;
            ServerLobbyManager lobby = ServerLobbyManager.instance;
            lobby.ReadyButton.GetComponent<Image>().color = ready ? lobby.ReadyColor : lobby.UnreadyColor;
            // Setting Ready also recolors the lobby's shared ready button, and it sends the ready
            // state whatever the ID.
            Client.instance.Send(ClientPackets.playerReadyState, w => w.Write(ready));
        }
    }
}
