/*
 * Turns touches on a screen area into a floating virtual stick: a press moves the assigned stick
 * to the touch point and shows it, drags are forwarded to it, and release hides it. Every handler
 * does nothing unless virtual controls are the current input mode. SetupButtonStick must supply
 * the stick before the first such event. isTouch and touchPosition expose the raw touch state to
 * other code.
 */
using SeldaDex.Basics;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScreenTouchArea : BaseObject, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    #region 成员
    private RectTransform areaRect;
    public bool isTouch { get; private set; }
    public Vector2 touchPosition { get; private set; }
    private BtnstickControl activeButtonStick;
    #endregion

    protected override void OnAwake()
    {
        base.OnAwake();
        areaRect = GetComponent<RectTransform>();
    }

    public void SetupButtonStick(BtnstickControl bs)
    {
        activeButtonStick = bs;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (GameSystem.IsCurrentVirtual())
        {
            touchPosition = eventData.position;
            isTouch = true;
            activeButtonStick.GetRootObject().SetActive(true);

            // The screen point is converted into the area's local space with the press camera, and
            // the stick is moved and pressed only when that conversion succeeds.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(areaRect, touchPosition, eventData.pressEventCamera, out Vector2 value))
            {
                activeButtonStick.GetRootRect().anchoredPosition = value;
                activeButtonStick.OnPointerDown(eventData);
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (GameSystem.IsCurrentVirtual())
        {
            // Release is not passed on to the stick; hiding its root object is all that ends the
            // touch here.
            isTouch = false;
            activeButtonStick.GetRootObject().SetActive(false);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (GameSystem.IsCurrentVirtual())
        {
            touchPosition = eventData.position;

            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(areaRect, touchPosition, eventData.pressEventCamera, out Vector2 value))
            {
                activeButtonStick.OnDrag(eventData);
            }
        }
    }
}
