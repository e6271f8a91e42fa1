// Stand-in for Unity namespaces that src/ names only in `using` lines: each just has to exist.
namespace UnityEngine.Networking { internal static class Placeholder { } }
namespace UnityEngine.Networking.Match { internal static class Placeholder { } }
namespace UnityEngine.Networking.Types { internal static class Placeholder { } }
namespace UnityEngine.Networking.NetworkSystem { internal static class Placeholder { } }
namespace UnityEngine.Rendering { internal static class Placeholder { } }
namespace UnityEngine.UI { internal static class Placeholder { } }
