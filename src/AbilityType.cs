/// <summary>
/// An ability left unset (none) falls back to the base attack.
/// </summary>
public enum AbilityType {
    none = 0,
    attack,
    increaseMoveSpeed,
    vampyr
}
