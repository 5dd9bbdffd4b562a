// Stand-in for small Unity namespaces the game's files import: UnityEngine.U2D (sprite atlas),
// UnityEngine.Scripting (the Preserve attribute) and UnityEngine.Networking.Match (match info).
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object { }
}

namespace UnityEngine.Scripting
{
    [System.AttributeUsage(System.AttributeTargets.All)]
    public sealed class PreserveAttribute : System.Attribute { }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo { }
}
