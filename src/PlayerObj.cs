using System.Collections.Generic;

/// <summary>
/// One side of a match and its units.
/// </summary>
public class PlayerObj {
    public int faction;
    public bool isHuman;
    public List<BaseUnit> units = new List<BaseUnit>();

    public PlayerObj(int faction, bool isHuman) {
        this.faction = faction;
        this.isHuman = isHuman;
    }

    public void AddUnit(BaseUnit unit) {
        units.Add(unit);
    }

    /// <summary>
    /// Flashes the heads of the units that can still be selected; turning it off clears every head.
    /// </summary>
    public void SetUnitHighlights(bool state) {
        foreach (BaseUnit u in units) {
            Tile head = StaticInstance<BoardGame>.Instance.GetTileAt(u.GetHead());
            if (head != null && (!state || (!u.finished && !u.isDead))) {
                head.SetUnitFlashing(state);
            }
        }
    }
}
