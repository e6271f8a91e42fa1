// Stand-in for UnityEngine's Light and LightType (plain data).
namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        /// <summary>
        /// Unity's area light types, from 3 up, are absent.
        /// </summary>
        Point = 2,
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }
}
