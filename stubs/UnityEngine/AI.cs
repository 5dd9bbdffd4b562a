// Stand-in for UnityEngine.AI: there is no baked navigation mesh, so every point counts as on
// the mesh (SamplePosition answers the point itself); obstacles keep their enabled flag.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public sealed class NavMeshObstacle : Behaviour { }
}
