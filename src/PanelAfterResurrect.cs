using UnityEngine;

/// <summary>
/// Told after a HARD-difficulty death: the pet and the items not equipped are lost.
/// </summary>
public class PanelAfterResurrect : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }
}
