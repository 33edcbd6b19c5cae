using UnityEngine;

// An object handed out by a Pool; GoToPool puts it back
public class PoolObject : MonoBehaviour
{
    [HideInInspector]
    public Pool pool;
    [HideInInspector]
    public string key;

    public void GoToPool()
    {
        gameObject.SetActive(false);
        // Without a pool the object is only deactivated.
        if (pool != null) pool.Return(this);
    }
}
