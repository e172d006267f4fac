// Stand-in of UnityEngine.Camera for running the game without the engine: real projection maths, no rendering.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    // Looks along +z of its transform; screen pixels come from Screen.width/height (or the target texture) and rect.
    public class Camera : Behaviour
    {
        float m_FieldOfView = 60f;
        float m_NearClipPlane = 0.3f;
        float m_FarClipPlane = 1000f;
        bool m_Orthographic;
        float m_OrthographicSize = 5f;
        float m_Aspect = -1f; // below 0: from the pixel rect
        RenderTexture m_TargetTexture;
        CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        int m_CullingMask = -1;
        float m_Depth;
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        public Rect pixelRect
        {
            get
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
                float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
        }

        public float aspect
        {
            get
            {
                if (m_Aspect >= 0f) return m_Aspect;
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { m_Aspect = value; }
        }

        /// <summary>
        /// Render draws nothing in this stub, and RenderWithShader ignores its shader and tag. In
        /// Unity, both render the camera's view, into its target texture when one is set.
        /// </summary>
        public void Render() { }
        public void RenderWithShader(Shader shader, string replacementTag) { }

        // Half extents of the view at distance 1 (perspective) or of the view box (orthographic).
        Vector2 HalfExtents()
        {
            float h = m_Orthographic ? m_OrthographicSize : Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        Vector2 ScreenToNdc(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector2(r.width > 0 ? (p.x - r.x) / r.width * 2f - 1f : 0f, r.height > 0 ? (p.y - r.y) / r.height * 2f - 1f : 0f);
        }

        // Camera-space point (x right, y up, z forward) for a screen point at view depth z.
        Vector3 ScreenToLocal(Vector3 p, float z)
        {
            Vector2 ndc = ScreenToNdc(p), e = HalfExtents();
            float s = m_Orthographic ? 1f : z;
            return new Vector3(ndc.x * e.x * s, ndc.y * e.y * s, z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 e = HalfExtents();
            float s = m_Orthographic ? 1f : local.z;
            float nx = s != 0f ? local.x / (e.x * s) : 0f, ny = s != 0f ? local.y / (e.y * s) : 0f;
            Rect r = pixelRect;
            return new Vector3(r.x + (nx + 1f) * 0.5f * r.width, r.y + (ny + 1f) * 0.5f * r.height, local.z);
        }

        // The ray starts on the near plane and goes through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Quaternion rot = transform.rotation;
            Vector3 onNear = ScreenToLocal(position, m_NearClipPlane);
            Vector3 dir = m_Orthographic ? Vector3.forward : onNear.normalized;
            return new Ray(transform.position + rot * onNear, rot * dir);
        }
    }
}
