using UnityEngine;

/// <summary>What a robot reads of the monster it drives.</summary>
public interface IOperateQuery {
    Vector2 GetPosition();
    float GetMoveSpeed();
    int GetWeaponType();
    float GetHealthPercetage();
}
