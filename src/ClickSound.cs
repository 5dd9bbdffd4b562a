/*
 * Keeps the last awakened ClickSound in a static instance, so UI code can play either click sound.
 */
using UnityEngine;

/// <summary>
/// Button click sounds.
/// </summary>
public class ClickSound : MonoBehaviour
{
    public static ClickSound instance;

    public MySound click1;
    public MySound click5;

    void Awake()
    {
        instance = this;
    }

    public void PlayClick1()
    {
        click1.play(0);
    }

    public void PlayClick5()
    {
        click5.play(0);
    }
}
