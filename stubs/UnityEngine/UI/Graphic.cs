// Stand-in of UnityEngine.UI.Graphic, MaskableGraphic and UIVertex for running the game without the engine: state only, nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        // Unity gives every UI object a RectTransform; the stand-in swaps the Transform for one on first use.
        public RectTransform rectTransform { get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); } }

        // Unity keeps one on every Graphic; the stand-in adds it on first use.
        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        // Cross-fades tint the CanvasRenderer (not `color`), as in Unity; the stand-in applies the target at once.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CanvasRenderer r = canvasRenderer;
            if (!useAlpha) targetColor.a = r.GetColor().a;
            r.SetColor(targetColor);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera) { return IsActive(); }

        protected virtual void OnFillVBO(List<UIVertex> vbo) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public struct UIVertex
    {
        public Vector3 normal;
        public Color32 color;
    }
}
