// Stand-in for UnityEngine's Graphics (draws nothing; Blit copies pixels).
namespace UnityEngine
{
    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) { }

        // Copies the source's pixels into dest, scaled by nearest sampling.
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source == null || dest == null || dest.w == 0 || dest.h == 0) return;
            Color[] src = source.Pixels;
            for (int y = 0; y < dest.h; y++)
                for (int x = 0; x < dest.w; x++)
                {
                    // Nearest sampling with no filtering, so a dest 4 wide taken from a source 2
                    // wide reads columns 0, 0, 1, 1.
                    int sx = source.w == 0 ? 0 : x * source.w / dest.w;
                    int sy = source.h == 0 ? 0 : y * source.h / dest.h;
                    dest.pixels[y * dest.w + x] = src.Length == 0 ? new Color() : src[sy * source.w + sx];
                }
        }
    }
}
