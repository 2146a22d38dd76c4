/// <summary>
/// What a click on the board does while the level editor is in use.
/// </summary>
public enum EditInteraction {
    None,
    AwaitSelect,
    AwaitMovement,
    ControllingUnit,
    PaintTerrain,
    PlacingUnit,
    PlacingBoardItem,
    PlacingDecorativeTile,
    PlacingTail
}
