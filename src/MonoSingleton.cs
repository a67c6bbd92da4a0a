/*
 * Gives each component type T one shared instance through Inst. The instance is found in the
 * scene, created on demand, or set by Awake.
 */
using UnityEngine;


public class MonoSingleton<T> : MonoBehaviour where T : Component
{
    private static T _instance;

    public static T Inst
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;

                if (_instance == null)
                {
                    // Create new instance if one doesn't already exist.
                    GameObject singleton = new GameObject();
                    singleton.hideFlags = HideFlags.HideAndDontSave;

                    _instance = singleton.AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Awake overwrites the cached instance, so the component that woke most recently wins;
    /// subclasses that override Awake must call the base.
    /// </summary>
    public virtual void Awake()
    {
        _instance = this as T;
    }
}
