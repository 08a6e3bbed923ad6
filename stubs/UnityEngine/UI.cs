// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// components that keep their state and call their events; nothing is drawn. The host presses
// buttons and sends pointer events through EngineHost.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (UnityAction c in calls.ToList()) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg) { foreach (UnityAction<T0> c in calls.ToList()) c(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public Vector2 delta;
        public Camera pressEventCamera;
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag }

    /// <summary>Calls the entries registered for the pointer events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        /// <summary>
        /// Drag entries never run in this stub, since this EventTrigger implements no IDragHandler;
        /// Unity's EventTrigger also dispatches drag, scroll and selection events to its entries.
        /// </summary>
        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in triggers.ToList()) if (e.eventID == id) e.callback.Invoke(data);
        }
        public void OnPointerEnter(PointerEventData d) => Execute(EventTriggerType.PointerEnter, d);
        public void OnPointerExit(PointerEventData d) => Execute(EventTriggerType.PointerExit, d);
        public void OnPointerDown(PointerEventData d) => Execute(EventTriggerType.PointerDown, d);
        public void OnPointerUp(PointerEventData d) => Execute(EventTriggerType.PointerUp, d);
        public void OnPointerClick(PointerEventData d) => Execute(EventTriggerType.PointerClick, d);
    }

    /// <summary>Keeps the selected object; there is no pointer over any UI in the host.</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem fallback;
        static EventSystem active;
        /// <summary>
        /// Unlike Unity, where current is null until an EventSystem is enabled, this stub creates a
        /// persistent fallback EventSystem object on the first read with none active and returns it
        /// from then on.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (active != null) return active;
                if (fallback == null)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    fallback = go.AddComponent<EventSystem>();
                }
                return fallback;
            }
            set => active = value;
        }
        public GameObject currentSelectedGameObject { get; private set; }
        protected override void OnEnable() { active = this; }
        protected override void OnDisable() { if (active == this) active = null; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        /// <summary>
        /// Always false here, whereas Unity raycasts the pointer against the UI.
        /// </summary>
        public bool IsPointerOverGameObject() => false;
    }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { public int sortingOrder; }
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true; Unity casts a ray through the
            // camera onto the rectangle's plane and can return false.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
            => cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
    }


    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };
        /// <summary>
        /// Only the nearest CanvasGroup above is read; Unity also applies groups further up unless
        /// one of them ignores parent groups.
        /// </summary>
        public virtual bool IsInteractable() => interactable && (GetComponentInParent<CanvasGroup>()?.interactable ?? true);
        public virtual void Select() => EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A click reaches the listeners only on an active, interactable button.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The pointer button in eventData is not checked, while Unity's Button reacts only to
            // the left button.
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal readonly List<Toggle> toggles = new List<Toggle>();
        internal void NotifyToggleOn(Toggle on)
        {
            foreach (Toggle t in toggles.Where(t => t != on && t.isOn).ToList()) t.isOn = false;
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;

        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.toggles.Remove(this); m_Group = value; if (value != null && !value.toggles.Contains(this)) value.toggles.Add(this); }
        }

        protected override void Awake() { if (m_Group != null) group = m_Group; }

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.toggles.Count(t => t.isOn) <= 1) return;
            m_IsOn = value;
            if (value) m_Group?.NotifyToggleOn(this);
            if (notify) onValueChanged.Invoke(value);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public Sprite image;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        [SerializeField] int m_Value;

        public int value
        {
            get => m_Value;
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }
        public void RefreshShownValue() { if (captionText != null && m_Value < options.Count) captionText.text = options[m_Value].text; }
    }

    /// <summary>A drag moves the content by the pointer's delta; when it ends the content rests.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true;
        /// <summary>
        /// Never updated by this stub, while Unity's ScrollRect keeps it current for inertia.
        /// </summary>
        public Vector2 velocity;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 dragStartPointer, dragStartContent;

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            dragStartPointer = eventData.position;
            dragStartContent = content != null ? content.anchoredPosition : Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            // The raw screen-space difference moves the content, without the conversion into
            // viewport space that Unity's ScrollRect makes.
            Vector2 d = eventData.position - dragStartPointer;
            SetContentAnchoredPosition(dragStartContent + new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0));
        }

        /// <summary>Unity's elastic movement, done at once: content no larger than its view goes back
        /// to its rest place (anchored at zero), larger content is pulled back inside the view.</summary>
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (content == null) return;
            Vector2 view = (viewport != null ? viewport : GetComponent<RectTransform>()).rect.size;
            Vector2 size = ContentSize();
            Vector2 p = content.anchoredPosition;
            Vector2 rested = new Vector2(Mathf.Clamp(p.x, -Mathf.Max(0, size.x - view.x), 0), Mathf.Clamp(p.y, 0, Mathf.Max(0, size.y - view.y)));
            if (rested != p) SetContentAnchoredPosition(rested);
        }

        /// <summary>The layout groups arrange nothing here, so a row that a HorizontalLayoutGroup lays
        /// out is measured as the group would size it: padding, active items and the spaces between.</summary>
        Vector2 ContentSize()
        {
            Vector2 size = content.rect.size;
            HorizontalLayoutGroup row = content.GetComponent<HorizontalLayoutGroup>();
            if (row == null) return size;
            var items = content.children.Where(c => c.gameObject.activeSelf).ToList();
            size.x = row.padding.horizontal + row.spacing * Math.Max(0, items.Count - 1)
                + items.Sum(c => c.GetComponent<LayoutElement>()?.preferredWidth ?? (c as RectTransform)?.sizeDelta.x ?? 0);
            return size;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            content.anchoredPosition = position;
            onValueChanged.Invoke(position);
        }
    }
}
