/*
 * Keeps a list of GameObjects with no duplicates, which Register and Unregister maintain.
 * Subclasses decide in UpdateListTop which object becomes ListTop.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class ActiveObjectCollection
{
    protected List<GameObject> activeObjects;
    public ActiveObjectCollection()
    {
        activeObjects = new List<GameObject>();
    }

    public abstract void UpdateListTop();
    public GameObject ListTop { get; protected set; }
    public void RegisterObject(GameObject obj)
    {
        // The Contains check makes registering an object twice a no-op, at the cost of a linear
        // scan.
        if (!activeObjects.Contains(obj))
        {
            activeObjects.Add(obj);
        }
    }
    public void UnregisterObject(GameObject obj)
    {
        activeObjects.Remove(obj);
    }
    public virtual void ClearObjects()
    {
        activeObjects.Clear();
    }
}
