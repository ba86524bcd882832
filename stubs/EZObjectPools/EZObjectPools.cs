// Stand-in of the EZObjectPools package's namespace: not the package. The game imports the namespace
// and uses no type from it; this placeholder only makes the namespace exist.
namespace EZObjectPools
{
    internal class Placeholder { }
}
