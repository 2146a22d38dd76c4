using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The action definitions, by asset name.
/// </summary>
public class ActionDefRegistry {
    private readonly Dictionary<string, ActionDefSO> _byName = new Dictionary<string, ActionDefSO>();

    public ActionDefRegistry(IEnumerable<ActionDefSO> actions) {
        foreach (ActionDefSO a in actions) {
            _byName[a.name] = a;
        }
    }

    public ActionDefSO getByName(string name) {
        if (name != null && _byName.TryGetValue(name, out var a)) {
            return a;
        }
        Debug.LogWarning("no action named " + name);
        return null;
    }
}
