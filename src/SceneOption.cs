using UnityEngine;

/// <summary>
/// The options scene part: the options panel with its tabs and the shop panel inside it.
/// </summary>
public class SceneOption : MonoBehaviour
{
    public static SceneOption instance;

    public PanelOption panelOption;
    public PanelShop panelShop;

    void Awake()
    {
        instance = this;
    }
}
