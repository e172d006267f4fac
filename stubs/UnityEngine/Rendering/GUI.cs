// Stand-in of UnityEngine.GUI, GUIStyle, GUISkin, GUITexture, Gizmos, Font and RenderSettings for running the game without the engine: state only, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class GUIStyle
    {
        public string name { get; set; }
        public TextAnchor alignment { get; set; }

        public GUIStyle() { name = ""; }
    }

    public sealed class GUISkin : Object
    {
        Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>();

        // The same style object for a name every time, as Unity's skin holds one per name.
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s;
            if (!m_Styles.TryGetValue(styleName, out s)) { s = new GUIStyle(); s.name = styleName; m_Styles[styleName] = s; }
            return s;
        }
    }

    // Immediate-mode GUI: nothing is drawn and no button is ever clicked.
    public class GUI
    {
        static GUISkin s_Skin;

        public static GUISkin skin { get { if (s_Skin == null) s_Skin = new GUISkin(); return s_Skin; } set { s_Skin = value; } }

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static bool Button(Rect position, string text) { return false; }
    }

    public sealed class GUITexture : Behaviour
    {
        Rect m_PixelInset;
        Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        Texture m_Texture;

        public Rect pixelInset { get { return m_PixelInset; } set { m_PixelInset = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public sealed class Font : Object
    {
        public Font() { }
    }

    public sealed class RenderSettings : Object
    {
        public static Material skybox { get; set; }
    }
}
