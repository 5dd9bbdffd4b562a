using System.Linq;
using Survival.Incendent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug panel: endless player stats, and the first page of the quest list with a "completed"
/// toggle per quest.
/// </summary>
public class PanelAdmin : MonoBehaviour
{
    /// <summary>
    /// While set, stats are not spent (e.g. the pet's HP does not change).
    /// </summary>
    public static bool InfinityStat;

    public Toggle InfinityStatToggle;
    public AdminQuestContainer QuestContainer;
    public PanelAdminQuestPrefab QuestPrefab;

    void Awake()
    {
        InfinityStatToggle.onValueChanged.AddListener(x => InfinityStat = x);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        InfinityStatToggle.isOn = InfinityStat;
        foreach (Transform row in QuestContainer.transform)
            Destroy(row.gameObject);
        QuestContainer.UpdateQuest(QuestPrefab, ParseObjects.instance.incendent.Incindents.SelectMany(x => x.Incindents).ToList(), 0);
    }
}
