using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using Survival.Interface.Game.Offer;
using UnityEngine;

/// <summary>
/// Rewarded videos over Appodeal. The placement names the reward: "Resurrect", the HUD refills
/// "Add_HP", "Add_Food", "Add_Dino_HP", or else the name of an offer paid by watching.
/// </summary>
public static class MyAppodeal
{
    private static RewardListener listener;
    private static string placement;

    /// <summary>
    /// True while an outside full-screen view (a video, the Play Games screens) is in front of the
    /// game.
    /// </summary>
    public static bool isShow { get; private set; }

    public static void SetShow(bool value)
    {
        isShow = value;
    }

    /// <summary>
    /// False when no video is ready; otherwise the video starts and its reward comes when it ends.
    /// </summary>
    public static bool showRewardedVideo(string placement)
    {
        if (listener == null)
        {
            listener = new RewardListener();
            Appodeal.setRewardedVideoCallbacks(listener);
        }
        if (!Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            return false;
        }
        MyAppodeal.placement = placement;
        SetShow(true);
        return Appodeal.show(Appodeal.REWARDED_VIDEO, placement);
    }

    private static void Reward(string placement)
    {
        switch (placement)
        {
            case "Resurrect":
                MyPlayer.instance.Resurrect();
                SceneController.instance.panelDie.Hide();
                break;
            case "Add_HP":
                Object.FindObjectOfType<SlidersController>().RewardVideoAddHp();
                break;
            case "Add_Food":
                Object.FindObjectOfType<SlidersController>().RewardVideoAddFood();
                break;
            case "Add_Dino_HP":
                Object.FindObjectOfType<SlidersController>().RewardVideoAddDinoHp();
                break;
            default:
                OfferChecker.Instance.OnAdsShow(OfferChecker.Instance.GetOffer(placement));
                break;
        }
    }

    private class RewardListener : IRewardedVideoAdListener
    {
        public void onRewardedVideoFinished(double amount, string name)
        {
            string rewarded = placement;
            DoOnMainThread.AddAction(() => Reward(rewarded));
        }

        public void onRewardedVideoClosed(bool finished)
        {
            SetShow(false);
        }
    }
}
