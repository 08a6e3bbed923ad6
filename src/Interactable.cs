using UnityEngine;

/// <summary>A stage object the player can use when it is the nearest one in reach.</summary>
public interface Interactable {
    bool CanInteract();
    void Interact(GameObject src);
}
