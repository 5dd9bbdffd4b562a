// Stand-in for small Unity namespaces the game's files import but take nothing from:
// UnityEngine.U2D, UnityEngine.Scripting and UnityEngine.Networking.Match (one marker type each).
namespace UnityEngine.U2D { internal static class NamespaceMarker { } }
namespace UnityEngine.Scripting { internal static class NamespaceMarker { } }
namespace UnityEngine.Networking.Match { internal static class NamespaceMarker { } }
