/// <summary>
/// The board's match phases. Roster is the phase in which programs are uploaded before a match,
/// which BoardGame runs as Init.
/// </summary>
public enum phase {
    Init,
    Roster = Init,
    AwaitingBeginMatch,
    BeginMatch,
    PlayerTurn,
    AwaitingInput,
    AiTurn,
    MatchEndedVictory,
    MatchEndedDefeat
}
