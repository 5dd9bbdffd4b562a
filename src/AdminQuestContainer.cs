/*
 * Builds one page of admin quest rows, at most 29 incidents per page, and drives their completion
 * flags from a single "check all" toggle. UpdateQuest clones a row prefab for each incident on
 * page i. It fills in the row's name, incident and completion state from the current save slot,
 * then records the row in a list. The toggle handler wired in Awake later writes the toggle's
 * state into every recorded row's Complete flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Survival.Incendent;

public class AdminQuestContainer : MonoBehaviour
{
    public Toggle CheckAllToggle;

    public BoolReactiveProperty CompleteAll;

    private List<PanelAdminQuestPrefab> _questList = new List<PanelAdminQuestPrefab>();

    /// <summary>
    /// Page i covers incidents i*29 through i*29+28. With 70 incidents, page 2 gets Min(29, 70-58)
    /// = 12 rows. A page past the end gives a bound of zero or less, so no rows are made. The list
    /// is replaced, so the check-all toggle reaches only the rows built by the latest call.
    /// </summary>
    public void UpdateQuest(PanelAdminQuestPrefab QuestAdminPrefab, List<Incendent> incendents, int i)
    {
        _questList = new List<PanelAdminQuestPrefab>();
        for (var j = 0; j < Mathf.Min(29, incendents.Count - i * 29); j++)
        {
            var quest = Instantiate(QuestAdminPrefab.gameObject).GetComponent<PanelAdminQuestPrefab>();
            quest.transform.SetParent(this.transform, false);
            quest.transform.localPosition = Vector3.zero;
            quest.GetComponent<RectTransform>().anchorMin = Vector2.zero;
            // With the minimum anchor at zero, the maximum anchor copied from the container and
            // both offsets at zero, the row fills the container's anchor area.
            quest.GetComponent<RectTransform>().anchorMax = GetComponent<RectTransform>().anchorMax;
            quest.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            quest.GetComponent<RectTransform>().offsetMax = Vector2.zero;
            quest.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            quest.Name.Value = incendents[i * 29 + j].Name;
            quest.Incendent = incendents[i * 29 + j];
            // A row starts as complete when its incident appears in the current slot's Completed
            // collection, matched with IncendentNameComparer.
            quest.Complete.Value =ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].ToList().Contains(incendents[i * 29 + j], new IncendentNameComparer());
            _questList.Add(quest);
        }
    }

    private void Awake()
    {
        CompleteAll = new BoolReactiveProperty();

        // Mirrors CompleteAll into the toggle. Unity's Toggle does not raise onValueChanged when
        // isOn is set to its current value, so this subscription and the one below do not feed
        // each other forever.
        CompleteAll.Subscribe(x => CheckAllToggle.isOn = x);

        // Any toggle change is pushed into CompleteAll and overwrites every listed row's Complete
        // flag, whether the toggle is turned on or off.
        CheckAllToggle.OnValueChangedAsObservable().Subscribe(x =>
        {
            CompleteAll.Value = x;
            if (x)
            {
                foreach (var quest in _questList)
                {
                    quest.Complete.Value = true;
                }
            }
            else
            {
                foreach (var quest in _questList)
                {
                    quest.Complete.Value = false;
                }
            }
        });
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
