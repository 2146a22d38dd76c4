using System;

/// <summary>
/// A unit's stats. A struct, so a unit's copy can be boosted without touching its asset.
/// </summary>
[Serializable]
public struct Definition {
    public int speed;
    public int actions;
    public int damage;
    public int range;
    public int maxSize;
    public AbilityType abilityType;
}
