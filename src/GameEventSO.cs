using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An event asset: Raise calls every listener registered with it.
/// </summary>
[CreateAssetMenu(fileName = "GameEventSO", menuName = "My Game/GameEventSO")]
public class GameEventSO : ScriptableObject {
    private readonly List<GameEventListener> _listeners = new List<GameEventListener>();

    public void Raise() {
        // Backwards, so a listener may unregister itself while responding.
        for (int i = _listeners.Count - 1; i >= 0; i--) {
            _listeners[i].OnEventRaised();
        }
    }

    public void RegisterListener(GameEventListener listener) {
        if (!_listeners.Contains(listener)) {
            _listeners.Add(listener);
        }
    }

    public void UnregisterListener(GameEventListener listener) {
        _listeners.Remove(listener);
    }
}
