// Stand-in for UnityEngine's Texture and its enums (plain data: size and sampling settings).
namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public class Texture : Object
    {
        internal int w;
        internal int h;

        public Texture() { }

        public int width { get { return w; } }
        public int height { get { return h; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;

        // The texture's pixels, bottom row first; blank for a texture that keeps none.
        internal virtual Color[] Pixels { get { return new Color[w * h]; } }
    }
}
