/// <summary>
/// Net map node kinds; only Battle nodes count toward save progress.
/// </summary>
public enum NodeType {
    Battle,
    Shop
}
