// Stand-in for UnityEngine's Sprite (plain data).
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }
}
