using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Survival.Interface.Game.Offer;
using Survival.Interface.Game.Roulette;
using UnityEngine;
using Xunit;

/// <summary>The scene objects a job reaches: each type on its own object, null serialized fields filled with child objects, then activated.</summary>
internal static class TestScene
{
    public static List<Component> Build(params Type[] types)
    {
        // Balance keeps its data between tests and saves it to data/ of the current folder.
        System.IO.Directory.CreateDirectory(TestEnv.Fresh() + "/data");
        SaveController.CurrentSlot = 0;
        MyPlayer.instance.items.Items.Clear();
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var all = types.Select(t => { var go = new GameObject(t.Name); go.SetActive(false); return go.AddComponent(t); }).ToList();
        foreach (var c in all.ToArray()) Fill(c, c.transform, all, 0);
        foreach (var c in all) c.gameObject.SetActive(true);
        return all;
    }

    public static T Get<T>(this List<Component> all) => all.OfType<T>().First();

    public static void Fill(object o, Transform owner, List<Component> all, int depth)
    {
        foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.GetValue(o) is object v && !(v is UnityEngine.Object u && !u)) continue;
            var t = f.FieldType;
            if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
            else if (t == typeof(GameObject)) f.SetValue(o, Child(owner, f.Name, typeof(Transform)).gameObject);
            else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && depth < 3)
            {
                var c = all.FirstOrDefault(t.IsInstanceOfType) ?? Child(owner, f.Name, t);
                f.SetValue(o, c);
                if (!all.Contains(c)) Fill(c, c.transform, all, depth + 1);
            }
        }
    }

    public static Component Child(Transform owner, string name, Type t)
    {
        var go = new GameObject(name);
        go.transform.SetParent(owner, false);
        return t == typeof(Transform) ? go.transform : go.AddComponent(t);
    }
}

public class RouletteTests
{
    private static PanelRouletteEgg Egg(Currency currency)
    {
        var all = TestScene.Build(typeof(SceneIsland), typeof(SceneController), typeof(SceneQuest), typeof(SceneOption), typeof(RewardPanel),
            typeof(EssencesBonusManager), typeof(MenuSound), typeof(PanelRoulette));
        all.Get<PanelRoulette>().gameObject.AddComponent<Canvas>();
        all.Get<RewardPanel>().panel.SetActive(false);
        var go = new GameObject("egg" + currency);
        go.SetActive(false);
        go.AddComponent<Animator>();
        var egg = go.AddComponent<PanelRouletteEgg>();
        egg.currency = currency;
        egg.panelRoulette = all.Get<PanelRoulette>();
        TestScene.Fill(egg, go.transform, all, 1);
        var marker = new GameObject("marker");
        marker.SetActive(false);
        marker.AddComponent<RectTransform>();
        var award = marker.AddComponent<PanelRouletteDayAward>();
        TestScene.Fill(award, marker.transform, all, 1);
        var row = new GameObject("row");
        row.SetActive(false);
        award.info.panelTemplateRectTransform = row.AddComponent<RectTransform>();
        TestScene.Fill(row.AddComponent<PanelRouletteDayAwardInfoTemplate>(), row.transform, all, 1);
        egg.dayAward.dayAwardTemplate = marker;
        go.SetActive(true);
        return egg;
    }

    [Fact]
    public void ARollGivesOneAwardPerSpinFromTheTableWithRepeatsMerged()
    {
        TestEnv.Fresh();
        var table = ParseObjects.instance.roulette.GetAwardType(Currency.GOLD);
        var awards = table.GetAwards(10);
        Assert.Equal(awards.items.Count, awards.items.Select(i => i.name).Distinct().Count());
        Assert.Equal(awards.moneys.Count, awards.moneys.Select(m => m.currency).Distinct().Count());
        int spins = awards.items.Sum(i => i.amount / table.items.First(t => t.name == i.name).amount)
                    + awards.moneys.Sum(m => m.amount / table.money.First(t => t.currency == m.currency).amount);
        Assert.Equal(10, spins);
    }

    [Fact]
    public void OpeningAnEggTakesTheCostAndTheRewardPanelGrantsTheRollAfterTheAnimation()
    {
        var egg = Egg(Currency.GOLD);
        Balance.golds = 150;
        int itemsBefore = MyPlayer.instance.items.Items.Sum(i => i.itemCount);
        Time.timeScale = 0;
        egg.BtnCrash1Egg();
        Assert.Equal(50f, Balance.golds);
        Assert.Equal(1, PlayerPrefs.GetInt("RouletteCountGOLD"));
        Assert.False(RewardPanel.Instance.panel.activeSelf);
        Engine.Run(3.1f);
        Assert.True(RewardPanel.Instance.panel.activeSelf);
        int itemsGot = MyPlayer.instance.items.Items.Sum(i => i.itemCount) - itemsBefore;
        Assert.True(itemsGot > 0 || Balance.golds == 100, "one roll arrived: items or 50 gold");
    }

    [Fact]
    public void OpeningWithAShortBalanceOpensTheShopAndTakesNothing()
    {
        var egg = Egg(Currency.GOLD);
        Balance.golds = 899;
        egg.BtnCrash10Egg();
        Assert.Equal(899f, Balance.golds);
        Assert.Equal(0, PlayerPrefs.GetInt("RouletteCountGOLD"));
        Assert.True(SceneOption.instance.panelOption.gameObject.activeSelf);
        Assert.Equal(ShopItemType.GOLD, SceneOption.instance.panelShop.SelectType);
        Engine.Run(3.1f);
        Assert.False(RewardPanel.Instance.panel.activeSelf);
    }

    [Fact]
    public void AReachedThresholdIsTakenOnceAndTheDailyResetClearsCountAndTakes()
    {
        var egg = Egg(Currency.GOLD);
        var marker = egg.dayAward.GetComponentsInChildren<PanelRouletteDayAward>(true).First(m => m.day.count == 10);
        marker.UpdateCount(9);
        marker.ShowAwardInfo();
        marker.info.BtnTakeClick();
        Assert.False(marker.isTaked);
        float gold = Balance.golds;
        marker.UpdateCount(10);
        marker.ShowAwardInfo();
        marker.info.BtnTakeClick();
        marker.ShowAwardInfo();
        marker.info.BtnTakeClick();
        Assert.Equal(gold + 200, Balance.golds);
        Assert.True(marker.isTaked);

        PlayerPrefs.SetInt("RouletteCountGOLD", 12);
        egg.gameObject.SetActive(false);
        egg.gameObject.SetActive(true);
        Assert.Equal(12, PlayerPrefs.GetInt("RouletteCountGOLD"));
        PlayerPrefsX.SetLong("NextRouletteTime", BelnoFen.Utility.MyUtils.getTimeSec() - 1);
        egg.gameObject.SetActive(false);
        egg.gameObject.SetActive(true);
        Assert.Equal(0, PlayerPrefs.GetInt("RouletteCountGOLD"));
        Assert.False(marker.isTaked);
    }
}
