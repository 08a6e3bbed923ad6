using UnityEngine;

/// <summary>Something dropped into the stage that slides to an offset from where it appears.</summary>
public interface IDrop {
    void Drop(Vector2 offset);
}
