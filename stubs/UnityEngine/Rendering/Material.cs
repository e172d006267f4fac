// Stand-in of UnityEngine.Material and Shader for running the game without the engine: properties kept by name, no shading.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        internal Shader() { }

        // Every name is found: the stand-in has no shader list to miss from.
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Found.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_Found[name] = s; }
            return s;
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        // The Renderer that made this material as its own copy (see Renderer.material).
        internal Renderer m_Owner;

        // For placeholders made by the Resources loader (Unity has no public parameterless constructor).
        internal Material() { }

        public Material(Shader shader) { m_Shader = shader; }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        // A colour never set answers the usual shader default: grey half-alpha for "_TintColor", else white.
        public Color GetColor(string name)
        {
            Color c;
            if (m_Colors.TryGetValue(name, out c)) return c;
            return name == "_TintColor" ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : Color.white;
        }
        public void SetColor(string name, Color value) { m_Colors[name] = value; }

        public float GetFloat(string name) { float f; return m_Floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }

        public Vector2 GetTextureOffset(string name) { Vector2 v; return m_Offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
    }
}
