// The roulette part's scene: the egg roulette under its own canvas (one egg slot per currency of the
// roulette table, the shared egg-info, take and daily-award popups with their row prefabs), the news
// canvas, the tutorial popups (closed until the controller opens them), the music tracks with their
// blank clips, and the panels' close, take, info and shop buttons.
using System.Collections.Generic;
using Survival.Interface.Game.Roulette;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    static partial void WireRoulette()
    {
        // MyMusic requires an AudioSource on its object; the scene's tracks register under their names.
        var managers = Root<MyMusic>().gameObject;
        // The managers object's own source takes "music/Music", while each track name below is
        // both the child's name and the end of its resource path, so "MusicDay" loads
        // "music/MusicDay".
        managers.AddComponent<AudioSource>().clip = Resources.Load<AudioClip>("music/Music");
        foreach (var track in new[] { "MusicDay", "MusicNight" })
        {
            var go = Child(managers.transform, track);
            var source = go.AddComponent<AudioSource>();
            // Only the track sources are set to loop; the managers' source keeps the AudioSource
            // default.
            source.loop = true;
            source.clip = Resources.Load<AudioClip>("music/" + track);
            go.AddComponent<MyMusic>();
        }

        var roulette = Root<SceneRoulette>();
        roulette.gameObject.AddComponent<Canvas>();
        var panel = roulette.panelRoulette;
        panel.gameObject.SetActive(false);
        // These two buttons already exist on the panel and only get listeners here, whereas the
        // Button helper below creates a new child for the close button.
        panel.bntLeft.onClick.AddListener(panel.BtnClickLeft);
        panel.bntRight.onClick.AddListener(panel.BtnClickRight);
        Button(panel.transform, "btnClose", panel.Hide);

        // The popup object is inactive before its component is added, so that component's Awake
        // and OnEnable wait until the popup is first shown.
        var eggInfo = Popup<PanelRouletteEggInfo>(panel.transform, "eggInfo");
        eggInfo.panelTemplateRectTransform = RowPrefab<PanelRouletteEggInfoTemplate>("eggInfoTemplate").GetComponent<RectTransform>();
        var take = Popup<PanelRouletteTake>(panel.transform, "panelTake");
        // The callback fills anim before RowPrefab runs Wire, so the Animator exists when the rest
        // of the template is wired.
        take.panelTemplateRectTransform = RowPrefab<PanelRouletteTakeTemplate>("takeTemplate", t => t.anim = t.gameObject.AddComponent<Animator>()).GetComponent<RectTransform>();
        var dayInfo = Popup<PanelRouletteDayAwardInfo>(panel.transform, "dayAwardInfo");
        dayInfo.panelTemplateRectTransform = RowPrefab<PanelRouletteDayAwardInfoTemplate>("dayAwardInfoTemplate").GetComponent<RectTransform>();
        // This single row prefab points at the one shared dayInfo popup, and every egg's day-award
        // view below gets this same prefab.
        var dayAward = RowPrefab<PanelRouletteDayAward>("dayAwardTemplate", a => a.info = dayInfo);
        // Wiring the three popups comes before the btnTake listener on the next line, which reads
        // dayInfo.btnTake.
        foreach (var c in new Component[] { eggInfo, take, dayInfo }) Wire(c, c.transform, 1);
        dayInfo.btnTake.onClick.AddListener(dayInfo.BtnTakeClick);
        Button(eggInfo.transform, "btnHide", eggInfo.Hide);
        Button(take.transform, "btnHide", take.Hide);
        Button(dayInfo.transform, "btnHide", dayInfo.Hide);
        Button(dayAward.transform, "btnInfo", dayAward.ShowAwardInfo);

        var slots = new List<GameObject>();
        var btns = new List<GameObject>();
        // One slot per award of the parsed roulette table, in table order; an empty table leaves
        // both slots and btns empty.
        foreach (var template in ParseObjects.instance.roulette.Awards)
        {
            // The child is named after the award's currency, so a GOLD award gives "eggGOLD".
            var go = Child(panel.transform, "egg" + template.type);
            go.AddComponent<Animator>();
            var egg = go.AddComponent<PanelRouletteEgg>();
            egg.currency = template.type;
            egg.panelRoulette = panel;
            egg.eggInfo = eggInfo;
            egg.panelTake = take;
            egg.dayAward = Child(go.transform, "dayAward").AddComponent<PanelRouletteDay>();
            egg.dayAward.dayAwardTemplate = dayAward.gameObject;
            Wire(egg.dayAward, egg.dayAward.transform, 1);
            Wire(egg, go.transform, 1);
            // Each egg adds its two crash buttons in order, so egg k's single crash sits at
            // btns[2k] and its tenfold crash at btns[2k+1].
            btns.Add(Button(go.transform, "btnCrash1", egg.BtnCrash1Egg));
            btns.Add(Button(go.transform, "btnCrash10", egg.BtnCrash10Egg));
            Button(go.transform, "btnInfo", egg.ShowEggInfo);
            // foreach gives each pass its own egg variable, so every shop button opens the shop
            // for its own slot's currency.
            Button(go.transform, "btnShop", () => panel.BtnOpenShop(egg.currency));
            slots.Add(go);
        }
        panel.slots = slots.ToArray();
        panel.btns = btns.ToArray();

        var news = Root<SceneNews>();
        news.gameObject.AddComponent<Canvas>();
        news.NewsPanel.gameObject.SetActive(false);

        var tutorial = Root<SceneTutorial>().tutorialController;
        tutorial.nextStepPanel.RectTransform = tutorial.nextStepPanel.gameObject.AddComponent<RectTransform>();
        // All three tutorial popups start inactive.
        foreach (var popup in new Component[] { tutorial.messagePanel, tutorial.nextStepPanel, tutorial.giftPanel }) popup.gameObject.SetActive(false);
    }

    private static T Popup<T>(Transform parent, string name) where T : Component
    {
        var go = Child(parent, name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>A row prefab for a list: the row component on its own object, set, then its other fields wired.</summary>
    private static T RowPrefab<T>(string name, System.Action<T> set = null) where T : Component
    {
        // The RectTransform is added before the row component, and the set callback runs before
        // Wire.
        var go = Engine.MakePrefab(new GameObject(name));
        go.AddComponent<RectTransform>();
        var row = go.AddComponent<T>();
        set?.Invoke(row);
        Wire(row, go.transform, 1);
        return row;
    }

    /// <summary>
    /// Each call creates a new child; the GameObject is returned so callers can collect it or add
    /// components such as GPGSBtn.
    /// </summary>
    private static GameObject Button(Transform parent, string name, UnityEngine.Events.UnityAction click)
    {
        var go = Child(parent, name);
        go.AddComponent<Button>().onClick.AddListener(click);
        return go;
    }
}
