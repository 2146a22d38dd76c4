/// <summary>
/// The states a net map node can be in, saved per node.
/// </summary>
public enum NodeState {
    Hidden,
    Locked,
    Available,
    Beaten,
    Dormant
}
