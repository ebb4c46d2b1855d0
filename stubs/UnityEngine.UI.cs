// Stand-in for Unity's UI and event modules (UnityEngine.UI, UnityEngine.Events): plain widgets holding
// their state, with listener lists; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() => listeners.ToList().ForEach(call => call());
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) => listeners.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        private Material mat;

        public Color color { get; set; } = Color.white;

        // Each graphic gets its own material on first read.
        public Material material
        {
            // Unity's Graphic reads as the shared default material while none is set, rather than
            // making a new one per graphic.
            get => mat ??= new Material();
            set => mat = value;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        private static readonly Font defaultFont = new Font { name = "Arial" };
        private Font ownFont;

        public string text { get; set; } = "";
        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; } = 14;

        public Font font
        {
            get => ownFont ?? defaultFont;
            set => ownFont = value;
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled,
        }

        private float fill = 1;

        public Sprite sprite { get; set; }
        public Type type { get; set; }

        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }

        public void SetNativeSize()
        {
            if (sprite)
            {
                ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }

    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool on;
        private ToggleGroup toggleGroup;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                if (value is not null && !value.toggles.Contains(this))
                {
                    value.toggles.Add(this);
                }
            }
        }

        // Switching one on switches the others of its group off first (each raising its event), then
        // raises its own. The last one on in a group without allowSwitchOff stays on.
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value)
                {
                    return;
                }
                if (!value && toggleGroup && !toggleGroup.allowSwitchOff && !toggleGroup.toggles.Exists(t => t && t != this && t.on))
                {
                    return;
                }
                on = value;
                foreach (Toggle other in value && toggleGroup ? toggleGroup.toggles.Where(t => t && t != this).ToArray() : new Toggle[0])
                {
                    other.isOn = false;
                }
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Takes a ToggleGroup on the parent as its group when none is set. Unity's Toggle does not
        /// do this: its group comes only from the group field.
        /// </summary>
        private void Awake()
        {
            if (!toggleGroup && transform.parent is not null)
            {
                group = transform.parent.GetComponent<ToggleGroup>();
            }
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class Scrollbar : Selectable
    {
        private float sizeValue, position;

        public float size
        {
            get => sizeValue;
            set => sizeValue = Mathf.Clamp01(value);
        }

        public float value
        {
            get => position;
            set => position = Mathf.Clamp01(value);
        }
    }

    public class Slider : Selectable
    {
        private float current;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;

        public float value
        {
            get => Mathf.Clamp(current, minValue, maxValue);
            set => current = Mathf.Clamp(value, minValue, maxValue);
        }
    }
}
