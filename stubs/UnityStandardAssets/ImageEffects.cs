// Stand-in of the engine's Standard Assets image effects namespace (UnityStandardAssets.ImageEffects):
// src imports it but uses none of its types; this placeholder only makes the namespace exist.
namespace UnityStandardAssets.ImageEffects
{
    internal static class Placeholder { }
}
