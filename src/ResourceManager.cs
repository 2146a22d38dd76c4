/*
 * Loads every unit, board item, company and action asset from the Resources folders once, in
 * Awake, and serves them by asset name or as copied lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's catalogue of units, board items, companies and actions, loaded from Resources.
/// </summary>
public class ResourceManager : StaticInstance<ResourceManager> {
    private Dictionary<string, BaseUnitSO> _units;
    private List<BoardItemSO> _boardItems;
    private Dictionary<string, CompanySO> _companies;

    public ActionDefRegistry Actions { get; private set; }

    protected override void Awake() {
        base.Awake();
        // ToDictionary throws if two assets share a name, so asset names under Units must be
        // distinct; the same holds for Companies.
        _units = Resources.LoadAll<BaseUnitSO>("Units").ToDictionary(u => u.name, u => u);
        _boardItems = Resources.LoadAll<BoardItemSO>("BoardItems").ToList();
        _companies = Resources.LoadAll<CompanySO>("Companies").ToDictionary(c => c.name, c => c);
        Actions = new ActionDefRegistry(Resources.LoadAll<ActionDefSO>("Actions"));
    }

    /// <summary>
    /// A null or unknown name logs a warning and returns null, and the shown callers skip that
    /// null.
    /// </summary>
    public BaseUnitSO getUnit(string name) {
        if (name != null && _units.TryGetValue(name, out var unit)) {
            return unit;
        }
        Debug.LogWarning("no unit named " + name);
        return null;
    }

    public List<BaseUnitSO> getAllUnits() {
        return _units.Values.ToList();
    }

    public List<BoardItemSO> getAllBoardItems() {
        // A new list is returned, so a caller can change it without changing the catalogue.
        return new List<BoardItemSO>(_boardItems);
    }

    /// <summary>
    /// Unlike getUnit, an unknown company gives null without a warning.
    /// </summary>
    public CompanySO GetCompanySO(string name) {
        if (name != null && _companies.TryGetValue(name, out var company)) {
            return company;
        }
        return null;
    }
}
