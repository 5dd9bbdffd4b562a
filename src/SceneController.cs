/*
 * The last instance to wake is kept in the static field, and other scripts reach these HUD panels
 * through it.
 */
using UnityEngine;

/// <summary>
/// The game HUD canvas and its panels.
/// </summary>
public class SceneController : MonoBehaviour
{
    public static SceneController instance;

    public JoystickController panelController;
    public PanelInteraction panelInteraction;
    public UnderwaterPanel UnderwaterPanel;
    public PanelInventoryFast panelInventoryFast;
    public PanelDie panelDie;
    public PanelAfterResurrect panelAfterResurrect;
    public PanelInteractionTame panelInteractionTame;

    private void Awake()
    {
        instance = this;
    }
}
