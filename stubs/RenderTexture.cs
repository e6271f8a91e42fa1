// Stand-in for UnityEngine's RenderTexture (keeps its pixels so Blit and ReadPixels copy them).
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }

    public class RenderTexture : Texture
    {
        internal Color[] pixels;

        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            w = width;
            h = height;
            pixels = new Color[width * height];
        }

        internal override Color[] Pixels { get { return pixels; } }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which returns the texture to its pool of temporaries.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { }
    }
}
