using UnityEngine;

/// <summary>A character that another can overwhelm (the abyss's grab).</summary>
public interface IOverwhelming {
    void GetOverwhelmed(GameObject src);
}
