/*
 * Tests OfferChecker over the shipped offers. Start builds the game's scene, reloads ParseObjects,
 * wires a closed offer panel whose list has been made but is hidden, hands that panel to a new
 * checker, runs Init and steps one frame. Tests then select an offer through the panel and buy or
 * claim with its buttons, or call the checker's firing and condition checks with chosen times.
 * Real-money purchases succeed only after TestStore.MarkPaid and a frame; saved offers are written
 * on a background thread, so those tests poll for the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Survival.Incendent;
using Survival.Interface.Game.Offer;
using Survival.Save;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class OfferTests
{
    /// <summary>The offer checker started as the game starts it, over the shipped offers; its panel closed.</summary>
    private static OfferChecker Start()
    {
        var all = TestScene.Build(typeof(SceneIsland), typeof(SceneController), typeof(SceneQuest), typeof(AtomicActionChecker), typeof(RewardPanel), typeof(GoToShop), typeof(ClickSound));
        // The value is discarded; only reading MApplication.instance matters here.
        _ = MApplication.instance;
        // ParseObjects is reset so every test starts from the shipped offers and no earlier
        // purchases.
        TestEnv.Reset(typeof(ParseObjects));
        all.Get<GoToShop>().gameObject.SetActive(false);
        var closed = new GameObject("OfferCanvas");
        closed.SetActive(false);
        var panel = TestScene.Child(closed.transform, "OfferPanel", typeof(PanelOfferBuy));
        SceneBuilder.Wire(panel, panel.transform, 1);
        // The list of the closed panel: made (Awake) but not shown.
        var scroll = ((PanelOfferBuy)panel).OffersScroll.gameObject;
        // Detached from the inactive canvas so that activating it makes it really active; toggling
        // it back off leaves it hidden.
        scroll.transform.SetParent(null);
        scroll.SetActive(true);
        scroll.SetActive(false);
        var checker = new GameObject("Offers").AddComponent<OfferChecker>();
        checker.OfferPanel = (PanelOfferBuy)panel;
        SceneBuilder.Wire(checker, checker.transform, 1);
        // Init runs only after OfferPanel and the wired references are in place.
        checker.Init();
        Engine.Step();
        return checker;
    }

    /// <summary>A tap on the offer's row in the list.</summary>
    private static Offer Select(OfferChecker c, string name)
    {
        c.OfferPanel.UpdateSelectedOffer(name);
        Assert.Equal(name, c.SelectedOffer.Value.Name);
        return c.SelectedOffer.Value;
    }

    [Fact]
    public void AGoldOfferIsBoughtOnlyWithEnoughGoldThenGrantedAndNoLongerShown()
    {
        var c = Start();
        Assert.True(c.OfferButtonObject.activeSelf);
        Select(c, "offer_summer");
        Balance.golds = 100;
        c.OfferPanel.BtnBuy();
        Assert.True(c.OfferPanel.GoToPanel.gameObject.activeSelf);
        // 100 gold is too little: the panel for getting more is shown, and nothing is charged or
        // bought.
        Assert.Equal(100f, Balance.golds);
        Assert.Empty(c.BuyedOffers);

        Balance.golds = 600;
        float eggs = Balance.crystalEgg;
        c.OfferPanel.BtnBuy();
        // 600 - 500 = 100 left, so the offer costs 500 gold, and it grants 10 crystal eggs.
        Assert.Equal(100f, Balance.golds);
        Assert.Equal(eggs + 10, Balance.crystalEgg);
        Assert.Contains(c.BuyedOffers, o => o.Name == "offer_summer");
        Assert.DoesNotContain(c.PresentedOffers, o => o.Name == "offer_summer");
        // The purchase is also recorded in the user's offers held by ParseObjects.
        Assert.Contains(ParseObjects.instance.CurrentUserOffers.BuyedOffers, o => o.Name == "offer_summer");
    }

    [Fact]
    public void ARealMoneyOfferStaysUnbought()
    {
        var c = Start();
        Select(c, "offer_card_week");
        c.OfferPanel.BtnBuy();
        // Without TestStore.MarkPaid, as BuyPaid does, two seconds pass and the store never
        // completes the purchase.
        Engine.Run(2);
        Assert.Empty(c.BuyedOffers);
        Assert.Contains(c.PresentedOffers, o => o.Name == "offer_card_week");
    }

    [Fact]
    public void AnOfferWhoseTimeIsOverIsRemoved()
    {
        var c = Start();
        var auto = c.PresentedOffers.OfType<AutoOffer>().First();
        auto.TimeParams.Duration = 1;
        // A duration of 1 second is over well within 2.5 seconds of running frames.
        Engine.Run(2.5f);
        Assert.DoesNotContain(c.PresentedOffers, o => o.Name == auto.Name);
        Assert.Empty(c.ActiveAutoOffers);
    }

    [Fact]
    public void ATimedOfferFiresOnlyInsideItsWindowAndNotOnceBought()
    {
        var c = Start();
        var summer = c.CachedTimedOffers.First(o => o.Name == "offer_summer");
        c.CurrentTimedOffers.Clear();
        // 2030-01-01 lies inside the summer window, the other two dates lie before and after it.
        Assert.True(c.TimedOfferFire(summer, new DateTime(2030, 1, 1)));
        Assert.False(c.TimedOfferFire(summer, new DateTime(2024, 5, 31)));
        Assert.False(c.TimedOfferFire(summer, new DateTime(2100, 1, 1)));
        c.BuyedOffers.Add(summer);
        // A bought offer never fires again, even inside its window.
        Assert.False(c.TimedOfferFire(summer, new DateTime(2030, 1, 1)));
    }

    [Fact]
    public void TheAutoDrawSkipsIneligibleOffersAndWaitsDurationPlusDownTime()
    {
        var c = Start();
        var list = c.CachedAutoOfferLists[0];
        c.ActiveAutoOffers.Clear();
        list.DownTimeMin = 600;
        // DownTimeMax below DownTimeMin; the test expects the pause to come out as 600 seconds.
        list.DownTimeMax = 0;
        foreach (var o in list.IndividualAutoOffers.Where(o => o.Name != "offer_resources")) c.BuyedOffers.Add(o);
        // Every other offer is bought and all are one-buy, so offer_resources is the only one left
        // to draw.
        foreach (var o in list.IndividualAutoOffers) o.OneBuy = true;
        var now = MyNetworkTime.Instance.GetTimeUTC();
        list.NextStart = now;
        c.AutoOfferFire(list, now);
        var drawn = c.ActiveAutoOffers.Single();
        Assert.Equal("offer_resources", drawn.Name);
        // Next start = start of the drawn offer + its 3600-second duration + 600 seconds of down
        // time.
        Assert.Equal(drawn.TimeParams.ActualStartTime.AddSeconds(3600 + 600), list.NextStart);
        c.AutoOfferFire(list, now.AddSeconds(10));
        // Ten seconds later the next start is not reached, so the same single offer stays active.
        Assert.Same(drawn, c.ActiveAutoOffers.Single());
    }

    [Fact]
    public void ABoughtCardIsClaimedOncePerInterval()
    {
        var c = Start();
        var card = Select(c, "offer_card_week");
        Assert.Equal(ClaimButtonState.Buy, c.ClaimButtonStateCheck());
        c.CheckBuyOffer(card);
        Assert.Equal(ClaimButtonState.Claim, c.ClaimButtonStateCheck());
        // Intervals count from 1 at the start of the card.
        Assert.Equal(1, c.CardIntervalNum.Value);
        c.OfferPanel.BtnClaimCard();
        Assert.Equal(ClaimButtonState.Wait, c.ClaimButtonStateCheck());
        Assert.Equal("Apple x10", RewardPanel.Instance.textRewards.text.Trim());
        // Moving the start back 1.5 days puts now in interval 2, so the card can be claimed again.
        card.Card.CardStart = card.Card.CardStart.AddDays(-1.5);
        Assert.Equal(ClaimButtonState.Claim, c.ClaimButtonStateCheck());
        Assert.Equal(2, c.CardIntervalNum.Value);
    }

    /// <summary>A real-money purchase the test itself pays.</summary>
    private static void BuyPaid(string name)
    {
        // Marking the product paid lets the store complete it; the frame delivers the result.
        TestStore.MarkPaid(name);
        MyIAP.instance.Buy(name);
        Engine.Step();
    }

    [Fact]
    public void APaidCardIsClaimedAfterARestartAndAfterARebuy()
    {
        var c = Start();
        // a restart: the offers saved (on a background thread) and loaded again
        c.SaveAllOffers();
        // Saving runs on a background thread, so this waits up to 5 seconds for the file before
        // reloading from it.
        Assert.True(SpinWait.SpinUntil(() => File.Exists(Application.persistentDataPath + "/data/currentOffers.xml"), 5000));
        TestEnv.Reset(typeof(ParseObjects));
        c.Init();
        var card = Select(c, "offer_card_week");
        for (int run = 0; run < 2; run++)
        {
            float eggs = Balance.crystalEgg;
            BuyPaid(card.Name);
            // The paid card grants 20 crystal eggs at once.
            Assert.Equal(eggs + 20, Balance.crystalEgg);
            Assert.Equal(ClaimButtonState.Claim, c.ClaimButtonStateCheck());
            c.OfferPanel.BtnClaimCard();
            Assert.Equal("Apple x10", RewardPanel.Instance.textRewards.text.Trim());
            // Three days back the card is over, so the button offers Buy again and the next round
            // rebuys it.
            card.Card.CardStart = card.Card.CardStart.AddDays(-3);
            Assert.Equal(ClaimButtonState.Buy, c.ClaimButtonStateCheck());
        }
    }

    [Fact]
    public void APaidNoAdsOfferSwitchesAdsOffForGood()
    {
        var c = Start();
        Select(c, "subscription_dividends");
        BuyPaid("subscription_dividends");
        Assert.True(Balance.noAds);
        // Polls the saved balance file, written in the background, until it shows NoAds.
        Assert.True(SpinWait.SpinUntil(() => BalanceDataCollection.LoadFromPersistentData(Application.persistentDataPath + "/data").NoAds, 5000));
    }

    [Fact]
    public void TheSubscriptionGivesItsEggsDaily()
    {
        var c = Start();
        var sub = Select(c, "subscription_dividends");
        c.CheckBuyOffer(sub);
        for (int day = 0; day < 2; day++)
        {
            float eggs = Balance.crystalEgg;
            c.OfferPanel.BtnClaimCard();
            // Each daily claim gives 5 crystal eggs and then waits.
            Assert.Equal(eggs + 5, Balance.crystalEgg);
            Assert.Equal(ClaimButtonState.Wait, c.ClaimButtonStateCheck());
            // Moving the start back a day opens the next day's claim.
            sub.TimeParams.StartTime = sub.TimeParams.StartTime.AddDays(-1);
        }
    }

    [Fact]
    public void AnOfferMissingSomeOrAllRewardArraysIsBought()
    {
        var c = Start();
        // offer_resources: simple rewards of items only
        var res = c.CachedAutoOfferLists[0].IndividualAutoOffers.First(o => o.Name == "offer_resources");
        res.TimeParams.ActualStartTime = MyNetworkTime.Instance.GetTimeUTC();
        c.ActiveAutoOffers.Clear();
        c.ActiveAutoOffers.Add(res);
        // CheckOffers brings the freshly activated offer into the presented list so it can be
        // selected.
        c.CheckOffers();
        Select(c, res.Name);
        Balance.crystalEgg = 100;
        c.OfferPanel.BtnBuy();
        // 100 - 90: the offer costs 10 crystal eggs.
        Assert.Equal(90f, Balance.crystalEgg);
        Assert.Contains(c.BuyedOffers, o => o.Name == res.Name);

        // no rewards at all
        Select(c, "offer_summer").ValuableRewards = null;
        Balance.golds = 600;
        c.OfferPanel.BtnBuy();
        // With no reward arrays at all, the offer is still charged 500 gold and recorded as
        // bought.
        Assert.Equal(100f, Balance.golds);
        Assert.Contains(c.BuyedOffers, o => o.Name == "offer_summer");
    }

    [Fact]
    public void RepeatedChecksKeepOnePurchaseSubscription()
    {
        var c = Start();
        var added = c.BuyedOffers.ObserveAdd();
        // The private observers list of the ObserveAdd stream is read by reflection.
        var observers = (System.Collections.IList)added.GetType().GetField("observers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(added);
        Engine.Run(3);
        // After three seconds of repeated checks only one observer is attached to the
        // bought-offers list.
        Assert.Single(observers);
    }

    [Fact]
    public void AnAutoOfferOutsideItsWindowIsNotDrawnAfterTheCommonDelay()
    {
        var c = Start();
        var offer = c.CachedAutoOfferLists[0].IndividualAutoOffers.First(o => o.Name == "offer_resources");
        c.ActiveAutoOffers.Clear();
        var now = MyNetworkTime.Instance.GetTimeUTC();
        // Launched a day ago, so the common delay after first launch has passed.
        c.FirstTimeLaunch = now.AddDays(-1);
        Assert.True(c.AutoOfferConditionsCheck(offer, now));
        offer.TimeParams.EndTime = now.AddHours(-1);
        // An end time an hour ago puts now outside the offer's window.
        Assert.False(c.AutoOfferConditionsCheck(offer, now));
        offer.TimeParams.EndTime = DateTime.MaxValue;
        offer.TimeParams.StartTime = now.AddHours(1);
        // A start time an hour ahead also puts now outside the window.
        Assert.False(c.AutoOfferConditionsCheck(offer, now));
    }
}
