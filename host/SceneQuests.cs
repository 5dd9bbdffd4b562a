// The quest part of the scene as the editor holds it: one quest list under the quest button, one
// details panel (closed at start), the repeat / add-time popups (closed), the tile and condition-row
// prefabs with their child views, the lists' drag and click triggers, and the admin page's rows.
// The list opens by the quest button (MenuQuestContainer.ToggleScroller). Objects the generic wiring made a second time for these fields are dropped.
using Survival.Incendent;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    static partial void WireQuests()
    {
        var scene = Root<SceneQuest>();
        var menu = scene.MenuQuest;
        var panel = menu.Panel;
        var info = Child(scene.transform, "QuestInfoPanel").AddComponent<QuestInfoPanel>();
        info.gameObject.SetActive(false);
        panel.gameObject.SetActive(false);

        KeepOne(panel);
        KeepOne(info);
        KeepOne(menu);

        // The quest list and its tile.
        var scroll = panel.Scroll;
        Triggers(scroll.gameObject);
        var box = RowPrefab<QuestBox>("QuestBox", b =>
        {
            b.Scroll = scroll;
            b.RewardImages = Slots(b.transform, 8, null);
            b.gameObject.AddComponent<ObservablePointerClickTrigger>();
        });
        scroll.adapterParams.prefab = (RectTransform)box.transform;
        scroll.adapterParams.scrollRect = List(scroll.transform);

        foreach (var popup in new MonoBehaviour[] { panel.RepeatPanel, panel.AddTimePanel })
        {
            Wire(popup, popup.transform, 1);
            popup.gameObject.SetActive(false);
        }

        // The details panel, its condition list and row.
        var conditions = Child(info.transform, "Conditions").AddComponent<QuestConditionsScroll>();
        conditions.QuestPanel = info;
        info.ConditonScroll = conditions;
        Triggers(conditions.gameObject);
        Wire(conditions, conditions.transform, 1);
        var row = RowPrefab<ConditionBox>("ConditionBox", r => r.Scroll = conditions);
        conditions.adapterParams.prefab = (RectTransform)row.transform;
        conditions.adapterParams.scrollRect = List(conditions.transform);
        info.ClaimButton = Child(Child(info.transform, "Claim").transform, "ClaimButton").AddComponent<Button>();
        var counts = new Text[6];
        info.RewardImages = Slots(info.transform, 6, counts);
        info.RewardCountText = counts;
        info.InCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        Wire(info, info.transform, 1);

        // The debug panel's quest page.
        var admin = Root<SceneOther>().panelAdmin;
        admin.QuestContainer.gameObject.AddComponent<RectTransform>();
        admin.QuestPrefab.gameObject.AddComponent<RectTransform>();
        admin.gameObject.SetActive(false);
        Root<SceneOther>().panelShare.gameObject.SetActive(false);
    }

    private static void Triggers(GameObject list)
    {
        list.AddComponent<ObservableBeginDragTrigger>();
        list.AddComponent<ObservableDragTrigger>();
        list.AddComponent<ObservableEndDragTrigger>();
    }

    /// <summary>The list's scroll rect (vertical) and its content.</summary>
    private static ScrollRect List(Transform owner)
    {
        var rect = Child(owner, "ScrollRect").AddComponent<ScrollRect>();
        rect.horizontal = false;
        rect.content = Child(rect.transform, "Content").AddComponent<RectTransform>();
        return rect;
    }

    /// <summary>Reward slots: a frame Image each, holding the icon (and the count text if asked).</summary>
    private static Image[] Slots(Transform owner, int n, Text[] counts)
    {
        var icons = new Image[n];
        for (int i = 0; i < n; i++)
        {
            var slot = Child(owner, "Reward" + i);
            slot.AddComponent<Image>();
            icons[i] = Child(slot.transform, "Icon").AddComponent<Image>();
            if (counts != null) counts[i] = Child(slot.transform, "Count").AddComponent<Text>();
        }
        return icons;
    }
}
