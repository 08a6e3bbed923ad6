/*
 * Drives an on-screen joystick. Pressing and dragging move the knob to the pointer inside the area
 * background, clamped to a circle whose radius is half the area's width, and turn the offset into
 * an axis of length at most 1. While touched, Update reports that axis to stickMoveCallback every
 * frame, even when the pointer is still. Releasing snaps the knob back, zeroes the axis, hides the
 * area image and raises stickMoveEndCallback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BtnstickControl : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IDragHandler
{
    public RectTransform areaBG;

    private Image areaImage;

    private RectTransform buttonRect;

    private float moveRadius;

    private Color originAreaColor;

    private Vector2 originPosition;

    public Vector2 stickAxis { get; private set; }

    public bool isTouch { get; private set; }

    public event Action<Vector2> stickMoveCallback;

    public event Action stickMoveEndCallback;

    private void Awake()
    {
        buttonRect = GetComponent<RectTransform>();
        areaImage = areaBG.GetComponent<Image>();
        // The tint is captured in Awake, before Start makes the area clear, so a press can restore
        // it.
        originAreaColor = areaImage.color;
        stickAxis = Vector2.zero;
        isTouch = false;
    }

    private void Start()
    {
        moveRadius = areaBG.rect.width * 0.5f;
        originPosition = buttonRect.anchoredPosition;
        stickAxis = Vector2.zero;
        areaImage.color = Color.clear;
    }

    private void Update()
    {
        if (isTouch)
        {
            if (this.stickMoveCallback != null)
            {
                this.stickMoveCallback(stickAxis);
            }
        }
    }

    public GameObject GetRootObject()
    {
        return transform.parent.gameObject;
    }

    public Transform GetRootTransform()
    {
        return transform.parent;
    }

    public RectTransform GetRootRect()
    {
        return transform.parent.GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isTouch = true;
        areaImage.color = originAreaColor;
        UpdateButtonOffset(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        UpdateButtonOffset(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        buttonRect.anchoredPosition = originPosition;
        stickAxis = Vector2.zero;
        areaImage.color = Color.clear;
        isTouch = false;
        if (this.stickMoveEndCallback != null)
        {
            this.stickMoveEndCallback();
        }
    }

    private void UpdateButtonOffset(PointerEventData data)
    {
        Vector2 localPoint;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(areaBG, data.position, data.pressEventCamera, out localPoint))
        {
            // If the screen point can't be mapped into the area, the knob keeps its last position
            // and the axis is recomputed from there.
            buttonRect.anchoredPosition = localPoint;
        }
        stickAxis = buttonRect.anchoredPosition - originPosition;
        // Example with radius 100: an offset of (60, 80) has length 100 and becomes axis (0.6,
        // 0.8). An offset of (120, 160) has length 200, so the axis is normalized to (0.6, 0.8)
        // and the knob is pulled back to origin plus (60, 80).
        if (stickAxis.magnitude <= moveRadius)
        {
            stickAxis /= moveRadius;
            return;
        }
        stickAxis = stickAxis.normalized;
        buttonRect.anchoredPosition = originPosition + stickAxis * moveRadius;
    }
}
