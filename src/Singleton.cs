using UnityEngine;

/*
How to make a singleton:

public class Node : Singleton<Node>
{
    void Awake()
    {
        MakeSingleton(false);
    }
}
*/

public class Singleton<T> : MonoBehaviour
{
    /// <summary>
    /// Set only by the first component to run MakeSingleton. Later instances are not destroyed, and
    /// Instance is never cleared if its object goes away.
    /// </summary>
    public static T Instance
    {
        get;
        private set;
    }

    // Use this for initialization
    void Awake()
    {
        MakeSingleton(false);
    }

    public void MakeSingleton(bool destroyOnLoad)
    {
        if (Instance == null)
        {
            Instance = GetComponent<T>();
            // Passing false keeps the object across scene loads.
            if (!destroyOnLoad)
                DontDestroyOnLoad(gameObject);
        }
    }
}
