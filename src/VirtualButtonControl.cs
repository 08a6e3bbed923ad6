/*
 * On-screen button that tracks whether a pointer is held on it. Pointer-down sets isPressed and
 * paints the background white, and pointer-up clears it and paints it black. Awake fetches the
 * background Image on this object and the components found under the names Text and Icon.
 * SetupText and SetupIcon therefore only work after Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class VirtualButtonControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private Image buttonImage;
    private Text buttonText;
    private Image buttonIcon;

    public bool isPressed { get; private set; }

    private Color releaseColor = Color.black;
    private Color pressedColor = Color.white;

    void Awake()
    {
        buttonImage = GetComponent<Image>();
        buttonText = ExtraFunctions.FindComponent<Text>(gameObject, "Text");
        buttonIcon = ExtraFunctions.FindComponent<Image>(gameObject, "Icon");
        isPressed = false;
    }

    void Start()
    {
        buttonImage.color = releaseColor;
    }

    public void SetupText(string str)
    {
        buttonText.text = str;
    }

    public void SetupIcon(Sprite sprite)
    {
        buttonIcon.sprite = sprite;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        buttonImage.color = pressedColor;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
        buttonImage.color = releaseColor;
    }
}
