/*
 * Writes the given value straight into the sprite's width, so 0.5 gives a bar 0.5 units wide, and
 * tints the sprite. SpriteRenderer size only applies in sliced or tiled draw mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class ValueBar : MonoBehaviour
{
    public SpriteRenderer barImage;

    public void ChangeValue(float percentage)
    {
        Vector2 size = barImage.size;
        size.x = percentage;
        barImage.size = size;
    }

    public void ChangeColor(Color color)
    {
        barImage.color = color;
    }
}
