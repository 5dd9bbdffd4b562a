/*
 * Tests the egg roulette panels: opening eggs for currency, the short-balance route to the shop,
 * and day-award thresholds with their daily reset. Egg builds a scene and one PanelRouletteEgg
 * with a single day-award marker template and its info row, activating the egg last so its
 * start-up sees the wiring. A second egg can join the same scene, which lets one test check that
 * each currency resets on its own.
 */
using System.Collections.Generic;
using System.Linq;
using Survival.Interface.Game.Offer;
using Survival.Interface.Game.Roulette;
using UnityEngine;
using Xunit;

public class RouletteTests
{
    /// <summary>
    /// The scene is held across Egg calls, so an egg built with same set to true uses the previous
    /// scene's PanelRoulette.
    /// </summary>
    private static List<Component> all;

    /// <summary>The egg panel of that currency, in a new scene unless <paramref name="same"/>.</summary>
    private static PanelRouletteEgg Egg(Currency currency, bool same = false)
    {
        if (!same)
        {
            all = TestScene.Build(typeof(SceneIsland), typeof(SceneController), typeof(SceneQuest), typeof(SceneOption), typeof(RewardPanel),
                typeof(EssencesBonusManager), typeof(MenuSound), typeof(PanelRoulette));
            // The roulette panel gets a Canvas, as UI components need one to lay out under.
            all.Get<PanelRoulette>().gameObject.AddComponent<Canvas>();
            all.Get<RewardPanel>().panel.SetActive(false);
        }
        var go = new GameObject("egg" + currency);
        go.SetActive(false);
        go.AddComponent<Animator>();
        var egg = go.AddComponent<PanelRouletteEgg>();
        egg.currency = currency;
        egg.panelRoulette = all.Get<PanelRoulette>();
        SceneBuilder.Wire(egg, go.transform, 1);
        var marker = new GameObject("marker");
        marker.SetActive(false);
        marker.AddComponent<RectTransform>();
        var award = marker.AddComponent<PanelRouletteDayAward>();
        SceneBuilder.Wire(award, marker.transform, 1);
        var row = new GameObject("row");
        row.SetActive(false);
        award.info.panelTemplateRectTransform = row.AddComponent<RectTransform>();
        SceneBuilder.Wire(row.AddComponent<PanelRouletteDayAwardInfoTemplate>(), row.transform, 1);
        egg.dayAward.dayAwardTemplate = marker;
        // The egg is activated only after its marker template and row are wired.
        go.SetActive(true);
        return egg;
    }

    [Fact]
    public void OpeningAnEggTakesTheCostAndTheRewardPanelGrantsTheRollAfterTheAnimation()
    {
        var egg = Egg(Currency.GOLD);
        Balance.golds = 150;
        int itemsBefore = MyPlayer.instance.items.Items.Sum(i => i.itemCount);
        // With timeScale at 0, the reward panel stays closed right after opening and appears only
        // after the 3.1 s run.
        Time.timeScale = 0;
        egg.BtnCrash1Egg();
        // One egg costs 100 gold, taking 150 to 50, and raises the GOLD open count to 1.
        Assert.Equal(50f, Balance.golds);
        Assert.Equal(1, PlayerPrefs.GetInt("RouletteCountGOLD"));
        Assert.False(RewardPanel.Instance.panel.activeSelf);
        Engine.Run(3.1f);
        Assert.True(RewardPanel.Instance.panel.activeSelf);
        int itemsGot = MyPlayer.instance.items.Items.Sum(i => i.itemCount) - itemsBefore;
        // The roll is either items or 50 gold, which would bring the balance back to 100.
        Assert.True(itemsGot > 0 || Balance.golds == 100, "one roll arrived: items or 50 gold");
    }

    [Fact]
    public void OpeningWithAShortBalanceOpensTheShopAndTakesNothing()
    {
        var egg = Egg(Currency.GOLD);
        Balance.golds = 899;
        // 899 gold is short for ten eggs, so the balance and the count are unchanged and the
        // options panel opens on the GOLD shop tab.
        egg.BtnCrash10Egg();
        Assert.Equal(899f, Balance.golds);
        Assert.Equal(0, PlayerPrefs.GetInt("RouletteCountGOLD"));
        Assert.True(SceneOption.instance.panelOption.gameObject.activeSelf);
        Assert.Equal(ShopItemType.GOLD, SceneOption.instance.panelShop.SelectType);
        Engine.Run(3.1f);
        Assert.False(RewardPanel.Instance.panel.activeSelf);
    }

    [Fact]
    public void AReachedThresholdIsTakenOnceAndEachCurrencysDailyResetClearsItsCountAndTakes()
    {
        var egg = Egg(Currency.GOLD);
        var crystal = Egg(Currency.CRYSTAL_EGG, true);
        var marker = egg.dayAward.GetComponentsInChildren<PanelRouletteDayAward>(true).First(m => m.day.count == 10);
        // At count 9 the 10-open threshold is not reached, so taking it does nothing.
        marker.UpdateCount(9);
        marker.ShowAwardInfo();
        marker.info.BtnTakeClick();
        Assert.False(marker.isTaked);
        float gold = Balance.golds;
        marker.UpdateCount(10);
        marker.ShowAwardInfo();
        marker.info.BtnTakeClick();
        marker.ShowAwardInfo();
        // A second take at count 10 pays nothing more, so the 200 gold is added once.
        marker.info.BtnTakeClick();
        Assert.Equal(gold + 200, Balance.golds);
        Assert.True(marker.isTaked);

        PlayerPrefs.SetInt("RouletteCountGOLD", 12);
        egg.gameObject.SetActive(false);
        // Re-enabling before the reset time has passed keeps the count at 12.
        egg.gameObject.SetActive(true);
        Assert.Equal(12, PlayerPrefs.GetInt("RouletteCountGOLD"));
        var crystalMarker = crystal.dayAward.GetComponentsInChildren<PanelRouletteDayAward>(true).First(m => m.day.count == 3);
        crystalMarker.isTaked = true;
        PlayerPrefs.SetInt("RouletteCountCRYSTAL_EGG", 12);
        foreach (var e in new[] { egg, crystal })
        {
            // Setting the next reset time to a second ago makes the next enable reset that
            // currency's count to 0 and clear its taken marker.
            PlayerPrefsX.SetLong("NextRouletteTime" + e.currency, BelnoFen.Utility.MyUtils.getTimeSec() - 1);
            e.gameObject.SetActive(false);
            e.gameObject.SetActive(true);
            Assert.Equal(0, PlayerPrefs.GetInt("RouletteCount" + e.currency));
        }
        Assert.False(marker.isTaked);
        Assert.False(crystalMarker.isTaked);
    }
}
