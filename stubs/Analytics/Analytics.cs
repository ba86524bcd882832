// Stand-in of an outside SDK's `Analytics` namespace: not the SDK. The game imports the namespace and
// uses no type from it; this placeholder only makes the namespace exist.
namespace Analytics
{
    internal class Placeholder { }
}
