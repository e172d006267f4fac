// Stand-in of the editor's UnityEditor.AssetDatabase: loads an asset file of the project by its path from the project
// folder ("Assets/Prefabs/Floor.prefab"), in the same forms as Resources (JSON prefabs, .mesh, text, placeholders).
using System;
using System.IO;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        public static T LoadAssetAtPath<T>(string assetPath) where T : UnityEngine.Object => LoadAssetAtPath(assetPath, typeof(T)) as T;

        // Null when there is no such file or it gives no asset of that type.
        public static UnityEngine.Object LoadAssetAtPath(string assetPath, Type type)
        {
            string assets = Application.dataPath;
            if (assets == null) return null;
            assetPath = assetPath.Replace('\\', '/');
            string file = Path.Combine(Path.GetDirectoryName(assets.TrimEnd('/', '\\')), assetPath);
            if (!File.Exists(file)) return null;
            string ext = Path.GetExtension(assetPath);
            return Resources.LoadFile(assetPath.Substring(0, assetPath.Length - ext.Length), file, ext, type);
        }
    }
}
