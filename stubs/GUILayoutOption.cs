// Stand-in for UnityEngine's GUILayoutOption (layout options are ignored).
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }
}
