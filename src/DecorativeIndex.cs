/// <summary>
/// Indexes into the editor's decorative tiles that the code names.
/// </summary>
public enum DecorativeIndex {
    impassable = 29
}
