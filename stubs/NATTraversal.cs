// Stand-in for the NATTraversal plugin's NATHelper: no router is found, so no port is mapped.
using System;
using Open.Nat;

namespace NATTraversal
{
    public enum Protocol
    {
        Both
    }

    public class NATHelper
    {
        public bool isDoneFindingNATDevice { get; private set; }

        public void findNatDevice() { isDoneFindingNATDevice = true; }

        // No device: the mapping fails at once.
        public void mapPort(int externalPort, int internalPort, int lifetime, Protocol protocol, string description, Action<Mapping, bool> onDone)
        {
            onDone(null, true);
        }

        public void RemoveAllPortMappings() { }
    }
}
