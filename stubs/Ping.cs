// Stand-in for UnityEngine's Ping: this machine answers at once; other addresses are not reached.
namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address) { ip = address; }

        public string ip { get; }
        public bool isDone { get { return ip.StartsWith("127.") || ip == "localhost"; } }
        public int time { get { return isDone ? 0 : -1; } }
    }
}
