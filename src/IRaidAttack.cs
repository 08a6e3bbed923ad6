using UnityEngine;

/// <summary>A monster that can dash at a target (the ghoul's raid).</summary>
public interface IRaidAttack {
    void RaidTarget(Vector2 target);
    bool CanRaidAttack();
    bool IsRaidAttack();
}
