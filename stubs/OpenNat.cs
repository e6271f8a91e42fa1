// Stand-in for Open.Nat's Mapping (a router port mapping; none is ever made here).
namespace Open.Nat
{
    public enum Protocol
    {
        Tcp,
        Udp
    }

    public class Mapping
    {
        public int PublicPort { get; set; }
        public Protocol Protocol { get; set; }
    }
}
