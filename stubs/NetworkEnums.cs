// Stand-in for the enums of UnityEngine's legacy networking (Unity's values).
namespace UnityEngine
{
    public enum RPCMode
    {
        Server = 0,
        Others = 1,
        All = 2,
        OthersBuffered = 5,
        AllBuffered = 6
    }

    public enum NetworkPeerType
    {
        Disconnected = 0,
        Server = 1,
        Client = 2,
        Connecting = 3
    }

    public enum NetworkConnectionError
    {
        CreateSocketOrThreadFailure = -2,
        NoError = 0,
        ConnectionFailed = 15,
        TooManyConnectedPlayers = 18,
        InvalidPassword = 23
    }

    public enum NetworkDisconnection
    {
        Disconnected = 19,
        LostConnection = 20
    }

    public enum NetworkStateSynchronization
    {
        Off = 0,
        ReliableDeltaCompressed = 1,
        Unreliable = 2
    }

    /// <summary>
    /// Unity's version also lists the master server registration results; this one defines only
    /// HostListReceived.
    /// </summary>
    public enum MasterServerEvent
    {
        HostListReceived = 4
    }
}
