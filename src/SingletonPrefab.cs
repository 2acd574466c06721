using UnityEngine;

/// <summary>
/// The one T, made on first use with the settings its class ships with, and kept across scene
/// loads.
/// </summary>
public class SingletonPrefab<T> : MonoBehaviour where T : SingletonPrefab<T>
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(obj);
                instance = obj.AddComponent<T>();
            }
            return instance;
        }
    }
}
