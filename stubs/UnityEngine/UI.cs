// Part of the Unity engine stand-in: UnityEngine.UI controls; they hold their state and fire their real UnityEvents.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
    }

    // The vertex stream a Graphic fills in OnPopulateMesh.
    public class VertexHelper
    {
        readonly List<UIVertex> m_verts = new List<UIVertex>();
        readonly List<int> m_indices = new List<int>();

        public int currentVertCount => m_verts.Count;
        public void Clear() { m_verts.Clear(); m_indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = m_verts[i];
        public void AddVert(UIVertex v) => m_verts.Add(v);
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) => m_verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back });
        public void AddTriangle(int a, int b, int c) { m_indices.Add(a); m_indices.Add(b); m_indices.Add(c); }
    }

    // Rebuilds its vertices at the end of the frame's LateUpdate when marked dirty, as the canvas does.
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        protected bool m_VertsDirty = true;
        public readonly VertexHelper vertexHelper = new VertexHelper();

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get => m_Material; set { m_Material = value; SetMaterialDirty(); } }
        public RectTransform rectTransform => GetComponent<RectTransform>();

        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); SetLayoutDirty(); }
        public virtual void SetVerticesDirty() { m_VertsDirty = true; }
        /// <summary>
        /// Empty here. Unity's SetMaterialDirty registers the graphic for a material rebuild, and
        /// its SetLayoutDirty calls LayoutRebuilder.MarkLayoutForRebuild. In this stub,
        /// LayoutRebuilder.marked therefore never gets an entry from a graphic.
        /// </summary>
        public virtual void SetMaterialDirty() { }
        public virtual void SetLayoutDirty() { }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }

        public virtual void Rebuild()
        {
            m_VertsDirty = false;
            vertexHelper.Clear();
            OnPopulateMesh(vertexHelper);
        }

        // default: one quad over the rect, in the graphic's color
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform != null ? rectTransform.rect : new Rect();
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        void LateUpdate() { if (m_VertsDirty) Rebuild(); }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
        /// <summary>
        /// A plain field in this stub. Unity's fillAmount is a property that clamps the value to
        /// 0–1 and marks the vertices dirty.
        /// </summary>
        public float fillAmount = 1f;
    }

    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }

    // Lays the text out in fixed-width cells: one quad of 4 vertices per character, markup tags
    // and line breaks included (as empty quads), lines going down from the top of the rect.
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public float lineSpacing = 1f;
        public bool supportRichText = true;
        public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
        static readonly Regex s_tag = new Regex(@"\G</?(b|i|color|size|material|quad)(=[^>]*)?>");

        public virtual string text
        {
            get => m_Text;
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); SetLayoutDirty(); }
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            Layout(toFill);
        }

        Vector2 Layout(VertexHelper vh)
        {
            string s = m_Text ?? "";
            float advance = fontSize * 0.5f, lineHeight = fontSize * lineSpacing;
            Rect r = rectTransform != null ? rectTransform.rect : new Rect();
            bool wrap = horizontalOverflow == HorizontalWrapMode.Wrap && r.width > 0f;
            float x = 0f, y = 0f, widest = 0f;
            Color32 c = color;
            for (int i = 0; i < s.Length; i++)
            {
                int tagLen = 0;
                if (supportRichText && s[i] == '<') { Match m = s_tag.Match(s, i); if (m.Success) tagLen = m.Length; }
                if (tagLen > 0)
                {
                    for (int k = 0; k < tagLen; k++) Quad(vh, r.xMin + x, r.yMax - y, 0f, 0f, c);
                    i += tagLen - 1;
                    continue;
                }
                if (s[i] == '\n') { Quad(vh, r.xMin + x, r.yMax - y, 0f, 0f, c); x = 0f; y += lineHeight; continue; }
                if (wrap && x + advance > r.width && x > 0f) { x = 0f; y += lineHeight; }
                Quad(vh, r.xMin + x, r.yMax - y, advance, fontSize, c);
                x += advance;
                widest = Math.Max(widest, x);
            }
            return new Vector2(widest, s.Length > 0 ? y + lineHeight : 0f);
        }

        static void Quad(VertexHelper vh, float left, float top, float w, float h, Color32 c)
        {
            if (vh == null) return;
            int n = vh.currentVertCount;
            vh.AddVert(new Vector3(left, top), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(left + w, top), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(left + w, top - h), c, new Vector2(1, 0));
            vh.AddVert(new Vector3(left, top - h), c, new Vector2(0, 0));
            vh.AddTriangle(n, n + 1, n + 2);
            vh.AddTriangle(n + 2, n + 3, n);
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] bool m_Interactable = true;
        /// <summary>
        /// Canvas groups are ignored here and IsActive is folded in. Unity's IsInteractable reads
        /// the flag and the enclosing CanvasGroups, and Button checks IsActive separately.
        /// </summary>
        public virtual bool IsInteractable() => m_Interactable && IsActive();
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }

        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // Here the checkmark graphic is enabled or disabled. Unity keeps it enabled, fades its
            // alpha with CrossFadeAlpha and also updates the toggle's ToggleGroup.
            if (graphic != null) graphic.enabled = value;
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable()) isOn = !isOn;
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        [SerializeField] float m_Size = 0.2f;
        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value { get => m_Value; set => Set(value, true); }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }

        void Set(float v, bool notify)
        {
            v = Mathf.Clamp01(v);
            if (m_Value == v) return;
            m_Value = v;
            if (notify) onValueChanged.Invoke(v);
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        public Scrollbar horizontalScrollbar, verticalScrollbar;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 m_Normalized = new Vector2(0f, 1f);
    }

    // No layout pass runs here: the requests are recorded.
    public static class LayoutRebuilder
    {
        public static readonly List<RectTransform> marked = new List<RectTransform>();
        public static void MarkLayoutForRebuild(RectTransform rect) { if (rect != null && !marked.Contains(rect)) marked.Add(rect); }
    }
}
