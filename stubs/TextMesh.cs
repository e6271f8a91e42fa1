// Stand-in for UnityEngine's TextMesh (draws nothing).
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
