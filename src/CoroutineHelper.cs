/*
 * Spawns a pooled ChainBase hosted either by a given MonoBehaviour or by a hidden, lazily created
 * host that persists across scenes. StopAll affects only that hidden host.
 */
using UnityEngine;
using SeldaDex.CoroutineManagement;

public static class MonobehaviourExtend
{
    public static ChainBase StartChain(this MonoBehaviour mono)
    {
        return ChainBase.BasePool.Spawn(mono);
    }
}

public static class CoroutineChain
{
    private class Dispather : MonoBehaviour
    { }

    private static Dispather m_instance;
    private static Dispather Instance
    {
        get
        {
            // Unity's equality treats a destroyed component as null, so a destroyed host is
            // recreated here.
            if (null == m_instance)
            {
				m_instance = new GameObject("CoroutineChain").AddComponent<Dispather>();
                // The host survives scene loads, so chains started through Start keep running.
                GameObject.DontDestroyOnLoad(m_instance);
            }
            return m_instance;
        }
    }

    public static void StopAll()
    {
        if (m_instance != null)
            m_instance.StopAllCoroutines();
    }

    public static ChainBase Start
    {
        get
        {
            return ChainBase.BasePool.Spawn(Instance);
        }
    }
}
