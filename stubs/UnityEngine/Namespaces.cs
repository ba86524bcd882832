// Stand-ins of engine namespaces that src imports but uses no type of (UnityEngine.Rendering,
// UnityEngine.Apple.ReplayKit): not the engine. A placeholder only makes each namespace exist.
namespace UnityEngine.Rendering
{
    internal static class Placeholder { }
}

namespace UnityEngine.Apple.ReplayKit
{
    internal static class Placeholder { }
}
