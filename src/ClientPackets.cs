/// <summary>
/// Packet kinds numbered from one, each member taking the next integer.
/// </summary>
public enum ClientPackets
{
    welcomeReceived = 1,
    playerNewColor,
    playerReadyState,
    map,
    unitMovement
}
