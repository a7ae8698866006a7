/*
 * Gives each MonoBehaviour subclass T one lazily resolved instance. Instance first reuses the
 * cached reference, then searches loaded objects for a T, and only then adds a new T to a
 * GameObject named after the type. The cache is static per closed generic type, so each T has its
 * own, and it is cleared on quit.
 */
using UnityEngine;

public abstract class GenericSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    #region PROPS
    private static T _instance;
    public static T Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed component as null, so a
            // destroyed instance triggers a fresh lookup.
            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));

                if (_instance == null)
                {
                    string goName = typeof(T).ToString();
                    // Reuses an existing object with the type's name, so repeated creation does
                    // not pile up same-named objects.
                    GameObject go = GameObject.Find(goName);
                    if (go == null)
                    {
                        go = new GameObject();
                        go.name = goName;
                    }
                    _instance = go.AddComponent<T>();
                }
            }

            return _instance;
        }
    }
    #endregion

    #region METHODS
    public virtual void OnApplicationQuit()
    {
        _instance = null;
    }

    /// <summary>
    /// A null name leaves the hierarchy unchanged; otherwise the named parent is found or created
    /// first.
    /// </summary>
    protected void SetParent(string parentGOName)
    {
        if (parentGOName != null)
        {
            GameObject go = GameObject.Find(parentGOName);

            if (go == null)
            {
                go = new GameObject();
                go.name = parentGOName;
            }

            transform.parent = go.transform;
            Debug.Log("Parent is " + parentGOName);
        }
    }
    #endregion
}
