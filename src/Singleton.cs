using UnityEngine;

/// <summary>
/// One instance per scene, reachable through Instance once its Awake has run.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T Instance;

    public virtual void Awake()
    {
        Instance = (T)this;
    }
}
