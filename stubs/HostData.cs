// Stand-in for UnityEngine's HostData (one room of the master server's list; see MasterServer.cs).
namespace UnityEngine
{
    public sealed class HostData
    {
        public string gameType { get; set; }
        public string gameName { get; set; }
        public int connectedPlayers { get; set; }
        public int playerLimit { get; set; }
        public string[] ip { get; set; }
        public int port { get; set; }
        public bool passwordProtected { get; set; }
        public string comment { get; set; }
        public string guid { get; set; }
    }
}
