using UnityEngine;

/// <summary>
/// Menu sounds: the roulette background, crackle, fanfares and prize, and the shop, bag and build
/// menu sounds that panels play through the static calls.
/// </summary>
public class MenuSound : MonoBehaviour
{
    public static MenuSound instance;

    public MySound background;
    public MySound crackling;
    public MySound fanfaraStart;
    public MySound fanfaraEnd;
    public MySound prize;
    public MySound shopOpen;
    public MySound bagClose;
    public MySound buildMode;

    void Awake()
    {
        instance = this;
    }

    public void BackgroundPlay()
    {
        background.play(0);
    }

    public void BackgroundStop()
    {
        background.stop();
    }

    public void CracklingPlay()
    {
        crackling.play(0);
    }

    public void FanfaraStartPlay()
    {
        fanfaraStart.play(0);
    }

    public void FanfaraEndPlay()
    {
        fanfaraEnd.play(0);
    }

    public void PrizePlay()
    {
        prize.play(0);
    }

    public static void ShopOpen()
    {
        if (instance != null)
            instance.shopOpen.play(0);
    }

    public static void BagClose()
    {
        if (instance != null)
            instance.bagClose.play(0);
    }

    public static void BuildMode()
    {
        if (instance != null)
            instance.buildMode.play(0);
    }
}
