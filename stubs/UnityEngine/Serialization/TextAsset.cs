// Stand-in of UnityEngine.TextAsset for running the game without the engine: the bytes of a text file in Resources.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text) => data = Encoding.UTF8.GetBytes(text);

        internal TextAsset(byte[] bytes) => data = bytes;

        // UTF-8, without a byte order mark.
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
    }
}
