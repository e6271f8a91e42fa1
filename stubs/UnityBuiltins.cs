// Stand-in for UnityScript.Lang.UnityBuiltins (UnityScript's global functions).
namespace UnityScript.Lang
{
    public static class UnityBuiltins
    {
        public static int parseInt(int value) { return value; }
    }
}
