using UnityEngine;

/// <summary>A 2D point that JSON can carry.</summary>
public class JsonVector2 {
    public float x;
    public float y;

    public JsonVector2() { }

    public JsonVector2(float x, float y) {
        this.x = x;
        this.y = y;
    }

    public static explicit operator Vector2(JsonVector2 v) {
        return new Vector2(v.x, v.y);
    }
}
