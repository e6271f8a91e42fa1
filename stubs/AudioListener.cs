// Stand-in for UnityEngine's AudioListener (the master volume as data).
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
