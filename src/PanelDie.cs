using UnityEngine;

/// <summary>
/// Death screen; its buttons (resurrect by video, move to bed) are SaveManager's.
/// </summary>
public class PanelDie : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
