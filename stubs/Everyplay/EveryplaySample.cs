// Stand-in of the Everyplay SDK's sample namespace (EveryplaySample): not the SDK. The game imports
// the namespace and uses no type from it; this placeholder only makes the namespace exist.
namespace EveryplaySample
{
    internal class Placeholder { }
}
