/*
 * Turns a ScrollRect into a virtual joystick. Dragging moves the content handle, and OnDrag keeps
 * it within a circle whose radius is half the control's width. While the handle is visible, every
 * frame publishes its offset divided by that radius as stickAxis and raises joystickMoveCallback.
 * Ending a drag hides the handle, zeroes the axis and raises joystickMoveEndCallback.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JoystickControl : ScrollRect
{
    public Vector2 stickAxis { get; private set; }
    private float moveRadius;

    public event Action<Vector2> joystickMoveCallback;
    public event Action joystickMoveEndCallback;

    protected override void Awake()
    {
        stickAxis = Vector2.zero;
    }

    protected override void Start()
    {
        // A 200-wide control gives radius 100, so a handle at (50, 0) reads as axis (0.5, 0), and
        // full deflection has length 1.
        moveRadius = GetComponent<RectTransform>().sizeDelta.x * 0.5f;
        content.gameObject.SetActive(false);
    }
    // 在UI上拖拽时调用
    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        content.gameObject.SetActive(true);
        Vector2 contentPosition = content.anchoredPosition;
        if (contentPosition.magnitude > moveRadius)
        {
            contentPosition = contentPosition.normalized * moveRadius;
            SetContentAnchoredPosition(contentPosition);
        }
    }
    //触摸点离开屏幕时调用
    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        content.gameObject.SetActive(false);
        stickAxis = Vector2.zero;
        joystickMoveEndCallback?.Invoke();
    }
    private void Update()
    {
        if (content.gameObject.activeInHierarchy)
        {
            stickAxis = content.anchoredPosition / moveRadius;
            joystickMoveCallback?.Invoke(stickAxis);
        }
    }
}
