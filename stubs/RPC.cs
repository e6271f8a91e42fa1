// Stand-in for UnityEngine's RPC attribute (marks the methods NetworkView.RPC may call).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute
    {
    }
}
