// Stand-in for UnityEngine's AudioClip (a name only; no sound here).
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
