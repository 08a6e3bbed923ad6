using UnityEngine;

/// <summary>A stage object that reacts to being struck.</summary>
public interface IHittable {
    void TakeHit(GameObject src);
}
