// Stand-in for Unity's renderers, sprites, textures and materials: they keep their values and draw nothing. It is not Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are dropped, so the sprite keeps only its texture, while Unity's
        /// Sprite.Create uses them for the sprite's area and pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value) => _floats[name] = value;

        /// <summary>Host: reads a float property.</summary>
        public float GetFloat(string name) => _floats.TryGetValue(name, out float value) ? value : 0f;
    }

    public class Renderer : Component
    {
        private Material _material;

        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Material material => _material ?? (_material = new Material());
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
    }
}
