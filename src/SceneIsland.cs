using UnityEngine;

/// <summary>
/// The island scene's hub: the scene objects other scripts reach. instance is null outside the
/// island scene.
/// </summary>
public class SceneIsland : MonoBehaviour
{
    public static SceneIsland instance;

    public Transform player;
    public AverageFPS averageFPS;
    public Camera CameraScreenShot;
    public Survival.Building.SpawnBuildingController spawnBuildingController;
    public TameManager tameManager;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }
}
