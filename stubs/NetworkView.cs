// Stand-in for UnityEngine's NetworkView (RPC sender, view id, scope and state sync settings; see Network.cs).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class NetworkView : Behaviour
    {
        // Views made while a scene is built; kept out of the fields, which Instantiate copies.
        static readonly ConditionalWeakTable<NetworkView, object> sceneViews = new ConditionalWeakTable<NetworkView, object>();

        NetworkViewID id;
        // Players this view's state is not sent to. Replaced, not changed: Instantiate shares it with the copy.
        int[] outOfScope = new int[0];

        public NetworkView()
        {
            if (Engine.building) sceneViews.Add(this, null);
        }

        // The component whose OnSerializeNetworkView this view calls (set by the scene builder);
        // unset, the first MonoBehaviour of the object that has one.
        public Component observed;
        public NetworkStateSynchronization stateSynchronization { get; set; } = NetworkStateSynchronization.ReliableDeltaCompressed;
        public int group { get; set; }

        // A scene view that was never given an id takes one from its object's name, the same in every
        // process; a view made later (Instantiate, AddComponent) is unassigned until it is given one.
        public NetworkViewID viewID
        {
            get
            {
                if (id.isUnassigned && sceneViews.TryGetValue(this, out _)) return NetworkViewID.Scene(gameObject.name);
                return id;
            }
            set { id = value; }
        }

        public bool SetScope(NetworkPlayer player, bool relevancy)
        {
            List<int> list = new List<int>(outOfScope);
            list.Remove(player.index);
            if (!relevancy) list.Add(player.index);
            outOfScope = list.ToArray();
            return relevancy;
        }

        internal bool InScope(NetworkPlayer player) { return Array.IndexOf(outOfScope, player.index) < 0; }

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            Network.SendRPC(this, name, mode, args);
        }

        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            Network.SendRPC(this, name, target, args);
        }
    }
}
