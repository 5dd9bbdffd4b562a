// Stand-in for Unity's UI (UnityEngine.UI, plus RectTransform and Canvas): the components keep
// what is set on them so it reads back; a Button click runs onClick's listeners,
// Toggle and Slider raise onValueChanged when their value changes. Nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>A UI transform: anchors, pivot, size and the anchored position of its pivot.</summary>
    public partial class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);

        private Vector2 AnchorRef()
        {
            if (!(parent is RectTransform p)) return Vector2.zero;
            var r = p.rect;
            return new Vector2(r.x + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                               r.y + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
        }

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y) - AnchorRef();
            set { var a = value + AnchorRef(); localPosition = new Vector3(a.x, a.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                var ps = parent is RectTransform p ? p.rect.size : Vector2.zero;
                float w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x, h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get => new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y);
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => new Vector2(anchoredPosition.x + sizeDelta.x * (1 - pivot.x), anchoredPosition.y + sizeDelta.y * (1 - pivot.y));
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        internal static bool Wanted(System.Type t)
            => typeof(RectTransform).IsAssignableFrom(t) || typeof(UIBehaviour).IsAssignableFrom(t) || typeof(Canvas).IsAssignableFrom(t);

        /// <summary>Gives the object a RectTransform in place of its Transform (as adding a UI component does).</summary>
        internal static RectTransform Ensure(GameObject go)
        {
            if (go.transform is RectTransform have) return have;
            var old = go.transform;
            var rt = new RectTransform { localPosition = old.localPosition, localRotation = old.localRotation, localScale = old.localScale };
            rt.gameObject = go;
            rt.parentT = old.parentT;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (var c in old.children) { c.parentT = rt; rt.children.Add(c); }
            old.children.Clear();
            go.components[0] = rt;
            return rt;
        }

        internal void CopyRect(RectTransform src)
        {
            anchorMin = src.anchorMin; anchorMax = src.anchorMax; pivot = src.pivot; sizeDelta = src.sizeDelta;
        }
    }

    /// <summary>
    /// Canvas is empty in this stub; Unity's Canvas carries render mode, sorting order and scaling
    /// settings.
    /// </summary>
    public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    [System.Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        /// <summary>
        /// Button here only holds onClick and has no pointer handling, so nothing in this stub
        /// invokes it; Unity's Button invokes it on a pointer click when active and interactable.
        /// </summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        private bool m_IsOn = true;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        private float m_Value;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>Between 0 and 1; a change raises onValueChanged.</summary>
        public virtual float value
        {
            get => m_Value;
            // The value is always clamped to 0..1 here, since the stub has no minValue, maxValue
            // or wholeNumbers; Unity's Slider clamps to its own minValue..maxValue range, which
            // only defaults to 0..1.
            set { var v = Mathf.Clamp01(value); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
    }
}
