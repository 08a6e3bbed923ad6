using UnityEngine;

/// <summary>A weapon as its wielder uses it.</summary>
public interface IWeapon {
    bool Ready();
    void DoAttack(Vector2 pos, Vector2 dir);
    int GetWeaponType();
    float GetWeaponManaCost();
}
