// Stand-in for Unity Standard Assets' third-person character namespace, which a game file imports
// but takes nothing from (the game drives its character with its own scripts): one marker type.
namespace UnityStandardAssets.Characters.ThirdPerson { internal static class NamespaceMarker { } }
