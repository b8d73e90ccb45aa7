// Stand-in for Unity's WWW: reads file:// URLs from this machine (text, error for a missing file,
// texture size from a PNG's header). Other URLs report an error. It is not Unity.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        private readonly byte[] _bytes;

        public WWW(string url)
        {
            if (!url.StartsWith("file://", StringComparison.Ordinal))
            {
                error = "Unsupported URL: " + url;
                return;
            }

            string path = url.Substring("file://".Length);
            if (!File.Exists(path))
            {
                error = "Cannot open file: " + path;
                return;
            }

            _bytes = File.ReadAllBytes(path);
        }

        public string error { get; }

        public string text => _bytes == null ? "" : System.Text.Encoding.UTF8.GetString(_bytes);

        public Texture2D texture
        {
            get
            {
                var result = new Texture2D(8, 8, TextureFormat.ARGB32, false);
                LoadImageIntoTexture(result);
                return result;
            }
        }

        /// <summary>
        /// Only the width and height from the PNG header are copied and no pixels are read, while
        /// Unity decodes the whole PNG or JPG image.
        /// </summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
            const int widthOffset = 16;
            if (_bytes == null || _bytes.Length < widthOffset + 8 || _bytes[1] != 'P' || _bytes[2] != 'N' || _bytes[3] != 'G')
            {
                return;
            }

            tex.width = ReadBigEndian(widthOffset);
            tex.height = ReadBigEndian(widthOffset + 4);
        }

        private int ReadBigEndian(int offset) =>
            (_bytes[offset] << 24) | (_bytes[offset + 1] << 16) | (_bytes[offset + 2] << 8) | _bytes[offset + 3];
    }
}
