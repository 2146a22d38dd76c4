/// <summary>
/// What a click on the board does next.
/// </summary>
public enum interactionMode {
    None,
    UploadPhase,
    AwaitSelectUnit,
    AwaitMovement,
    AwaitAction,
    AiTurn
}
