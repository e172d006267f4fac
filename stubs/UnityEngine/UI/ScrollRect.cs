// Stand-in of UnityEngine.UI.ScrollRect for running the game without the engine: normalized positions move the content; drags move it at once (no inertia, no elastic bounce).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private bool m_Inertia = true;
        private Vector2 m_Velocity;
        private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_Velocity = Vector2.zero;
            m_Dragging = true;
        }

        // The content follows eventData.delta (canvas units) on the enabled axes, kept within its range.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            if (m_Horizontal) DragAxis(0, eventData.delta.x);
            if (m_Vertical) DragAxis(1, eventData.delta.y);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) m_Dragging = false;
        }

        RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }

        // On one axis (0 = x, 1 = y), in the view's space (the view is taken to be the content's parent):
        // offset = content's lower edge minus the view's lower edge; hidden = content length minus view length.
        void Measure(int axis, out float offset, out float hidden)
        {
            RectTransform c = m_Content, v = viewRect;
            float scale = axis == 0 ? c.localScale.x : c.localScale.y;
            float cLen = (axis == 0 ? c.rect.width : c.rect.height) * scale;
            float vLen = axis == 0 ? v.rect.width : v.rect.height;
            float anchor = axis == 0 ? Mathf.Lerp(c.anchorMin.x, c.anchorMax.x, c.pivot.x) : Mathf.Lerp(c.anchorMin.y, c.anchorMax.y, c.pivot.y);
            float pivot = axis == 0 ? c.pivot.x : c.pivot.y;
            float pos = axis == 0 ? c.anchoredPosition.x : c.anchoredPosition.y;
            offset = anchor * vLen + pos - pivot * cLen;
            hidden = cLen - vLen;
        }

        // 0 = content's lower edge on the view's lower edge; 1 = upper edges together.
        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            float offset, hidden;
            Measure(axis, out offset, out hidden);
            if (hidden <= 0f) return offset < 0f ? 1f : 0f;
            return -offset / hidden;
        }

        void SetNormalized(int axis, float value)
        {
            if (m_Content == null) return;
            float offset, hidden;
            Measure(axis, out offset, out hidden);
            float delta = -value * hidden - offset;
            Vector2 p = m_Content.anchoredPosition;
            if (axis == 0) p.x += delta; else p.y += delta;
            m_Content.anchoredPosition = p;
        }

        void DragAxis(int axis, float delta)
        {
            float offset, hidden;
            Measure(axis, out offset, out hidden);
            if (hidden > 0f) SetNormalized(axis, Mathf.Clamp01(-(offset + delta) / hidden));
        }
    }
}
