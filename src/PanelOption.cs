using UnityEngine;

public enum OptionTabs
{
    Shop
}

/// <summary>
/// The options panel: one group of its content per tab. While open the game is paused and the
/// player is in a menu.
/// </summary>
public class PanelOption : MonoBehaviour
{
    /// <summary>
    /// Indexed by OptionTabs.
    /// </summary>
    public GameObject[] Groups;

    public void ShowGroup(OptionTabs tab)
    {
        gameObject.SetActive(true);
        for (var i = 0; i < Groups.Length; i++)
            Groups[i].SetActive(i == (int)tab);
        MyPlayer.instance.inMenu = true;
        Time.timeScale = 0;
    }

    /// <summary>
    /// Closing an already closed panel changes nothing.
    /// </summary>
    public void Hide()
    {
        if (!gameObject.activeSelf)
            return;
        gameObject.SetActive(false);
        MyPlayer.instance.inMenu = false;
        Time.timeScale = 1;
    }
}
