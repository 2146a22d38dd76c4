/*
 * Exposes the most recently awakened T through a static Instance, which is cleared and destroyed
 * on quit.
 */
using UnityEngine;

public abstract class StaticInstance<T> : MonoBehaviour where T : MonoBehaviour {
    public static T Instance { get; private set; }

    protected virtual void Awake() {
        Instance = this as T;
    }
    protected virtual void OnApplicationQuit() {
        // release reference on exit
        Instance = null;
        Destroy (gameObject);
    }
}
