/*
 * Reuses GameObject instances of one prefab instead of creating new ones each time. The list `all`
 * records every instance the pool has ever made. The stack `available` holds the inactive
 * instances that are ready to hand out again. Spawn pops from the stack or instantiates a new
 * object, and Unspawn deactivates an object and pushes it back. The counts are derived from these
 * two collections.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectPool
{
    private GameObject prefab;
    private Stack<GameObject> available;
    private List<GameObject> all;
    /// <summary>
    /// When set, newly made instances are hidden in the hierarchy and get a DontDestroy component.
    /// </summary>
    private bool persistent;

    public ObjectPool(GameObject prefab, int initialCapacity, int preInitCount, bool persistent)
    {
        this.prefab = prefab;
        this.persistent = persistent;

        if (initialCapacity > 0)
        {
            available = new Stack<GameObject>(initialCapacity);
            all = new List<GameObject>(initialCapacity);
        }
        else
        {
            available = new Stack<GameObject>();
            all = new List<GameObject>();
        }

        // The pool can start with instances already created and parked as inactive.
        PrePopulate(preInitCount);
    }

    public GameObject Spawn(Vector3 pos, Quaternion rot)
    {
        GameObject obj;
        if (available.Count == 0)
        {
            // New instances go into `all` but not onto `available`, so they count as active until
            // they are unspawned.
            obj = (GameObject)GameObject.Instantiate(prefab, pos, rot);

            if (persistent)
            {
                obj.hideFlags = HideFlags.HideInHierarchy;
                obj.AddComponent<DontDestroy>();
            }

            all.Add(obj);
        }
        else
        {
            // A reused object is moved to the requested pose before it is reactivated.
            obj = available.Pop();
            obj.transform.position = pos;
            obj.transform.rotation = rot;

            SetActive(obj, true);
        }
        return obj;
    }

    public GameObject Spawn(Vector3 pos, Quaternion rot, Transform parent)
    {
        GameObject obj = Spawn(pos, rot);
        obj.transform.parent = parent;
        return obj;
    }

    public bool Unspawn(GameObject obj)
    {
        // An object that is already available returns false, so it cannot be pushed twice and
        // handed out to two callers. The Contains check scans the whole stack.
        if (available.Contains(obj))
        {
            return false;
        }
        else
        {
            available.Push(obj);
            SetActive(obj, false);
            return true;
        }
    }

    public void UnspawnAll()
    {
        for (int i = 0; i < all.Count; i++)
        {
            GameObject obj = all[i];
            // The `obj` check skips instances that Unity has destroyed, and `activeSelf` skips
            // ones that are already inactive.
            if (obj && obj.activeSelf)
            {
                Unspawn(obj);
            }
        }
    }

    /// <summary>
    /// Instances are created in one pass and returned in a second. If each one were unspawned right
    /// away, the next Spawn would pop that same object, and count=5 would give only one instance.
    /// </summary>
    public void PrePopulate(int count)
    {
        GameObject[] list = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            list[i] = Spawn(Vector3.zero, Quaternion.identity);
            SetActive(list[i], true);
        }

        for (int i = 0; i < count; i++)
        {
            Unspawn(list[i]);
        }
    }

    public void Clear()
    {
        // The objects are deactivated first, then the pool drops every reference to them. They
        // stay in the scene, but the pool no longer tracks them.
        UnspawnAll();

        available.Clear();
        all.Clear();
    }

    public int GetCount()
    {
        return all.Count;
    }
    public int GetActiveCount()
    {
        // For example, with 10 instances made and 3 on the stack, 7 are active.
        return all.Count - available.Count;
    }
    public int GetAvailabledCount()
    {
        return available.Count;
    }
    public GameObject GetPrefab()
    {
        return prefab;
    }

    /// <summary>
    /// Destroys every instance the pool made, then empties both collections through Clear.
    /// </summary>
    public void DestroyAll()
    {
        foreach (GameObject obj in all)
        {
            Object.Destroy(obj);
        }

        Clear();
    }

    private void SetActive(GameObject obj, bool val)
    {

        obj.SetActive(val);
    }
}
