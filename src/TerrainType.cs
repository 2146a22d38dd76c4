/// <summary>
/// Level files store these numbers.
/// </summary>
public enum TerrainType {
    nothing = -1,
    open = 0,
    impassable = 1
}
