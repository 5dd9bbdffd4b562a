/*
 * Static helpers play a sound of the last instance to wake. They do nothing while no instance
 * exists or when the matching sound field is unassigned.
 */
using UnityEngine;

/// <summary>
/// One-shot sounds of the player.
/// </summary>
public class PlayerSound : MonoBehaviour
{
    public static PlayerSound instance;

    public MySound sndSwimDown;
    public MySound sndBreakItem;
    public MySound sndBuyItem;
    public MySound sndAttack;

    private void Awake()
    {
        instance = this;
    }

    public static void Breakitem()
    {
        Play(instance != null ? instance.sndBreakItem : null);
    }

    public static void BuyItem()
    {
        Play(instance != null ? instance.sndBuyItem : null);
    }

    public static void PlayerAttack()
    {
        Play(instance != null ? instance.sndAttack : null);
    }

    private static void Play(MySound sound)
    {
        if (sound != null)
            sound.play(0);
    }
}
