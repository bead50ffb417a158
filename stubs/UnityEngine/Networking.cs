// Stand-in for UnityEngine.Networking: the scripts name the namespace but use none of its types,
// so it holds only a marker that makes the namespace exist.
namespace UnityEngine.Networking
{
    internal static class NamespaceMarker
    {
    }
}
