/*
 * Hands out objects by key, reusing returned ones before making new ones. GetPoolObj first pops
 * the key's free stack, skipping entries that were destroyed. Failing that, it instantiates the
 * key's prefab (from the list, else from Resources) and tags the copy with this pool and the key.
 * Return only puts an object back on its key's stack.
 */
using System.Collections.Generic;
using UnityEngine;

// Reuses objects (e.g. cannonballs) by key instead of creating and destroying them
public class Pool : MonoBehaviour
{
    [System.Serializable]
    public class PoolPrefab
    {
        public string key;
        public GameObject prefab;
    }

    public static Pool instance;

    // prefabs by key; a key not listed here is loaded from Resources "Pool/<key>"
    public List<PoolPrefab> prefabs = new List<PoolPrefab>();

    private Dictionary<string, Stack<PoolObject>> free = new Dictionary<string, Stack<PoolObject>>();

    void Awake()
    {
        instance = this;
    }

    public GameObject GetPoolObj(string key, Vector3 position, Quaternion rotation)
    {
        Stack<PoolObject> stack;
        // Destroyed objects still sit on the stack but compare equal to null, so they are dropped
        // and the next one is tried.
        while (free.TryGetValue(key, out stack) && stack.Count > 0)
        {
            PoolObject pooled = stack.Pop();
            if (pooled == null) continue;
            pooled.transform.position = position;
            pooled.transform.rotation = rotation;
            pooled.gameObject.SetActive(true);
            return pooled.gameObject;
        }

        PoolPrefab entry = prefabs.Find(p => p.key == key);
        // A key in the list wins over a Resources asset of the same name.
        GameObject prefab = entry != null ? entry.prefab : Resources.Load("Pool/" + key) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Pool: no prefab for key " + key);
            return null;
        }

        GameObject obj = Instantiate(prefab, position, rotation);
        obj.SetActive(true);
        PoolObject poolObject = obj.GetComponent<PoolObject>();
        if (poolObject == null) poolObject = obj.AddComponent<PoolObject>();
        // The pool and key are stamped on the copy, so Return can file it under the key it was
        // asked for.
        poolObject.pool = this;
        poolObject.key = key;
        return obj;
    }

    public void Return(PoolObject obj)
    {
        Stack<PoolObject> stack;
        if (!free.TryGetValue(obj.key, out stack)) free[obj.key] = stack = new Stack<PoolObject>();
        // The Contains check keeps a second Return of the same object from putting it on the stack
        // twice and handing it out to two callers.
        if (!stack.Contains(obj)) stack.Push(obj);
    }
}
