// Stand-in of UnityEngine.Canvas, CanvasGroup, CanvasRenderer and RenderMode for running the game without the engine: state only, nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        private int m_SortingOrder;
        private Camera m_WorldCamera;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }
    }

    /// <summary>
    /// Alpha and interactable are only stored here. In Unity they also fade and lock the group's
    /// child UI elements.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;
        private bool m_Interactable = true;
        private bool m_BlocksRaycasts = true;
        private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    // Holds the tint that Graphic.CrossFadeColor/CrossFadeAlpha set (white, alpha 1 by default).
    public sealed class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public void SetColor(Color color) { m_Color = color; }
        public Color GetColor() { return m_Color; }
        public void SetAlpha(float alpha) { m_Color.a = alpha; }
        public float GetAlpha() { return m_Color.a; }
    }
}
