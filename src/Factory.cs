using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object pool for what gameplay makes and throws away all the time: blocks, waves, barriers and
/// effects. Each prefab gets a cache object under the factory holding its copies. Destroy hands a
/// copy back by sending it OnFactoryDestroy and deactivating it; Instantiate hands out an inactive
/// copy of the same prefab again before it makes a new one, so OnEnable runs on every reuse.
/// </summary>
public class Factory : MonoBehaviour
{
    static Factory instance;

    Dictionary<GameObject, GameObject> caches;
    Dictionary<GameObject, List<GameObject>> pools;
    Dictionary<GameObject, GameObject> prefabOfCopy;

    /// <summary>
    /// Makes this the factory the static calls use, with empty pools.
    /// </summary>
    public void Initialize()
    {
        instance = this;
        caches = new Dictionary<GameObject, GameObject>();
        pools = new Dictionary<GameObject, List<GameObject>>();
        prefabOfCopy = new Dictionary<GameObject, GameObject>();
    }

    /// <summary>
    /// A copy of the prefab, active, placed where the prefab itself is placed.
    /// </summary>
    public static GameObject Instantiate(GameObject prefab)
    {
        return Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    /// <summary>
    /// A copy of the prefab, active, at the given position and rotation. Copies handed back
    /// earlier are used first.
    /// </summary>
    public static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject cache = GetCacheFromPrefab(prefab);
        List<GameObject> pool = instance.pools[prefab];

        GameObject copy = null;
        for (int i = pool.Count - 1; i >= 0; i--)
        {
            if (pool[i] == null)
            {
                // Destroyed outright by someone else; it can never come back.
                pool.RemoveAt(i);
            }
            else if (copy == null && !pool[i].activeSelf)
            {
                copy = pool[i];
            }
        }

        if (copy == null)
        {
            copy = Object.Instantiate(prefab, position, rotation);
            copy.transform.parent = cache.transform;
            pool.Add(copy);
            instance.prefabOfCopy[copy] = prefab;
        }
        else
        {
            copy.transform.parent = cache.transform;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = prefab.transform.localScale;
        }

        copy.SetActive(true);
        return copy;
    }

    /// <summary>
    /// Hands the object back to its pool: it gets OnFactoryDestroy and is deactivated. An object
    /// handed back already is left alone. One the factory did not make is destroyed after the
    /// message.
    /// </summary>
    public static void Destroy(GameObject go)
    {
        if (go == null || !go.activeSelf)
        {
            return;
        }

        go.SendMessage("OnFactoryDestroy", SendMessageOptions.DontRequireReceiver);
        go.SetActive(false);

        if (instance == null || !instance.prefabOfCopy.ContainsKey(go))
        {
            Object.Destroy(go);
        }
    }

    /// <summary>
    /// Hands back every copy still in use, as at the start of a round.
    /// </summary>
    public static void DestroyAll()
    {
        // The lists are copied first, since OnFactoryDestroy may hand back or make other copies.
        foreach (List<GameObject> pool in new List<List<GameObject>>(instance.pools.Values))
        {
            List<GameObject> copies = new List<GameObject>(pool);
            for (int i = 0; i < copies.Count; i++)
            {
                if (copies[i] != null)
                {
                    Destroy(copies[i]);
                }
            }
        }
    }

    /// <summary>
    /// The object under the factory that holds the prefab's copies, made on first use.
    /// </summary>
    public static GameObject GetCacheFromPrefab(GameObject prefab)
    {
        GameObject cache;
        if (!instance.caches.TryGetValue(prefab, out cache) || cache == null)
        {
            cache = new GameObject(prefab.name + " Cache");
            cache.transform.SetParent(instance.transform, false);
            instance.caches[prefab] = cache;
            if (!instance.pools.ContainsKey(prefab))
            {
                instance.pools[prefab] = new List<GameObject>();
            }
        }
        return cache;
    }
}
