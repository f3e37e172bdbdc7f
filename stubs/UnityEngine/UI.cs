// Stand-in for Unity's engine: the UI components (UnityEngine.UI), UnityEvent and the pointer events; nothing is drawn or laid out.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] int m_SortingOrder;

        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        static Material s_DefaultMaterial;
        [SerializeField] Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }
        // no Graphic here has a material of its own: all render with the UI's shared default one
        public Material materialForRendering => s_DefaultMaterial ??= new Material("Default UI Material");
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        /// <summary>
        /// This Button handles no pointer or submit events, so onClick runs only when Invoke is
        /// called on it directly. Unity's Button invokes it on a click or a submit while it is
        /// interactable and active.
        /// </summary>
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;

        // the range is Unity's default, 0 to 1, so the normalized value is the value
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
        public float normalizedValue { get => m_Value; set => this.value = value; }
    }

    public class GraphicRaycaster : MonoBehaviour { }

    public static class LayoutRebuilder
    {
        // there is no layout to rebuild
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void RemoveAllListeners() => m_Listeners.Clear();
        public void Invoke()
        {
            foreach (var call in m_Listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour { }

    public class PointerEventData
    {
        readonly EventSystem m_EventSystem;

        public PointerEventData(EventSystem eventSystem) => m_EventSystem = eventSystem;
    }
}
