using System.Collections.Generic;
using UnityEngine;
using SeldaDex.Services;

/// <summary>
/// Reuses game objects by asset: a cached object is deactivated under the cache root and handed
/// out again by PickObject; objects destroyed meanwhile are skipped.
/// </summary>
public class GameObjectPooler {
    public static GameObjectPooler Instance { get; } = new GameObjectPooler();

    private Dictionary<string, Stack<GameObject>> pools = new Dictionary<string, Stack<GameObject>>();
    private Dictionary<GameObject, string> poolKeys = new Dictionary<GameObject, string>();
    private Transform cacheRoot;

    private GameObjectPooler() { }

    public void InitializeCache(Transform root) {
        cacheRoot = root;
    }

    /// <summary>Destroys every cached object.</summary>
    public void ClearCache() {
        foreach (Stack<GameObject> pool in pools.Values) {
            foreach (GameObject obj in pool) {
                if (obj != null) {
                    Object.Destroy(obj);
                }
            }
        }
        pools.Clear();
        poolKeys.Clear();
    }

    /// <summary>An active object of the asset, at position when one is given.</summary>
    public GameObject PickObject(ResourceURI res, Vector3? position) {
        GameObject obj = null;
        Stack<GameObject> pool;
        if (pools.TryGetValue(res.resPath, out pool)) {
            while (obj == null && pool.Count > 0) {
                obj = pool.Pop();
            }
        }
        if (obj == null) {
            GameObject template = GameSystem.Instance.assetService.LoadAssetByURI<GameObject>(res);
            obj = Object.Instantiate(template);
            obj.name = res.resPath;
            poolKeys[obj] = res.resPath;
        }
        obj.transform.SetParent(null);
        if (position.HasValue) {
            obj.transform.position = position.Value;
        }
        obj.SetActive(true);
        return obj;
    }

    /// <summary>Keeps the object for reuse; one the pooler did not make is kept under its name.</summary>
    public void CacheObject(GameObject obj) {
        if (obj == null) {
            return;
        }
        string key;
        if (!poolKeys.TryGetValue(obj, out key)) {
            key = obj.name;
            poolKeys[obj] = key;
        }
        obj.SetActive(false);
        obj.transform.SetParent(cacheRoot);
        Stack<GameObject> pool;
        if (!pools.TryGetValue(key, out pool)) {
            pool = new Stack<GameObject>();
            pools[key] = pool;
        }
        if (!pool.Contains(obj)) {
            pool.Push(obj);
        }
    }
}
