/// <summary>
/// None marks a tile with no item; level files store these numbers.
/// </summary>
public enum BoardItem {
    None = 0,
    Credit,
    UploadSpot,
    DataObjective,
    Erase
}
