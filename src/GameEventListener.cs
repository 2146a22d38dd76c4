using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Calls its response whenever its event is raised, while enabled.
/// </summary>
public class GameEventListener : MonoBehaviour {
    public GameEventSO Event;
    public UnityEvent Response = new UnityEvent();

    private void OnEnable() {
        if (Event != null) Event.RegisterListener(this);
    }

    private void OnDisable() {
        if (Event != null) Event.UnregisterListener(this);
    }

    public void OnEventRaised() {
        Response.Invoke();
    }
}
