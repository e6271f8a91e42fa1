// Stand-in for UnityEngine's SpriteRenderer (draws nothing).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
