using System.Linq;
using Survival.Incendent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug panel: endless player stats, and the quest list by pages with a "completed" toggle per
/// quest.
/// </summary>
public class PanelAdmin : MonoBehaviour
{
    private const int PAGE_SIZE = 29;

    /// <summary>
    /// While set, stats are not spent (e.g. the pet's HP does not change).
    /// </summary>
    public static bool InfinityStat;

    public Toggle InfinityStatToggle;
    public AdminQuestContainer QuestContainer;
    public PanelAdminQuestPrefab QuestPrefab;
    public Text PageText;

    private int _page;

    void Awake()
    {
        InfinityStatToggle.onValueChanged.AddListener(x => InfinityStat = x);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        InfinityStatToggle.isOn = InfinityStat;
        ShowQuestPage(0);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void NextPage()
    {
        ShowQuestPage(_page + 1);
    }

    public void PrevPage()
    {
        ShowQuestPage(_page - 1);
    }

    void ShowQuestPage(int page)
    {
        var quests = ParseObjects.instance.incendent.Incindents.SelectMany(x => x.Incindents).ToList();
        var pages = Mathf.Max(1, (quests.Count + PAGE_SIZE - 1) / PAGE_SIZE);
        _page = Mathf.Clamp(page, 0, pages - 1);
        foreach (Transform row in QuestContainer.transform)
            Destroy(row.gameObject);
        QuestContainer.UpdateQuest(QuestPrefab, quests, _page);
        PageText.text = (_page + 1) + "/" + pages;
    }
}
