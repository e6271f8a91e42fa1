// Stand-in for UnityEngine's NetworkViewID (owner and number; scene views have owner -1, the default value is unassigned).
namespace UnityEngine
{
    public struct NetworkViewID
    {
        internal readonly int owner;
        internal readonly int id;

        internal NetworkViewID(int owner, int id) { this.owner = owner; this.id = id; }

        internal bool isUnassigned { get { return owner == 0 && id == 0; } }

        // FNV-1a of the name: the same in every process.
        internal static NetworkViewID Scene(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name) hash = (hash ^ c) * 16777619;
            return new NetworkViewID(-1, (int)hash);
        }

        public override bool Equals(object other)
        {
            return other is NetworkViewID o && o.owner == owner && o.id == id;
        }

        public override int GetHashCode() { return owner * 397 ^ id; }

        public override string ToString()
        {
            return owner < 0 ? "SceneID: " + id : "AllocatedID: " + id + " (owner " + owner + ")";
        }
    }
}
