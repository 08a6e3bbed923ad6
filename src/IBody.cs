using UnityEngine;

/// <summary>A character's body: what hits, damage, kills and recovery reach.</summary>
public interface IBody {
    /// <summary>hasSound is false for the follow-up hit of an attack.</summary>
    void TakeHit(int weaponType, int element, bool hasSound = true);
    void TakeDamage(int element, int enhance, float dmg, int source);
    void InstantKill(GameObject src, string info);
    void StatusRecover();
    float GetSize();
    void SlowDown(float rate);
    void SlowRecover();
}
