/*
 * Keeps only the first instance: any later copy destroys its GameObject instead of registering.
 */
using UnityEngine;
public abstract class Singleton<T> : StaticInstance<T> where T : MonoBehaviour {
    protected override void Awake()
    {
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }

        base.Awake();
    }
}
