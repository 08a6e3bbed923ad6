// Stand-in for Cinemachine: a virtual camera follows its target and carries the main camera with
// it; the other rig parts keep the values they are given.
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineComponentBase { }

    public class CinemachineFramingTransposer : CinemachineComponentBase { }

    public class CinemachineVirtualCamera : Behaviour
    {
        public Transform Follow;
        readonly Dictionary<System.Type, CinemachineComponentBase> parts = new Dictionary<System.Type, CinemachineComponentBase>();

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase, new()
        {
            // Adds a missing part on demand, unlike Cinemachine, which returns null.
            if (!parts.TryGetValue(typeof(T), out CinemachineComponentBase part)) parts[typeof(T)] = part = new T();
            return (T)part;
        }

        void LateUpdate()
        {
            if (Follow == null) return;
            transform.position = new Vector3(Follow.position.x, Follow.position.y, transform.position.z);
            Camera main = Camera.main;
            if (main != null) main.transform.position = new Vector3(Follow.position.x, Follow.position.y, main.transform.position.z);
        }
    }

    public class CinemachineConfiner : Behaviour
    {
        public Collider2D m_BoundingShape2D;
        public void InvalidatePathCache() { }
    }

    public class CinemachineImpulseSource : Behaviour
    {
        /// <summary>
        /// No shake happens here, unlike Cinemachine, which sends an impulse.
        /// </summary>
        public void GenerateImpulse() { }
    }
}
