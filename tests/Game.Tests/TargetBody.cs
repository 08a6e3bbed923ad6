using System.Collections.Generic;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>A test target: records what reaches its body, physics and shields.</summary>
    public class TargetBody : MonoBehaviour, IBody, IPhysics, IShield, ICharacter
    {
        public readonly List<(int element, float dmg, int source)> damage = new List<(int, float, int)>();
        public readonly List<int> statuses = new List<int>();
        public bool magicShield, physicShield;

        public static TargetBody Place(Vector2 at, string tag = "MonsterSkeleton", string layer = "Enemy")
        {
            var go = new GameObject("Target") { tag = tag, layer = LayerMask.NameToLayer(layer) };
            go.transform.position = at;
            go.AddComponent<CircleCollider2D>().radius = 0.4f;
            return go.AddComponent<TargetBody>();
        }

        public float Total { get { float t = 0; foreach (var d in damage) t += d.dmg; return t; } }
        public void TakeHit(int weaponType, int element, bool hasSound = true) { }
        public void TakeDamage(int element, int enhance, float dmg, int source) => damage.Add((element, dmg, source));
        public void InstantKill(GameObject src, string info) { }
        public void StatusRecover() { }
        public float GetSize() => 0.4f;
        public float slowRate = 1;
        public void SlowDown(float rate) => slowRate = rate;
        public void SlowRecover() => slowRate = 1;
        public void ImposeForce(Vector2 dir, float force) { }
        public void ImposeStatus(int status) => statuses.Add(status);
        public Vector2 GetCoordinate() => transform.position;
        public bool CheckPhysicShield() => physicShield;
        public bool CheckMagicShield() => magicShield;
        public bool GetAlive() => true;
    }
}
