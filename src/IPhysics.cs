using UnityEngine;

/// <summary>A character's physics: pushes and physical statuses (PhysicsStateConfigs ids).</summary>
public interface IPhysics {
    void ImposeForce(Vector2 dir, float force);
    void ImposeStatus(int status);
    Vector2 GetCoordinate();
}
