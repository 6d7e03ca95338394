/*
 * Gives each MonoBehaviour type T a static Instance set in Awake. If one already exists, its whole
 * GameObject is destroyed, so the most recently awakened object wins. Subclasses add setup in
 * _Awake.
 */
using UnityEngine;

/// <summary>
/// 单例类，继承MonoBehaviour，需要继承单实例的MonoBehaviour则不需要保证实例唯一性
/// </summary>
/// <typeparam name="T"></typeparam>
public class InstanceMonoBase<T>  : MonoBehaviour where T : MonoBehaviour
{

    public static T Instance;

    protected void Awake()
    {
        if (Instance != null) //为了保证实例唯一性
            Destroy(Instance.gameObject);

        Instance = GetComponent<T>();

        _Awake();
    }

    protected virtual void _Awake()
    {
    }
}
