using UnityEngine;

/// <summary>A monster whose soul box the player breaks to end it for good.</summary>
public interface ISoulBreaker {
    void SoulBreak(GameObject src);
    bool CheckLastDeath();
}
