using UnityEngine;

/// <summary>
/// The tutorial scene part: the controller that moves the player's tutorial sequences on.
/// </summary>
public class SceneTutorial : MonoBehaviour
{
    public static SceneTutorial instance;

    public TutorialController tutorialController;

    void Awake()
    {
        instance = this;
    }
}
