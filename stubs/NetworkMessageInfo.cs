// Stand-in for UnityEngine's NetworkMessageInfo (who sent a message, and when).
namespace UnityEngine
{
    public struct NetworkMessageInfo
    {
        internal NetworkMessageInfo(NetworkPlayer sender, double timestamp, NetworkView networkView)
        {
            this.sender = sender;
            this.timestamp = timestamp;
            this.networkView = networkView;
        }

        public NetworkPlayer sender { get; }
        public double timestamp { get; }
        public NetworkView networkView { get; }
    }
}
