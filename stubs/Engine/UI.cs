// Stand-in for the engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems)
// and TextMesh Pro (TMPro): graphics with colour, buttons with onClick, dropdowns, texts whose
// preferred size follows their length, and the pointer event interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg) { foreach (UnityAction<T0> call in listeners.ToList()) call(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        [SerializeField] private Color graphicColor = Color.white;
        public bool raycastTarget = true;
        public virtual Color color { get => graphicColor; set => graphicColor = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled }
        public Sprite sprite;
        public Type type;
        public bool preserveAspect;

        public void SetNativeSize()
        {
            // The sprite's rect size is copied straight into sizeDelta and the image type is
            // ignored, whereas Unity also scales the size by the image's pixels-per-unit ratio.
            if (sprite != null) rectTransform.sizeDelta = sprite.rect.size;
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button invokes onClick here, whereas Unity's Button ignores clicks that
            // do not come from the left button.
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        private int selected;

        public int value
        {
            get => selected;
            set
            {
                int clamped = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1));
                if (clamped == selected) return;
                selected = clamped;
                onValueChanged.Invoke(selected);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            selected = 0;
        }

        public void AddOptions(List<string> names) => options.AddRange(names.Select(n => new OptionData(n)));
    }
}

namespace TMPro
{
    using UnityEngine.UI;

    public class TMP_Text : Graphic
    {
        [UnityEngine.SerializeField] private string content = string.Empty;
        public float fontSize = 36;

        public string text { get => content; set => content = value ?? string.Empty; }
        public void SetText(string value) => text = value;
        /// <summary>
        /// The preferred size is estimated from character counts rather than measured from glyphs
        /// as TextMesh Pro does: for "ab\ncde" at fontSize 36, the width is the longest line's 3
        /// characters × 36 × 0.5 = 54, and the height is 2 lines × 36 × 1.2 = 86.4.
        /// </summary>
        public float preferredWidth => content.Split('\n').Max(l => l.Length) * fontSize * 0.5f;
        public float preferredHeight => content.Split('\n').Length * fontSize * 1.2f;
    }

    [UnityEngine.RequireComponent(typeof(UnityEngine.MeshRenderer))]
    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }
}
