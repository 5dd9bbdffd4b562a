using Survival.Incendent;
using UnityEngine;

/// <summary>
/// Root of the quest interface on the game screen (the quest button and its panels); other
/// canvases hide it while they are open.
/// </summary>
public class SceneQuest : MonoBehaviour
{
    public static SceneQuest Instance;

    public MenuQuestContainer MenuQuest;

    void Awake()
    {
        Instance = this;
    }
}
