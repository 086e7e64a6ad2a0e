// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): graphics, selectables, scroll views, layout, event system, event triggers and UnityEvents as plain state holders.
// Host side: a button press is onClick.Invoke(); an EventTrigger fires its entries through OnPointerDown and OnPointerClick(new PointerEventData(EventSystem.current)).
// ScrollRect calls onValueChanged at once when a normalized position is set to a new value.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_Calls.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in m_Calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_Calls.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored and nothing is kept; Unity's BaseEventData stores
        /// it and reads its selected object and input module through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    /// <summary>Unity's: EventSystem.current is the first enabled EventSystem.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(e => ReferenceEquals(e, null) || e == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        /// <summary>
        /// Nothing ever sets this, so it is always null here; in Unity it is the object the event
        /// system last selected.
        /// </summary>
        public GameObject currentSelectedGameObject { get; }

        protected virtual void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected virtual void OnDisable() { s_Systems.Remove(this); }
    }

    public enum EventTriggerType
    {
        PointerDown = 2, PointerClick = 4,
    }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEngine.Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get { if (m_Delegates == null) m_Delegates = new List<Entry>(); return m_Delegates; }
        }

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                    entry.callback.Invoke(eventData);
            }
        }

        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultGraphicMaterial;

        public virtual Color color { get; set; } = Color.white;

        Material m_Material;
        /// <summary>As Unity: the default UI material when none is set.</summary>
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (s_DefaultGraphicMaterial == null) s_DefaultGraphicMaterial = new Material { name = "Default UI Material" };
                return s_DefaultGraphicMaterial;
            }
            set { m_Material = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        float m_FillAmount = 1f;
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>The Image beside it (as the editor sets the target graphic).</summary>
        public Image image
        {
            get { return GetComponent<Graphic>() as Image; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Slider : Selectable
    {
        float m_MinValue = 0f;
        float m_MaxValue = 1f;
        float m_Value;

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }

        /// <summary>Kept between minValue and maxValue.</summary>
        public float value { get { return m_Value; } set { Set(value); } }

        void Set(float input) { m_Value = Mathf.Clamp(input, m_MinValue, m_MaxValue); }
    }

    public class Scrollbar : Selectable
    {
        float m_Size = 0.2f;

        public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }

        ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } }

        Vector2 m_Normalized;

        /// <summary>
        /// The value is only stored, and the getter gives back what was set: the content is not
        /// moved. In Unity the position is read from and written to where the content sits in its
        /// viewport.
        /// </summary>
        public Vector2 normalizedPosition
        {
            get { return m_Normalized; }
            set
            {
                if (value.x == m_Normalized.x && value.y == m_Normalized.y) return;
                m_Normalized = value;
                m_OnValueChanged.Invoke(m_Normalized);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_Normalized.x; }
            set { normalizedPosition = new Vector2(value, m_Normalized.y); }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredHeight { get; set; } = -1f;
    }

    /// <summary>
    /// Empty: no raycast against graphics is made, so a pointer finds nothing by itself and the
    /// host calls the handlers directly. Unity's raycaster finds the graphics under a pointer.
    /// </summary>
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
