/*
 * Defers text changes by one frame. The setter starts a coroutine that writes the string on the
 * next frame, while the getter reads the label at once, so reading right after setting returns the
 * previous text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextBox : MonoBehaviour
{
    public Text contentText;
    public string text
    {
        get => contentText.text;
        set => StartCoroutine(UpdateText(value));
    }

    private void Start()
    {
        if (contentText == null)
        {
            contentText = gameObject.FindComponent<Text>("Text");
        }
    }
    private IEnumerator UpdateText(string str)
    {
        yield return null;
        contentText.text = str;
    }
}
