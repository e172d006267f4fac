// Stand-in of UnityEngine.LayerMask for running the game without the engine: a fixed layer-name table.
// Layers: 0 Default, 1 TransparentFX, 2 Ignore Raycast, 4 Water, 5 UI (Unity's built-ins);
// 11 "Terrain" (LevelController puts combined box/sphere colliders there by number),
// 12 "TerrainDynamic" (moving terrain with a Rigidbody, asked by name in BallBehaviour),
// 13 "TerrainNoVertical" (LevelController's combined pipe capsules by number; BallBehaviour asks by name).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] s_Names = BuildNames();
        int m_Mask;

        static string[] BuildNames()
        {
            var n = new string[32];
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            n[11] = "Terrain"; n[12] = "TerrainDynamic"; n[13] = "TerrainNoVertical";
            return n;
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] != null && s_Names[i] == layerName) return i;
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException("layerNames");
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
        public override string ToString() { return m_Mask.ToString(); }
    }
}
