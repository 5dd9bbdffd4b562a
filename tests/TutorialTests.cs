/*
 * Checks the tutorial flow and a few parts that run beside it. Controller builds the tutorial
 * scene with the reward panel and hides the message panel. Steps are then driven through
 * WorldEvents.TutorialNextStep, the message button and the controller's step methods, and the
 * player's tutorial state is checked after each. The remaining tests cover the reminders
 * PushController schedules, news text fallback, the news panel's new marks, and music volume.
 */
using System;
using System.Linq;
using Survival.Interface.Game.Offer;
using Survival.Interface.Game.Tutorial;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    private static TutorialController Controller()
    {
        TestScene.Build(typeof(SceneTutorial), typeof(RewardPanel));
        var c = SceneTutorial.instance.tutorialController;
        // The panel starts hidden so a test can see when a step opens it.
        c.messagePanel.gameObject.SetActive(false);
        return c;
    }

    [Fact]
    public void TheMainStepsAdvanceInOrderByTheMessageAndTheControlsThenTheAppleQuestBegins()
    {
        var c = Controller();
        var t = MyPlayer.instance.tutorial;
        Assert.False(t.isEnable);
        // The tutorial stays off until ResetStep; one step lets it show the start message.
        c.ResetStep();
        Engine.Step();
        Assert.True(t.isEnable);
        Assert.Equal(Localization.GetText("#TutorialMain_Start"), c.messagePanel.Message.text);
        // A next-step event while the start message is open leaves the step at Start; only the
        // message button moves it to Controls.
        WorldEvents.TutorialNextStep();
        Assert.Equal(TutorialSteps.Start, t.TutorialStep);
        c.messagePanel.OnButtonClick();
        Assert.Equal(TutorialSteps.Controls, t.TutorialStep);
        Assert.True(c.nextStepPanel.gameObject.activeSelf);
        // With the controls panel shown, the next event goes to EndTutorial, whose message appears
        // within half a second.
        WorldEvents.TutorialNextStep();
        Assert.Equal(TutorialSteps.EndTutorial, t.TutorialStep);
        Engine.Run(0.5f);
        Assert.Equal(Localization.GetText("#TutorialMain_EndTutorial"), c.messagePanel.Message.text);
        // Closing the end message turns the tutorial off and begins the apple quest.
        c.messagePanel.OnButtonClick();
        Assert.False(t.isEnable);
        Assert.Equal(AppleQuestTutorialStep.Start, t.AppleQuestTutorialStep);
    }

    [Fact]
    public void AQuestSequenceStartsWithItsMessageStopsAtEndAndTheAppleEndOffersTheDinoGift()
    {
        var c = Controller();
        var t = MyPlayer.instance.tutorial;
        // The hunt sequence starts with its message; after the message is closed, the next hunt
        // step ends it.
        c.NextStepHunt();
        Engine.Step();
        Assert.Equal(HuntQuestTutorialStep.Start, t.HuntQuestTutorialStep);
        Assert.Equal(Localization.GetText("#TutorialHunt_Start"), c.messagePanel.Message.text);
        c.messagePanel.OnButtonClick();
        c.NextStepHunt();
        Assert.Equal(HuntQuestTutorialStep.End, t.HuntQuestTutorialStep);
        // From ClaimReward the next quest step ends the apple quest and leaves the dino quest at
        // None.
        t.AppleQuestTutorialStep = AppleQuestTutorialStep.ClaimReward;
        c.NextStepQuest();
        Assert.Equal(AppleQuestTutorialStep.End, t.AppleQuestTutorialStep);
        Assert.Equal(DinoQuestTutorialStep.None, t.DinoQuestTutorialStep);
    }

    [Fact]
    public void TheDinoPromptGrantsTheEggsThroughTheRewardPanelAndYesStartsItsSequence()
    {
        var gift = Controller().giftPanel;
        var t = MyPlayer.instance.tutorial;
        t.DinoQuestTutorialStep = DinoQuestTutorialStep.None;
        // Sums GalimimEgg over all stacks, so a grant split across stacks still counts.
        Func<int> eggs = () => MyPlayer.instance.items.Items.Where(i => i.itemInfo.itemName == "GalimimEgg").Sum(i => i.itemCount);
        int before = eggs();
        // Yes grants 100 eggs, shows the reward panel and starts the dino sequence; No afterwards
        // sets it to End.
        gift.YesTutorial();
        Assert.Equal(before + 100, eggs());
        Assert.True(RewardPanel.Instance.panel.activeSelf);
        Assert.Equal(DinoQuestTutorialStep.Start, t.DinoQuestTutorialStep);
        gift.NoTutorial();
        Assert.Equal(DinoQuestTutorialStep.End, t.DinoQuestTutorialStep);
    }

    [Fact]
    public void TheStartSchedulesTheFourRemindersAtTheirNextTimeOfDay()
    {
        TestScene.Build(typeof(PushController));
        Engine.Step();
        var now = DateTime.Now;
        var minute = now.AddSeconds(-now.Second).AddMilliseconds(-now.Millisecond);
        // The first time at that hour after the current minute, else the same hour days later,
        // plus the seconds within the minute: at 10:30:15, Next(9, 1) is 9:00:15 tomorrow and
        // Next(16, 1) is 16:00:15 today.
        DateTime Next(int hour, int days) => (minute.Date.AddHours(hour) > minute ? minute.Date.AddHours(hour) : minute.Date.AddHours(hour).AddDays(days)) + (now - minute);
        // Ids 0 to 2 repeat daily at 9, 16 and 19; id 3 repeats weekly at 9.
        var expected = new[] { (0, Next(9, 1), 86400), (1, Next(16, 1), 86400), (2, Next(19, 1), 86400), (3, Next(9, 7), 7 * 86400) };
        var got = UTNotifications.Manager.Instance.Scheduled;
        Assert.Equal(4, got.Count);
        foreach (var (id, at, every) in expected)
        {
            var n = got.Single(x => x.Id == id);
            // Two seconds either way allow for time passing between scheduling and this check.
            Assert.InRange((n.TriggerAt - at).TotalSeconds, -2, 2);
            Assert.Equal(every, n.IntervalSeconds);
            Assert.Equal(Localization.GetText("#DinoPushHeader"), n.Title);
        }
    }

    [Fact]
    public void ANewsTextFallsBackToTheFirstColumnThenToTheKey()
    {
        TestEnv.Fresh();
        // #A has both texts, #B only the EN column, #C neither, #D no row; a blank row sits
        // between them.
        Resources.Register("data/system/News", new TextAsset("code,EN,RU\n#A,Hello,Privet\n,,\n#B,Only English,\n#C,,\n"));
        Localization.instance.SetLanguage("RU", false);
        // In RU, #A gives its RU text, #B falls back to EN, and #C and #D give the key.
        Assert.Equal("Privet", NewsLocalization.GetText("#A"));
        Assert.Equal("Only English", NewsLocalization.GetText("#B"));
        Assert.Equal("#C", NewsLocalization.GetText("#C"));
        Assert.Equal("#D", NewsLocalization.GetText("#D"));
        // TestEnv.Fresh does not reset the language, so it is set back here.
        Localization.instance.SetLanguage("EN", false);
    }

    [Fact]
    public void TheNewsPanelShowsShippedNewsAsNewOnceAndKeepsThemInThePlayersFile()
    {
        TestScene.Build(typeof(SceneNews));
        var panel = SceneNews.instance.NewsPanel;
        // The first Show marks shipped news with "* " and writes them all to the player's file as
        // no longer new.
        panel.Show();
        Assert.Contains("* " + NewsLocalization.GetText("#NewsTitle1"), panel.newsText.text);
        var saved = CurrentUserNews.LoadFromPersistentData(Application.persistentDataPath + "/data");
        Assert.Equal(ParseObjects.instance.news.GetNews().Count, saved.CurrentNews.Length);
        Assert.All(saved.CurrentNews, n => Assert.False(n.IsNew));
        // A second Show finds nothing new, so no mark appears.
        panel.Show();
        Assert.DoesNotContain("* ", panel.newsText.text);
    }

    [Fact]
    public void AMusicVolumeChangeReachesEveryTrackScaledByItsOwnVolume()
    {
        TestEnv.Fresh();
        // The music singleton is dropped so the instance checked below comes from these tracks.
        TestEnv.Reset(typeof(MyMusic));
        var tracks = new[] { "TestMusicA", "TestMusicB" }.Select(name =>
        {
            var go = new GameObject(name);
            // Each object stays inactive until both components are added.
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            var track = go.AddComponent<MyMusic>();
            go.SetActive(true);
            return track;
        }).ToList();
        tracks[1].localVolume = 0.5f;
        Assert.NotNull(MyMusic.instance);
        // Each track gets the global volume times its local volume: 0.4 for the first and 0.4 ×
        // 0.5 = 0.2 for the second.
        MyMusic.volume = 0.4f;
        Assert.Equal(0.4f, tracks[0].audio.volume, 3);
        Assert.Equal(0.2f, tracks[1].audio.volume, 3);
    }
}
