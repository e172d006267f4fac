// Stand-in of UnityEngine.Sprite and SpriteRenderer for running the game without the engine: sizes and state, no drawing.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f); // normalised, as given to Create
        float m_PixelsPerUnit = 100f;

        // For placeholders made by the Resources loader (Unity has no public constructor).
        internal Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            var s = new Sprite();
            s.m_Texture = texture; s.m_Rect = rect; s.m_Pivot = pivot; s.m_PixelsPerUnit = pixelsPerUnit;
            if (texture != null) s.name = texture.name;
            return s;
        }

        public Rect rect { get { return m_Rect; } }
        // In pixels from the rect's corner, as Unity reports it.
        public Vector2 pivot { get { return new Vector2(m_Pivot.x * m_Rect.width, m_Pivot.y * m_Rect.height); } }

        // Local box in world units, placed around the pivot.
        public Bounds bounds
        {
            get
            {
                float w = m_Rect.width / m_PixelsPerUnit, h = m_Rect.height / m_PixelsPerUnit;
                return new Bounds(new Vector3((0.5f - m_Pivot.x) * w, (0.5f - m_Pivot.y) * h, 0f), new Vector3(w, h, 0f));
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }

        internal override Bounds InternalWorldBounds()
        {
            if (m_Sprite == null) return new Bounds(transform.position, Vector3.zero);
            return RenderMath.WorldBox(transform.localToWorldMatrix, m_Sprite.bounds);
        }
    }
}
