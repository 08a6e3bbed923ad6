using UnityEngine;

/// <summary>A stage object that acts on what touches it.</summary>
public interface IContact {
    void GetContact(GameObject src);
}
