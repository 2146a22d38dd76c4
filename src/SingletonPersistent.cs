/*
 * A Singleton whose surviving instance also persists across scene loads.
 */
using UnityEngine;
public abstract class SingletonPersistent<T> : Singleton<T> where T : MonoBehaviour {
    protected override void Awake()
    {
        base.Awake();
        
        DontDestroyOnLoad(gameObject);
    }
}
