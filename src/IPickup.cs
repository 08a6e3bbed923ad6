using UnityEngine;

/// <summary>Something the player picks up by coming near it.</summary>
public interface IPickup {
    void Pickup(GameObject src);
}
