using UnityEngine;

/// <summary>The commands a robot gives the monster it drives.</summary>
public interface IOperate {
    void Attack(Vector2 target);
    void Move(Vector2 dir, float speed);
    void StopMove();
    void StopAttack();
    bool CanOperate();
    bool CanAttack();
    bool IsMove();
    bool IsAttack();
}
