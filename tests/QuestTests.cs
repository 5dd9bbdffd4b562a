/*
 * Tests the quest checker: quests start from logged actions, complete, fail on timeout or death,
 * repeat, and sell skips, repeats and extra time for currency. Start wires the checker, its list
 * panel and its details panel the way the scene injects them, with each object held inactive until
 * Init has run. It then runs the engine past the first starts. Actions enter through Log, which
 * stamps them and adds them to slot 0. The Started and Completed properties read the slot 0 lists
 * that each test checks after running the engine.
 */
using System;
using System.Linq;
using System.Text;
using Survival.Incendent;
using Survival.Interface.Game.Offer;
using Survival.Timer;
using UniRx;
using UnityEngine;
using Xunit;
using Action = Survival.Incendent.Action;
using Time = Survival.Incendent.Time;

public class QuestTests
{
    private IncendentChecker checker;
    private TimerChecker timers;
    private PanelQuest panel;
    private QuestInfoPanel info;
    /// <summary>
    /// Both lists are slot 0 of the user's quest state, the slot that Log writes into.
    /// </summary>
    private static System.Collections.Generic.List<Incendent> Started => ParseObjects.instance.CurrentUserIncendents.Started[0];
    private static System.Collections.Generic.List<Incendent> Completed => ParseObjects.instance.CurrentUserIncendents.Completed[0];

    /// <summary>The quest checker as the scene injects it (its list and details panels closed), run past its first starts.</summary>
    private void Start()
    {
        var all = TestScene.Build(typeof(SceneIsland), typeof(SceneController), typeof(SceneTutorial), typeof(SceneOption),
            typeof(ClickSound), typeof(AtomicActionChecker), typeof(TimerChecker), typeof(RewardPanel), typeof(GoToShop));
        TestEnv.Reset(typeof(ParseObjects));
        // The reward panel and the shop are hidden first, so a later activeSelf check shows that
        // the code under test opened them.
        all.Get<RewardPanel>().panel.SetActive(false);
        all.Get<GoToShop>().gameObject.SetActive(false);
        timers = all.Get<TimerChecker>();
        // The panels are built under a parent that is never activated, so they stay closed while
        // still receiving their references.
        var closed = new GameObject("closed");
        closed.SetActive(false);
        panel = (PanelQuest)TestScene.Child(closed.transform, "PanelQuest", typeof(PanelQuest));
        panel.QuestIndex = new IntReactiveProperty(-1);
        var menu = (MenuQuestContainer)TestScene.Child(closed.transform, "Menu", typeof(MenuQuestContainer));
        menu.Panel = panel;
        SceneBuilder.Wire(menu, menu.transform, 1);
        panel.MenuQuestContainer = menu;
        info = (QuestInfoPanel)TestScene.Child(closed.transform, "Info", typeof(QuestInfoPanel));
        var go = new GameObject("Quests");
        // The checker's object stays inactive until Init has given it its dependencies, so its
        // Unity start-up runs only afterwards.
        go.SetActive(false);
        checker = go.AddComponent<IncendentChecker>();
        checker.Panel = panel;
        checker.Init(all.Get<AtomicActionChecker>(), all.Get<RewardPanel>(), info, timers, all.Get<GoToShop>(), panel);
        panel.Init(checker, timers);
        info.Init(checker, panel, timers);
        go.SetActive(true);
        // Three seconds let the checker run its first passes, which start quest_001.
        Engine.Run(3);
    }

    private static void Log(AtomicAction a)
    {
        // Every logged action gets the network time and a position before it is added to the log.
        a.Time = MyNetworkTime.Instance.GetTimeUTC();
        a.Position = new Coordinate();
        AtomicActionChecker.AddAction(a);
    }

    private static AtomicGet Got(string item, float n) => new AtomicGet { What = new ActionEntityWhatItem { Name = item, Amount = n } };

    [Fact]
    public void AQuestStartsFromALoggedActionAndCompletesWhenItsConditionIsMet()
    {
        Start();
        Assert.Equal(new[] { "quest_001" }, Started.Select(x => x.Name));
        Log(Got("Apple", 2));
        // Two Apples are not enough to complete quest_001. The third one completes it after the
        // next pass.
        Engine.Run(2);
        Assert.Empty(Completed);
        Log(Got("Apple", 1));
        Engine.Run(2);
        Assert.Equal("quest_001", Completed.Single().Name);
        Assert.DoesNotContain(Started, x => x.Name == "quest_001");

        // The claim is logged as an Implement of quest_001, which starts quest_002.
        float gold = Balance.golds;
        checker.ClaimReward(Completed.Single());
        Assert.Equal(gold + 50, Balance.golds);
        // At least one StoneAxe is expected, since the bag may already hold some.
        Assert.True(MyPlayer.instance.items.GetItemCountByTemplateId("StoneAxe") >= 1);
        Engine.Run(2);
        Assert.Contains(Started, x => x.Name == "quest_002");
    }

    [Fact]
    public void AChoiceConditionNeedsOnlyItsChosenCountOfActionsAndAnAmountSumsTheLog()
    {
        Start();
        var wood = ParseObjects.instance.incendent.Incindents.SelectMany(x => x.Incindents).First(x => x.Name == "quest_wood");
        var log = AtomicActionChecker.Instance.Log.AtomicActionsSlot[0];
        // choice="1" of {time 120 s, get 10 Wood}: the wood alone starts it, gathered in parts.
        Log(Got("Wood", 4));
        // 4 Wood falls short of the 10 that the chosen condition needs. After 6 more, the log sums
        // to 10, and the start check passes.
        Assert.False(checker.CheckIncendentStart(log, ref wood));
        Log(Got("Wood", 6));
        Assert.True(checker.CheckIncendentStart(log, ref wood));
        Assert.True(checker.CheckWhatAmount(log.OfType<AtomicGet>(), 10));
        // Whole units only: 10 counts for 10.5, not for 11.
        Assert.True(checker.CheckWhatAmount(log.OfType<AtomicGet>(), 10.5f));
        Assert.False(checker.CheckWhatAmount(log.OfType<AtomicGet>(), 11));
    }

    [Fact]
    public void ATimedQuestFailsWhenItsTimeRunsOutAndItsTimerTextCountsDown()
    {
        Start();
        var quest = Started.Single();
        quest.Properties.Timer = new IncendentTimerProperties { Timer = 3725, TimerGuid = timers.AddTimer() };
        // 3725 s is 1 h 2 min 5 s and reads "01:02", hours and minutes. 125 s, under an hour,
        // reads "02:05", minutes and seconds. 90000 s is 1 day 1 h and reads "001:01".
        Assert.Equal("01:02", checker.ParseTimer(quest));
        quest.Properties.Timer.Timer = 125;
        Assert.Equal("02:05", checker.ParseTimer(quest));
        quest.Properties.Timer.Timer = 90000;
        Assert.Equal("001:01", checker.ParseTimer(quest));
        quest.Properties.Timer.Timer = 1;
        // A one-second timer runs out within 2.5 s, so the quest moves from the started list to
        // the failed list.
        Engine.Run(2.5f);
        Assert.DoesNotContain(Started, x => x.Name == quest.Name);
        Assert.Contains(ParseObjects.instance.CurrentUserIncendents.Failed[0], x => x.Name == quest.Name);
    }

    [Fact]
    public void ARepeatableQuestWaitsForItsClaimAndStartsAgainUnclaimedUntilItsRepeatsAreSpent()
    {
        Start();
        // The first 10 Wood starts quest_wood. Each pass of the loop then completes it with 30
        // more.
        Log(Got("Wood", 10));
        Engine.Run(2);
        for (int left = 2; left >= 0; left--)
        {
            Log(Got("Wood", 30));
            Engine.Run(3);
            var done = Completed.Single(x => x.Name == "quest_wood");
            Assert.False(done.Quest.Claimed);
            Assert.DoesNotContain(Started, x => x.Name == "quest_wood");
            float gold = Balance.golds;
            checker.ClaimReward(done);
            Assert.Equal(gold + 100, Balance.golds);
            // Each claim pays 100 gold and lowers the remaining repeats by one. While repeats
            // remain the quest restarts unclaimed, and at 0 it does not.
            Assert.Equal(left, done.Properties.Repeats.Repeats);
            Assert.Equal(left > 0, Started.Any(x => x.Name == "quest_wood" && !x.Quest.Claimed));
        }
    }

    [Fact]
    public void ASkipChargesPerMissingUnitAndAShortBalanceOpensTheShopInstead()
    {
        Start();
        var quest = Started.Single();
        var kill = new Destruction { Amount = 3, Cost = 100, CurrencySkip = Currency.GOLD, Switch = SkipSwitch.per_unit, Whats = new ActionEntityWhat[] { new ActionEntityWhatDino { Name = "Raptor", Amount = 1 } } };
        quest.Completes[0].Actions.Add(kill);
        // One Raptor kill is logged against an amount of 3, so two units are missing. At 100 per
        // unit the skip costs 200.
        Log(new AtomicDestruction { What = new ActionEntityWhatDino { Name = "Raptor", Amount = 1 } });

        Balance.golds = 150;
        // 150 gold is short of 200, so nothing is charged, the action stays unchecked and the shop
        // opens.
        checker.SkipAction(ref kill, quest);
        Assert.False(kill.Check);
        Assert.Equal(150f, Balance.golds);
        Assert.True(GoToShop().gameObject.activeSelf);

        Balance.golds = 250;
        // With 250 gold the skip succeeds and leaves 250 - 200 = 50.
        checker.SkipAction(ref kill, quest);
        Assert.True(kill.Check);
        Assert.Equal(50f, Balance.golds);
    }

    [Fact]
    public void ABoughtRepeatChargesItsRisingPriceAndStartsTheSpentQuestAgain()
    {
        Start();
        var wood = ParseObjects.instance.incendent.Incindents.SelectMany(x => x.Incindents).First(x => x.Name == "quest_wood");
        // The quest is set up as spent and claimed in the completed list, so AddRepeat has
        // something to revive.
        wood.Properties.Repeats.Repeats = 0;
        wood.Quest.Claimed = true;
        Completed.Add(wood);
        Log(Got("Wood", 10));
        Balance.golds = 100;
        // The repeat costs 10, leaving 90. The price then rises to 20, the count reads 4, and the
        // quest moves back to the started list.
        checker.AddRepeat(wood);
        Assert.Equal(90f, Balance.golds);
        Assert.Equal(20f, wood.Properties.Repeats.Cost);
        Assert.Equal(4, wood.Properties.Repeats.Count);
        Assert.Contains(Started, x => x.Name == "quest_wood");
        Assert.DoesNotContain(Completed, x => x.Name == "quest_wood");
    }

    [Fact]
    public void BoughtTimeKeepsATimedOutQuestAndGivesItsFullCountAgainInCrystalEggs()
    {
        Start();
        var quest = Started.Single();
        // The one-second timer runs out during the 2.5 s run, and the indicator then shows
        // Question rather than failing the quest.
        quest.Properties.Timer = new IncendentTimerProperties { Timer = 1, Cost = 5, Ratio = 2, Count = 900, Currency = Currency.CRYSTAL_EGG, TimerGuid = timers.AddTimer() };
        Engine.Run(2.5f);
        Assert.Equal(QuestIndicatorState.Question, QuestPresenter.CheckIndicator(quest, timers));

        Balance.crystalEgg = 3;
        // 3 eggs are short of the cost of 5, so nothing is taken and the shop opens.
        checker.AddTime(quest);
        Assert.Equal(3f, Balance.crystalEgg);
        Assert.True(GoToShop().gameObject.activeSelf);

        Balance.crystalEgg = 12;
        // 12 - 5 leaves 7. The cost then doubles by Ratio 2 to 10, and the timer is set back to
        // its Count of 900 s, which reads "15:00".
        checker.AddTime(quest);
        Assert.Equal(7f, Balance.crystalEgg);
        Assert.Equal(10f, quest.Properties.Timer.Cost);
        Assert.Equal("15:00", checker.ParseTimer(quest));
        Assert.Contains(Started, x => x.Name == quest.Name);
    }

    /// <summary>
    /// Searches inactive components as well, because Start hid the shop before any test opens it.
    /// </summary>
    private static GoToShop GoToShop() => (GoToShop)Engine.AllComponents(typeof(GoToShop), true).First();

    [Fact]
    public void TheDescriptionPlaceholdersTakeTheActionsNames()
    {
        Start();
        var act = new Get { Whats = new ActionEntityWhat[] { new ActionEntityWhatIncendent { Name = "quest_001" } }, Froms = new ActionEntityWhereFrom[] { new ActionEntityWhereFromIncendent { Name = "quest_002" } } };
        StringBuilder what = new StringBuilder(), from = new StringBuilder(), with = new StringBuilder();
        // Incendent names become localized text in the matching builder, and the with builder
        // stays empty because the action has no with entries.
        checker.CheckSinglePlacer(act, what, from, with);
        Assert.Equal(Localization.GetText("quest_001"), what.ToString());
        Assert.Equal(Localization.GetText("quest_002"), from.ToString());
        Assert.Equal("", with.ToString());
    }

    [Fact]
    public void TheDetailsPanelFillsTheTextFromEveryConditionAndASecondShowClaimsOnce()
    {
        Start();
        SceneBuilder.Wire(info, info.transform, 1);
        info.RewardImages = Enumerable.Range(0, 6).Select(_ => (UnityEngine.UI.Image)TestScene.Child(TestScene.Child(info.transform, "Slot", typeof(UnityEngine.UI.Image)).transform, "Icon", typeof(UnityEngine.UI.Image))).ToArray();
        info.RewardCountText = Enumerable.Range(0, 6).Select(_ => (UnityEngine.UI.Text)TestScene.Child(info.transform, "Count", typeof(UnityEngine.UI.Text))).ToArray();
        var quest = Started.Single();
        quest.Completes.Add(new Condition { Actions = { new Get { Whats = new ActionEntityWhat[] { new ActionEntityWhatItem { Name = "Wood" } } } } });

        // A different quest is shown first, so the second Show has to replace what it displayed.
        info.Show(ParseObjects.instance.incendent.Incindents[0].Incindents[1]);
        info.Show(quest);
        Assert.Equal("Pick " + Localization.GetText("#GameIconAppleInfo") + Localization.GetText("#GameIconWoodInfo") + " from the trees.", info.QuestDescriptionText.text);
        float gold = Balance.golds;
        // One click pays 50 once, even though the panel was shown twice.
        info.ClaimButton.onClick.Invoke();
        Assert.Equal(gold + 50, Balance.golds);

        // A refresh that passes the shown rows back keeps them.
        var scroll = new GameObject("Conditions").AddComponent<QuestConditionsScroll>();
        scroll.adapterParams = new QuestConditionsScroll.MyParams();
        var rows = new System.Collections.Generic.List<QuestConditionsScroll.ConditionModel> { new QuestConditionsScroll.ConditionModel() };
        scroll.UpdateQuests(rows);
        // The same list is passed twice, and the data still holds the one row.
        scroll.UpdateQuests(rows);
        Assert.Single(scroll.adapterParams.data);
    }

    [Fact]
    public void ATileInTimeStateKeepsOneCountdown()
    {
        Start();
        var go = new GameObject("QuestBox");
        go.SetActive(false);
        var box = go.AddComponent<QuestBox>();
        SceneBuilder.Wire(box, go.transform, 1);
        box.Scroll.QuestPanel = panel;
        // The alarm's state property is set by hand because the box reads it when it handles
        // indicators.
        box.Alarm.State = new ReactiveProperty<TimerAlarm.AlarmState>();
        // No timer: the countdown reads 0 and renotifies the state on every tick.
        box.Incendent = new Incendent { Properties = new IncendentProperties() };
        box.IndicatorState = new ReactiveProperty<QuestIndicatorState>();
        int notes = 0;
        box.IndicatorState.Subscribe(_ => notes++);
        // Two Time indicators in a row must still leave one countdown, so 1.5 s of running gives
        // one notification, not two.
        Engine.Call(box, "ProcessIndicators", QuestIndicatorState.Time);
        Engine.Call(box, "ProcessIndicators", QuestIndicatorState.Time);
        notes = 0;
        Engine.Run(1.5f);
        Assert.Equal(1, notes);
    }

    [Fact]
    public void AnActionWithAMaxAmountNeedsTheAmountDrawnAtItsStart()
    {
        Start();
        Log(Got("Wood", 10));
        Engine.Run(2);
        var get = Started.Single(x => x.Name == "quest_wood").Completes[0].Actions[0];
        // The required amount is drawn between 20 and 30 when the quest starts, then fixed at 28
        // for a known result.
        Assert.InRange(get.CurrentAmount, 20, 30);
        get.CurrentAmount = 28;
        Log(Got("Wood", 21));
        Engine.Run(3);
        // The log holds 10 + 21 Wood, but the percentage is 21 / 28 = 0.75, so the Wood logged
        // before the start does not count. 7 more reaches 28 and completes it.
        Assert.Equal(21f / 28, checker.PercentEntities(get, Started.Single(x => x.Name == "quest_wood")));
        Assert.DoesNotContain(Completed, x => x.Name == "quest_wood");
        Log(Got("Wood", 7));
        Engine.Run(3);
        Assert.Contains(Completed, x => x.Name == "quest_wood");
    }

    [Fact]
    public void ADeathThatFailsATimedQuestInTheCompletesPassLeavesTheOtherStartedQuests()
    {
        Start();
        var quest = Started.Single();
        // The accumulating Time action makes the first quest a timed one, and quest_003 is added
        // as a second started quest.
        quest.Completes[0].Actions.Add(new Time { Amount = 1000, Accumulate = true, TimerGuid = timers.AddTimer() });
        Started.Add(ParseObjects.instance.incendent.Incindents[0].Incindents[2]);
        Log(new AtomicDeath());
        Engine.Run(2);
        // The death fails only the timed quest, and quest_003 stays started.
        Assert.Equal(new[] { "quest_003" }, Started.Select(x => x.Name));
        Assert.Contains(ParseObjects.instance.CurrentUserIncendents.Failed[0], x => x.Name == quest.Name);
    }
}
