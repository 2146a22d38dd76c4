/// <summary>
/// A node's conversation: not yet due, due to run, or already shown.
/// </summary>
public enum ConvoState {
    Dormant = 0,
    Primed,
    Viewed
}
