/*
 * Builds the current slot's quest list and hands it to QuestMainScroll as models. Zenject supplies
 * the checker and timer through Init, and Show activates the panel and rebuilds the list. _quests
 * keeps the order the tiles were built in, so an index from the scroll maps back to its quest.
 * When QuestIndex changes, IncendentChecker opens that quest.
 */
using System.Collections.Generic;
using System.Linq;
using Survival.Timer;
using UniRx;
using UnityEngine;
using Zenject;

namespace Survival.Incendent
{
    /// <summary>
    /// The quest list: claimable quests first, then running ones, then finished ones whose repeat
    /// can be bought. Selecting a tile sets QuestIndex, which opens that quest's details.
    /// </summary>
    public class PanelQuest : MonoBehaviour
    {
        private const int REWARD_SLOTS = 8;

        public IncendentChecker IncendentChecker;
        public TimerChecker TimerCheck;
        public QuestMainScroll Scroll;
        public RepeatPanel RepeatPanel;
        public AddTimePanel AddTimePanel;
        public MenuQuestContainer MenuQuestContainer;
        public IntReactiveProperty QuestIndex;

        private List<Incendent> _quests = new List<Incendent>();

        [Inject]
        public void Init(IncendentChecker checker, TimerChecker timerChecker)
        {
            IncendentChecker = checker;
            TimerCheck = timerChecker;
        }

        void Awake()
        {
            // -1 means nothing is selected. DeselectQuest returns to -1 because a ReactiveProperty
            // does not republish an equal value, so picking the same tile twice would otherwise do
            // nothing.
            QuestIndex = new IntReactiveProperty(-1);
            QuestIndex.Subscribe(i =>
            {
                // Indexes outside _quests, including -1, are ignored. An index always refers to
                // the list from the last rebuild.
                if (i >= 0 && i < _quests.Count)
                    IncendentChecker.ShowSelectedQuest(_quests[i]);
            });
        }

        public void Show()
        {
            gameObject.SetActive(true);
            UpdateQuestScroll();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Forgets the selection, so choosing the same tile again opens it again.
        /// </summary>
        public void DeselectQuest()
        {
            QuestIndex.Value = -1;
            if (Scroll == null) return;
            foreach (var box in Scroll.QuestBoxesList)
                box.Selected.Value = false;
        }

        /// <summary>
        /// Rebuilds the list while it is open; Show rebuilds a closed one when it opens.
        /// </summary>
        public void UpdateQuestScroll()
        {
            var slot = SaveController.CurrentSlot;
            // A slot outside 0 to 2 leaves the previous tiles in place.
            if (slot < 0 || slot > 2 || !gameObject.activeInHierarchy) return;

            var user = ParseObjects.instance.CurrentUserIncendents;
            var comparer = new IncendentNameComparer();
            var started = user.Started[slot];
            // Finished quests that are also in Started (matched by name) are left out, so a
            // repeated quest shows once, as running.
            var finished = user.Completed[slot].Where(x => !started.Contains(x, comparer)).ToList();

            // Example: Started [A] and Completed [A, B unclaimed, C claimed with a repeat] give
            // finished [B, C] and the list [B, A, C]. A claimed quest with no repeat to buy is
            // dropped.
            _quests = finished.Where(x => !x.Quest.Claimed)
                .Concat(started)
                .Concat(finished.Where(x => x.Quest.Claimed && QuestPresenter.CanBuyRepeat(x)))
                .ToList();

            var models = new List<QuestMainScroll.QuestModel>();
            for (var i = 0; i < _quests.Count; i++)
            {
                var inc = _quests[i];
                models.Add(new QuestMainScroll.QuestModel
                {
                    Name = inc.Name,
                    Caption = inc.Name,
                    ImagePath = inc.Quest.Properties.Icon,
                    Index = i,
                    Incendent = inc,
                    Progress = started.Contains(inc) ? IncendentChecker.ComputeCompletionPercentage(inc) : 1f,
                    IndicatorState = QuestPresenter.CheckIndicator(inc, TimerCheck),
                    RewardImages = RewardImages(inc)
                });
            }

            Scroll.UpdateQuests(models);
        }

        static List<string> RewardImages(Incendent incendent)
        {
            // Takes each aftermath's item names, then money names, then pet names, in aftermath
            // order, and keeps the first 8 as the tile's reward icons.
            return incendent.Aftermaths
                .SelectMany(a => a.Items.Select(x => x.name)
                    .Concat(a.Money.Select(x => x.name))
                    .Concat(a.Pet.Select(x => x.name)))
                .Take(REWARD_SLOTS)
                .ToList();
        }
    }
}
