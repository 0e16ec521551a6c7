/// <summary>
/// Enum with the single value BuildTile, which therefore equals zero.
/// </summary>
public enum PermissionType{
 BuildTile
}
