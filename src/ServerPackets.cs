/// <summary>
/// Packet kinds numbered from one, welcome through unitMovement, eight values in order.
/// </summary>
public enum ServerPackets
{
    welcome = 1,
    playerJoin,
    playerDisconnect,
    playerNewColor,
    map,
    startGameScene,
    spawnUnit,
    unitMovement
}
