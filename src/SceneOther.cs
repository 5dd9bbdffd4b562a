using UnityEngine;

/// <summary>
/// Holds the odd panels of the game screen: the screenshot share panel and the admin panel.
/// </summary>
public class SceneOther : MonoBehaviour
{
    public static SceneOther instance;

    public PanelShare panelShare;
    public PanelAdmin panelAdmin;

    void Awake()
    {
        instance = this;
    }
}
