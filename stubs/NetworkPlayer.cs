// Stand-in for UnityEngine's NetworkPlayer (the default value, index 0, is the server; clients are 1, 2, ...; -1 is a process in no network game; see Network.cs).
namespace UnityEngine
{
    public struct NetworkPlayer
    {
        internal readonly int index;

        internal NetworkPlayer(int index) { this.index = index; }

        public string ipAddress { get { return "127.0.0.1"; } }
        public int port { get { return Network.PortOf(this); } }

        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override bool Equals(object other) { return other is NetworkPlayer o && o.index == index; }
        public override int GetHashCode() { return index; }
        public override string ToString() { return index.ToString(); }
    }
}
