/*
 * Drives quest progress for the active save slot. A once-a-second tick first fails quests whose
 * deadline has run out, then a few frames later starts every eligible quest whose start conditions
 * hold and completes every running quest whose complete conditions hold. Conditions are judged
 * against the slot's atomic action log: entries are filtered by action type, by time since the
 * quest start, by a coordinate rectangle and by the Whats, Withs and Froms entity lists, then
 * summed by amount against Needed. Quests move between the slot's Started, Completed and Failed
 * lists held by ParseObjects, while TimerChecker owns all timers and the quests keep only the
 * GUIDs it issues. Paid operations (another run, more time, skipping one action) charge gold or
 * crystal eggs through Balance, and UI helpers turn progress, remaining time and entity lists into
 * fractions and localized strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using DeadMosquito.IosGoodies;
using DG.Tweening;
using Survival.Interface.Game.Offer;
using Survival.Timer;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Zenject;

namespace Survival.Incendent
{
    /// <summary>
    /// One scene instance reached through Instance. The Start tick uses the injected TimerChecker
    /// and AtomicActionChecker, so Zenject's Init must have run before Start fires.
    /// </summary>
    public class IncendentChecker : MonoBehaviour
    {
        /// <summary>
        /// Set in Init rather than Awake, so it stays null until injection has run; each later
        /// injected instance replaces it.
        /// </summary>
        public static IncendentChecker Instance;
        
        /// <summary>
        /// Quest catalogue loaded in Start. CheckStarts reads ParseObjects.instance.incendent
        /// directly rather than this field.
        /// </summary>
        public IncendentConfigCollection Incendents;
        /// <summary>
        /// Maps action class names used in quest configs to the names of the atomic log types they
        /// are counted from, for example Time to AtomicTime.
        /// </summary>
        public Dictionary<string,string> ActionToAtomics;
        /// <summary>
        /// Owner of the action log. Log.AtomicActionsSlot is indexed by save slot and is the list
        /// that every condition check and progress figure reads.
        /// </summary>
        private AtomicActionChecker _atomicChecker;
        /// <summary>
        /// Assigned outside injection and used only to refresh the quest scroll views after starts
        /// and completions. The injected _panelQuest is the one that gets hidden on shop redirects.
        /// </summary>
        public PanelQuest Panel;
        /// <summary>
        /// Injected UI pieces: the reward panel is shown on claim, and the info and quest panels
        /// are hidden when a paid action sends the player to the shop.
        /// </summary>
        private RewardPanel _rewardPanel;
        private QuestInfoPanel _questInfoPanel;
        private GoToShop _goToShop;
        private PanelQuest _panelQuest;

        /// <summary>
        /// Holds every quest deadline timer and Time-action timer; quests store only the GUID that
        /// AddTimer returns.
        /// </summary>
        private TimerChecker _timerChecker;
        
        public bool InDrag = false;

        /// <summary>
        /// Owns the one-second tick subscription; cleared on quit and on scene unload.
        /// </summary>
        private CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Owns the frame-delayed start and complete checks that each tick schedules; the complete
        /// step clears it once both have fired.
        /// </summary>
        private CompositeDisposable delayTimers = new CompositeDisposable();

        /// <summary>
        /// Runs from Start, so ParseObjects must have parsed the catalogue by then.
        /// </summary>
        private void LoadIncendents()
        {
            Incendents = ParseObjects.instance.incendent;
        }

        /// <summary>
        /// Zenject entry point: stores the collaborators, builds the action-name map and publishes
        /// this object as Instance.
        /// </summary>
        [Inject]
        public void Init(AtomicActionChecker atomicChecker, RewardPanel panel, QuestInfoPanel questInfoPanel, TimerChecker timerChecker, GoToShop goTo, PanelQuest panelQuest)
        {
            Instance = this;
            ActionToAtomics = new Dictionary<string, string>
            {
                {"Get", "AtomicGet"},
                {"Time", "AtomicTime"},
                {"Use", "AtomicUse"},
                {"Destruction", "AtomicDestruction"},
                {"Accustom", "AtomicAccustom"},
                {"Spend", "AtomicSpend"},
                {"Implement", "AtomicImplement"},
                {"Resurrect", "AtomicResurrect"},
                {"CallPet", "AtomicCallPet"},
                {"ButtonAction", "AtomicButton"}
            };
            _atomicChecker = atomicChecker;
            _rewardPanel = panel;
            _questInfoPanel = questInfoPanel;
            _timerChecker = timerChecker;
            _goToShop = goTo;
            _panelQuest = panelQuest;
        }
        
        void Start()
        {
            LoadIncendents();
            // Cleanup is tied to the next scene unload; ClearDisposables removes this handler
            // again.
            SceneManager.sceneUnloaded += ClearDisposables;

            // Ticks every second on real time, independent of Time.timeScale, so quest deadlines
            // and checks keep running while the time scale is zero.
            Observable.Interval(TimeSpan.FromSeconds(1), Scheduler.MainThreadIgnoreTimeScale)
                .Subscribe(x =>
                {
                    // Started, Completed, Failed and the log are all indexed by CurrentSlot, so
                    // the tick does nothing unless slot 0, 1 or 2 is active.
                    if (SaveController.CurrentSlot < 0 || SaveController.CurrentSlot > 2) return;
                    // Deadline failures run first, so a quest that expired this second is already
                    // in Failed when the delayed start and complete checks read the lists.
                    CheckTimer();
                    CheckIncendents();
                }).AddTo(_disposables);
        }

        /// <summary>
        /// Inclusive at both ends, so an action logged exactly at the quest start counts. Callers
        /// pass DateTime.MaxValue as the end, which turns this into an at-or-after-start test.
        /// </summary>
        public bool CheckTime(DateTime startTime, DateTime endTime, DateTime actTime)
        {
            return actTime <= endTime && startTime <= actTime;
        }

        /// <summary>
        /// Both bounds are exclusive, unlike CheckTime: an action logged exactly at min or max is
        /// rejected.
        /// </summary>
        public bool CheckWhen(AtomicAction action, DateTime min, DateTime max)
        {
            return action.Time > min && action.Time < max;
        }

        /// <summary>
        /// Tries each atomic type that carries a What entity, in a fixed order, and compares the
        /// What name with the item's name. The first type that matches the action decides: a null
        /// What there ends the test with false.
        /// </summary>
        public bool CheckWhatName(AtomicAction action, ActionEntityWhat item)
        {
            if (AtomicActionCastHelper.Cast<AtomicGet>(action, out var get))
            {
                if (get.What == null)
                    return false;
                if (get.What.Name == item.Name)
                    return true;
            }

            if (AtomicActionCastHelper.Cast<AtomicDestruction>(action, out var destruction))
            {
                if (destruction.What == null)
                    return false;
                if (destruction.What.Name == item.Name)
                    return true;
            }

            if (AtomicActionCastHelper.Cast<AtomicDrop>(action, out var drop))
            {
                if (drop.What == null)
                    return false;
                if (drop.What.Name == item.Name)
                    return true;
            }

            if (AtomicActionCastHelper.Cast<AtomicSpend>(action, out var spend))
            {
                if (spend.What == null)
                    return false;
                if (spend.What.Name == item.Name)
                    return true;
            }

            if (AtomicActionCastHelper.Cast<AtomicUse>(action, out var use))
            {
                if (use.What == null)
                    return false;
                if (use.What.Name == item.Name)
                    return true;
            }
            
            if (AtomicActionCastHelper.Cast<AtomicAccustom>(action, out var accustom))
            {
                if (accustom.What == null)
                    return false;
                if (accustom.What.Name == item.Name)
                    return true;
            }
            
            if (AtomicActionCastHelper.Cast<AtomicCallPet>(action, out var callPet))
            {
                if (callPet.What == null)
                    return false;
                if (callPet.What.Name == item.Name)
                    return true;
            }
            
            if (AtomicActionCastHelper.Cast<AtomicImplement>(action, out var implement))
            {
                if (implement.What == null)
                    return false;
                if (implement.What.Name == item.Name)
                    return true;
            }
            
            if (AtomicActionCastHelper.Cast<AtomicResurrect>(action, out var resurrect))
            {
                if (resurrect.What == null)
                    return false;
                if (resurrect.What.Name == item.Name)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Overload for callers that need only the pass or fail result.
        /// </summary>
        public bool CheckWhatAmount<T>(IEnumerable<T> actions, float needed) where T : AtomicAction
        {
            return CheckWhatAmount(actions, needed, out _, out _);
        }
        
        /// <summary>
        /// Sums What.Amount over the given actions by trying each atomic type in turn; entries with
        /// a null What add nothing. Example: amounts 1.5 and 1.4 sum to 2.9, which truncates to 2,
        /// so with needed 3 the check fails although difference is only 0.1.
        /// </summary>
        public bool CheckWhatAmount<T>(IEnumerable<T> actions, float needed, out float difference, out float sum) where T : AtomicAction
        {
            sum = 0f;
            foreach (var x in actions)
            {
                if (AtomicActionCastHelper.Cast<AtomicGet>(x, out var get))
                {
                    if(get.What != null)
                        sum += get.What.Amount;
                    continue;
                }

                if (AtomicActionCastHelper.Cast<AtomicDestruction>(x, out var destruction))
                {
                    if(destruction.What != null)
                        sum += destruction.What.Amount;
                    continue;
                }
                
                if (AtomicActionCastHelper.Cast<AtomicDrop>(x, out var drop))
                {
                    if(drop.What != null)
                        sum += drop.What.Amount;
                    continue;
                }
                
                if (AtomicActionCastHelper.Cast<AtomicSpend>(x, out var spend))
                {
                    if(spend.What != null)
                        sum += spend.What.Amount;
                    continue;
                }
                
                if (AtomicActionCastHelper.Cast<AtomicUse>(x, out var use))
                {
                    if(use.What != null)
                        sum += use.What.Amount;
                    continue;
                }
                
                if (AtomicActionCastHelper.Cast<AtomicAccustom>(x, out var accustom))
                {
                    if(accustom.What != null)
                        sum += accustom.What.Amount;
                    continue;
                }
                
                if (AtomicActionCastHelper.Cast<AtomicCallPet>(x, out var callPet))
                {
                    if(callPet.What != null)
                        sum += callPet.What.Amount;
                    continue;
                }
                
                if (AtomicActionCastHelper.Cast<AtomicImplement>(x, out var implement))
                {
                    if(implement.What != null)
                        sum += implement.What.Amount;
                    continue;
                }
                
                if (AtomicActionCastHelper.Cast<AtomicResurrect>(x, out var resurrect))
                {
                    if(resurrect.What == null)
                        continue;
                    sum += resurrect.What.Amount;
                }
                
                if (AtomicActionCastHelper.Cast<AtomicButton>(x, out var button)) 
                    if(button.What != null)
                        sum += button.What.Amount;
            }

            // Difference is the raw float shortfall, taken before truncation, so it can be
            // positive even when the truncated check passes (sum 3.5, needed 3.9 gives 0.4).
            difference = needed - sum;
            
            // Both sides are truncated to int before comparing, so fractional amounts only count
            // once they add up to a whole unit.
            return (int) sum >= (int) needed;
        }

        /// <summary>
        /// Matches the With entity of Get, Destruction and Implement entries by instrument Subtype.
        /// FillListByWhereWith uses it only for With entries that have an empty Name.
        /// </summary>
        public bool CheckWhereWithInstrumentCategory(AtomicAction action, ActionEntityWhereWithInstrument instrument)
        {
            if (AtomicActionCastHelper.Cast<AtomicGet>(action, out var get) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhereWithInstrument>(get.With,
                    out var instToCheckSubtype))
                if (instToCheckSubtype.Subtype == instrument.Subtype) return true;
            if (AtomicActionCastHelper.Cast<AtomicDestruction>(action, out var destruction) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhereWithInstrument>(destruction.With,
                    out var instrumentToCheck))
                if (instrumentToCheck.Subtype == instrument.Subtype) return true;
            if (AtomicActionCastHelper.Cast<AtomicImplement>(action, out var implement) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhereWithInstrument>(implement.With,
                    out var instrumentToChecks))
                if (instrumentToChecks.Subtype == instrument.Subtype) return true;
            return false;
        }

        /// <summary>
        /// Type test on the What entity across the atomic types that carry one; a null What never
        /// matches because an is-test rejects null.
        /// </summary>
        public bool CheckWhatActionEntityType<T>(AtomicAction action) where T : ActionEntityWhat
        {
            if (AtomicActionCastHelper.Cast<AtomicGet>(action, out var get))
                if (get.What is T)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicDestruction>(action, out var destruction))
                if (destruction.What is T)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicDrop>(action, out var drop))
                if (drop.What is T)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicSpend>(action, out var spend))
                if (spend.What is T)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicUse>(action, out var use))
                if (use.What is T)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicAccustom>(action, out var accustom))
                if (accustom.What is T)
                    return true;
            
            if (AtomicActionCastHelper.Cast<AtomicCallPet>(action, out var callPet))
                if (callPet.What is T)
                    return true;
            
            if (AtomicActionCastHelper.Cast<AtomicImplement>(action, out var implement))
                if (implement.What is T)
                    return true;
            
            if (AtomicActionCastHelper.Cast<AtomicResurrect>(action, out var resurrect))
                if (resurrect.What is T)
                    return true;

            return false;
        }

        /// <summary>
        /// Keeps the actions that match any entry of whats, appending the matches entry by entry in
        /// array order; a null array passes every action through unchanged.
        /// </summary>
        private IEnumerable<T> FillListByWhat<T>(IEnumerable<T> coordCol, ActionEntityWhat[] whats) where T : AtomicAction
        {
            List<T> listOfT = new List<T>();
            if (whats == null)
            {
                foreach (T atom in coordCol)
                {
                    listOfT.Add(atom);
                }

                return listOfT;
            }
            foreach (var what in whats)
            {
                // A nonempty Name takes priority: the entry then matches by name only and the
                // category checks below are skipped.
                if (what.Name != string.Empty)
                {
                    var coordsByWhat = coordCol.AsEnumerable().Where(q => CheckWhatName(q, what));
                    foreach (var qc in coordsByWhat)
                    {
                        listOfT.Add(qc);
                    }
                }
                else
                {
                    // Nameless item entries match logged items of the same Subtype.
                    if (ActionEntityWhatCastHelper.Cast<ActionEntityWhatItem>(what, out var item))
                    {
                        var coordsByWhat = coordCol.AsEnumerable().Where(q => CheckWhatItemCategory(q, item));
                        foreach (var qc in coordsByWhat)
                        {
                            listOfT.Add(qc);
                        }
                    }

                    // Nameless currency entries match logged currencies of the same Subtype.
                    if (ActionEntityWhatCastHelper.Cast<ActionEntityWhatCurrency>(what, out var curr))
                    {
                        var coordsByWhat = coordCol.AsEnumerable().Where(q => CheckWhatCurrencyCategory(q, curr));
                        foreach (var qc in coordsByWhat)
                        {
                            listOfT.Add(qc);
                        }
                    }

                    // A nameless dino entry imposes no filter: the whole input is appended.
                    if (ActionEntityWhatCastHelper.Cast<ActionEntityWhatDino>(what, out var dino))
                    {
                        foreach (var qc in coordCol)
                        {
                            listOfT.Add(qc);
                        }
                    }
                }
            }

            return listOfT;
        }
        /// <summary>
        /// Same scheme as FillListByWhat, applied to the With entity: by Name when one is set,
        /// otherwise by instrument or currency Subtype. Any other nameless entry passes everything.
        /// </summary>
        private IEnumerable<T> FillListByWhereWith<T>(IEnumerable<T> coordCol, ActionEntityWhereWith[] whereWiths) where T : AtomicAction
        {
            List<T> listOfT = new List<T>();
            if (whereWiths == null)
            {
                foreach (T atom in coordCol)
                {
                    listOfT.Add(atom);
                }

                return listOfT;
            }
            foreach (var whereWith in whereWiths)
            {
                if (whereWith.Name != string.Empty)
                {
                    var coordsByWhat = coordCol.AsEnumerable().Where(q => CheckWhereWithName(q, whereWith));
                    foreach (var qc in coordsByWhat)
                    {
                        listOfT.Add(qc);
                    }
                }
                else
                {
                    if (ActionEntityWhatCastHelper.Cast<ActionEntityWhereWithInstrument>(whereWith, out var inst))
                    {
                        var coordsByWhat =
                            coordCol.AsEnumerable().Where(q => CheckWhereWithInstrumentCategory(q, inst));
                        foreach (var qc in coordsByWhat)
                        {
                            listOfT.Add(qc);
                        }
                    }
                    else if (ActionEntityWhatCastHelper.Cast<ActionEntityWhereWithCurrency>(whereWith,
                        out var curr))
                    {
                        var coordsByWhat = coordCol.AsEnumerable().Where(q => CheckWhereWithCurrencyCategory(q, curr));
                        foreach (var qc in coordsByWhat)
                        {
                            listOfT.Add(qc);
                        }
                    }
                    else
                    {
                        // A nameless entry that is neither an instrument nor a currency does not
                        // filter at all.
                        foreach (var qc in coordCol)
                        {
                            listOfT.Add(qc);
                        }
                    }
                }
            }

            return listOfT;
        }
        /// <summary>
        /// Filters by the From entity. A named entry needs both the same Name and the same runtime
        /// From type, a nameless entry only the same type, and a null array passes everything.
        /// </summary>
        private IEnumerable<T> FillListByWhereFrom<T>(IEnumerable<T> coordCol, ActionEntityWhereFrom[] whereFroms) where T : AtomicAction
        {
            List<T> listOfT = new List<T>();
            if (whereFroms == null)
            {
                foreach (T atom in coordCol)
                {
                    listOfT.Add(atom);
                }

                return listOfT;
            }
            
            for(int i = 0; i < whereFroms.Length; i++)
            { 
                if (whereFroms[i].Name != string.Empty)
                {
                    // The lambdas capture the loop variable i, so each query is enumerated inside
                    // this iteration; deferring it past the loop would read whereFroms one index
                    // beyond the end.
                    var coordsByWhat = coordCol.AsEnumerable().Where(q => CheckWhereFromName(q, whereFroms[i])).ToList();
                    var coordsByType = coordsByWhat.AsEnumerable().Where(q => CheckWhereFromType(q, whereFroms[i]));
                    foreach (var qc in coordsByType)
                    {
                        listOfT.Add(qc);
                    }
                }
                else
                {
                    var coordsByWhat = coordCol.AsEnumerable().Where(q => CheckWhereFromType(q, whereFroms[i]));
                    foreach (var qc in coordsByWhat)
                    {
                        listOfT.Add(qc);
                    }
                }
            }

            return listOfT;
        }

        /// <summary>
        /// Builds the log entries that count toward act: entries whose atomic type matches U,
        /// logged at or after the quest StartTime, positioned inside act.Coords, and passing the
        /// Whats, Withs and Froms filters when U has those fields. The result feeds CheckWhatAmount
        /// for condition checks, progress fractions and skip prices.
        /// </summary>
        private IEnumerable<T> FillAtomicActionList<T, U>(List<T> list, U act, Incendent incendent) where T
            : AtomicAction where U : Action, new()
        {
            List<T> listOfAtomic = new List<T>();

            for (var i = 0; i < list.Count; i++)
            {
                // The name of U picks the atomic log type through CheckActionType; an action class
                // not listed in its switch yields an empty list.
                if (CheckActionType(list[i], typeof(U)))
                    listOfAtomic.Add(list[i]);
            }

            var convertedList = new List<T>();
            foreach (var atomic in listOfAtomic)
            {
                if (AtomicActionCastHelper.Cast(atomic, out T converted))
                    convertedList.Add(converted);
            }

            IEnumerable<T> coordCol = convertedList;

            // Only actions since the quest start count, so counting restarts whenever
            // StartIncendent or AddTime restamps StartTime.
            DateTime start = incendent.Properties.StartTime;
            
            // The chain stays lazy until a FillListBy method enumerates it; start and act do not
            // change, so the deferred lambdas see the same values.
            coordCol = coordCol.AsEnumerable().Where(q => CheckTime(start, DateTime.MaxValue, q.Time));
            
            // Uses the logged X and Z position; a null Coords accepts every position.
            coordCol = coordCol.AsEnumerable().Where(q => CheckCoordinates(act.Coords, q.Position.X, q.Position.Z));

            var type = typeof(U);
            // The filters are found by field name through reflection on U, so an action type
            // without a Whats, Withs or Froms field skips that filter, and renaming one of those
            // fields turns its filter off.
            var fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            var fieldsWhats = fields.AsEnumerable().Where(q => q.Name == "Whats");
            var fieldsFroms = fields.AsEnumerable().Where(q => q.Name == "Froms");
            var fieldsWiths = fields.AsEnumerable().Where(q => q.Name == "Withs");

            if (fieldsWhats.Any())
            {
                var field = fieldsWhats.First();
                // A null field value, or one that is not an ActionEntityWhat array, reaches
                // FillListByWhat as null and passes every entry.
                var whats = field.GetValue(act) as ActionEntityWhat[];
                coordCol = FillListByWhat(coordCol, whats);
            }
            
            if (fieldsWiths.Any())
            {
                var field = fieldsWiths.First();
                var withs = field.GetValue(act) as ActionEntityWhereWith[];
                coordCol = FillListByWhereWith(coordCol, withs);
            }
            
            if (fieldsFroms.Any())
            {
                var field = fieldsFroms.First();
                var froms = field.GetValue(act) as ActionEntityWhereFrom[];
                coordCol = FillListByWhereFrom(coordCol, froms);
            }

            return coordCol;
        }
        
        /// <summary>
        /// Once an action has passed it stays passed: the stored Check short-circuits and the log
        /// is not read again. Otherwise the result is both stored on the action and returned.
        /// </summary>
        private bool CheckIncendentGenericAction<T, U>(List<T> list, U act, Incendent incendent) where T : AtomicAction where U : Action, new()
        {
            if (act.Check) return true;

            IEnumerable<T> coordCol = FillAtomicActionList(list, act, incendent);

            return act.Check = CheckWhatAmount(coordCol, act.Needed);
        }

        /// <summary>
        /// Returns true when any death was logged at or after the quest start; no position is
        /// compared here.
        /// </summary>
        bool CheckDeathInZone<T>(List<T> list, Incendent incendent) where T : AtomicAction
        {
            IEnumerable<T> coordCol = from q in list where AtomicActionCastHelper.Cast<AtomicDeath>(q, out var act) select q;
            List<AtomicDeath> deaths = new List<AtomicDeath>();
            foreach(var c in coordCol) if(AtomicActionCastHelper.Cast<AtomicDeath>(c, out var act)) deaths.Add(act); 
            DateTime start = incendent.Properties.StartTime;
            
            var deathsSinceStart = deaths.Where(q => CheckTime(start, DateTime.MaxValue, q.Time)).ToList();

            return deathsSinceStart.Any();
        }
        
        /// <summary>
        /// Evaluates a Time action. It asks TimerChecker whether the action's timer has reached
        /// Needed, falls back to the slot's game-start timer when the action's GUID is unknown, and
        /// throws when neither is known.
        /// </summary>
        bool CheckTimer<T>(List<T> list, Time time, Incendent incendent) where T : AtomicAction
        {
            var checkFlag = _timerChecker.CheckTimer(time.TimerGuid, time.Needed);
            // A null result means TimerChecker does not know this GUID.
            if (checkFlag == null)
            {
                checkFlag = _timerChecker.CheckTimer(_timerChecker.Timers.GamestartTimers[SaveController.CurrentSlot], time.Needed);
                if (checkFlag == null) throw new ArgumentOutOfRangeException();
            }

            // Failing here removes the quest from Started while CheckCompletes is still iterating;
            // that loop detects the removal by comparing the entry at its index.
            if (time.Accumulate)
            {
                if (CheckDeathInZone(list, incendent))
                {
                    FailIncendent(incendent);
                }
            }

            // Uses the player's live position, not logged positions: leaving the rectangle zeroes
            // the timer, so time only builds up while the player stays inside. With null Coords it
            // is never reset.
            if (!CheckCoordinates(time.Coords, SceneIsland.instance.player.position.x,
                SceneIsland.instance.player.position.z))
            {
                _timerChecker.ZeroTimer(time.TimerGuid);
            }

            // The flag was read before any zeroing, so a timer that had already reached Needed
            // still reports true on this tick.
            return checkFlag.Value;
        }

        /// <summary>
        /// Counts current inventory: by template name when a name is set, otherwise by subtype.
        /// Entries with no name and subtype none add nothing. The result is the sum divided by
        /// Needed.
        /// </summary>
        float PercentInventory(Get get, out float sum)
        {
            sum = 0;

            foreach (var act in get.Whats)
            {
                if (ActionEntityWhatCastHelper.Cast<ActionEntityWhatItem>(act, out var item))
                {
                    if (item.Name != string.Empty)
                    {
                        sum += MyPlayer.instance.items.GetItemCountByTemplateId(item.Name);
                    }
                    else
                    {
                        if (item.Subtype != ItemSubtype.none)
                        {
                            sum += MyPlayer.instance.items.GetSubtypeCountByTemplateSubtype(item.Subtype);
                        }
                    }
                }
            }

            // Float division, so a Needed of 0 yields infinity or NaN instead of throwing.
            return sum / get.Needed;
        }

        /// <summary>
        /// Non-accumulating Get compares the current inventory, not the log, with Needed. Because
        /// Check is overwritten on every pass, dropping or spending the items can make the action
        /// fail again.
        /// </summary>
        public bool CheckInventory(Get get)
        {
            int inventoryAmount = 0;
            foreach (var act in get.Whats)
            {
                if (ActionEntityWhatCastHelper.Cast<ActionEntityWhatItem>(act, out var item))
                {
                    if (item.Name != string.Empty)
                    {
                        inventoryAmount += MyPlayer.instance.items.GetItemCountByTemplateId(item.Name);
                    }
                    else
                    {
                        if (item.Subtype != ItemSubtype.none)
                        {
                            inventoryAmount += MyPlayer.instance.items.GetSubtypeCountByTemplateSubtype(item.Subtype);
                        }
                    }
                }
            }
            // Integer comparison: 5 items against Needed 5 passes.
            return inventoryAmount >= get.Needed;
        }

        /// <summary>
        /// Dispatches on the concrete action class. Accumulating Get and the log-based types go
        /// through CheckIncendentGenericAction, which keeps a true result; plain Get and Time are
        /// evaluated again on every call, and an unrecognised class gives false.
        /// </summary>
        public bool CheckIncendentAction(List<AtomicAction> list, Action action, Incendent incendent)
        {
            if (ActionCastHelper.Cast<Get>(action, out var getAction))
            {
                if (getAction.Accumulate)
                {
                    return CheckIncendentGenericAction(list, getAction, incendent);
                }
                return CheckInventory(getAction);
            }
            
            if (ActionCastHelper.Cast<Use>(action, out var useAction))
                return CheckIncendentGenericAction(list, useAction, incendent);
            
            if (ActionCastHelper.Cast<Destruction>(action, out var destructionAction))
                return CheckIncendentGenericAction(list, destructionAction, incendent);

            if (ActionCastHelper.Cast<Accustom>(action, out var accustomAction))
                return CheckIncendentGenericAction(list, accustomAction, incendent);
            
            if (ActionCastHelper.Cast<Spend>(action, out var spendAction))
                return CheckIncendentGenericAction(list, spendAction, incendent);
            
            if (ActionCastHelper.Cast<Implement>(action, out var implementAction))
                return CheckIncendentGenericAction(list, implementAction, incendent);
            
            if (ActionCastHelper.Cast<Resurrect>(action, out var resurrectAction))
                return CheckIncendentGenericAction(list, resurrectAction, incendent);
            
            if (ActionCastHelper.Cast<CallPet>(action, out var callPetAction))
                return CheckIncendentGenericAction(list, callPetAction, incendent);
            
            if (ActionCastHelper.Cast<Time>(action, out var timeAction))
                return CheckTimer(list, timeAction, incendent);
            
            if (ActionCastHelper.Cast<ButtonAction>(action, out var buttonAction))
                return CheckIncendentGenericAction(list, buttonAction, incendent);

            return false;
        }
        
        /// <summary>
        /// Keeps one of the condition's weighted actions, picked at random in proportion to Weight,
        /// and drops the other weighted ones; actions without a Weight stay. Example: weights 1 and
        /// 3 give running totals 1 and 4, and a roll of 2.5 passes 1 and stops at 4, picking the
        /// second action.
        /// </summary>
        private void SetActionByWeight(ref Condition condition)
        {
            var actionsWithWeight = condition.Actions.Where(q => q.Weight != null).ToList();
            float sum = 0f;
            
            List<float> _weightLine = new List<float>();
            
            foreach (var act in actionsWithWeight)
            {
                sum += act.Weight.Value;
                _weightLine.Add(sum);
            }
            
            // Unity's float Range can return the maximum itself, and the last running total equals
            // sum, so the scan below always stops inside the list.
            var rnd = UnityEngine.Random.Range(0f, sum);

            // With no weighted actions the condition is left unchanged.
            if (_weightLine.Count < 1) return;

            int i = 0;
            while (rnd > _weightLine[i])
            {
                i++;
            }

            foreach (var act in actionsWithWeight)
            {
                condition.Actions.Remove(act);
            }

            // The chosen action is added back at the end, after the unweighted ones.
            var chosenOne = actionsWithWeight[i];
            condition.Actions.Add(chosenOne);
        }

        /// <summary>
        /// Without MaxAmount the amount is fixed at Amount; otherwise a random amount between
        /// Amount and MaxAmount is drawn, once per quest start.
        /// </summary>
        private void SetRandomAmount(ref Action action)
        {
            if (action.MaxAmount == null)
            {
                action.CurrentAmount = action.Amount;
                return;
            }

            action.CurrentAmount = UnityEngine.Random.Range(action.Amount, action.MaxAmount.Value);
        }

        /// <summary>
        /// A condition holds when at least the required number of its actions pass, and the quest
        /// needs every condition to hold. All actions are evaluated even after the outcome is
        /// known, because each call also stores Check, which the progress display reads. Example:
        /// three actions, Choice 2 and two passing make the condition hold.
        /// </summary>
        bool CheckAllConditions(List<AtomicAction> list, ref List<Condition> conditions, ref Incendent incendent)
        {
            List<bool> resOfCondition = new List<bool>();
            foreach (var condition in conditions)
            {
                int neededCountOfActions;
                if (condition.Choice == 0) // не важно
                {
                    neededCountOfActions = condition.Actions.Count;
                }
                else
                {
                    neededCountOfActions = condition.Choice; // важно
                }

                var actionsCounterToFulfil = 0; // сколько мы выполнили необходимых действий для данного условия
                
                foreach (var action in condition.Actions)
                {
                    // The stored result drives CheckIncendentGenericAction's short-circuit on
                    // later passes and the full share in ComputeCompletionPercentage.
                    action.Check= CheckIncendentAction(list, action, incendent);

                    if (action.Check)
                    {
                        actionsCounterToFulfil++;
                    }
                }
                
                if (actionsCounterToFulfil >= neededCountOfActions)
                {
                    resOfCondition.Add(true);
                }
                else
                {
                    resOfCondition.Add(false);
                }
            }

            // An empty condition list passes, so a quest with no start conditions starts as soon
            // as it is eligible.
            foreach (var isFulfilled in resOfCondition)
            {
                if(!isFulfilled) 
                    return false;
            }

            return true;
        }
        
        /// <summary>
        /// Start conditions use the same evaluator as completion; their Check flags are stored on
        /// the catalogue entry.
        /// </summary>
        public bool CheckIncendentStart(List<AtomicAction> list, ref Incendent incendent)
        {
            return CheckAllConditions(list, ref incendent.Starts, ref incendent);
        }

        /// <summary>
        /// Stamps the quest start with network UTC time, which every since-start filter compares
        /// against, and creates a deadline timer only when Timer is set and nonzero. Without
        /// Properties nothing is stamped.
        /// </summary>
        void SetTimer(Incendent incendent)
        {
            if (incendent.Properties == null) return;
            
            var timeUTC = MyNetworkTime.Instance.GetTimeUTC();
            incendent.Properties.StartTime = timeUTC;

            // A zero Timer means no deadline; CheckFailTimer treats it the same way.
            if (incendent.Properties.Timer == null || Math.Abs(incendent.Properties.Timer.Timer) < Single.Epsilon)
                return;
            incendent.Properties.Timer.TimerGuid = _timerChecker.AddTimer();
        }
        
        private void SetConditionActionTimer(ref Time time)
        {
            // Each call issues a new GUID, so the action's timer counts from zero.
            time.TimerGuid = _timerChecker.AddTimer();
        }

        /// <summary>
        /// Prepares a run: reduces weighted conditions to one action, clears Check and draws
        /// amounts, stamps the start and timers, then adds the quest to Started. It changes the
        /// object it is given, which is the catalogue entry from CheckStarts and the stored
        /// completed record from ClaimReward.
        /// </summary>
        void StartIncendent(Incendent incendent)
        {
            for (int i = 0; i < incendent.Completes.Count; i++)
            {
                var cond = incendent.Completes[i];
                // The weighted choice is made on every start, so each run of a repeatable quest
                // can draw a different action.
                SetActionByWeight(ref cond);
                incendent.Completes[i] = cond;
                for(int j = 0; j < incendent.Completes[i].Actions.Count; j++)
                {
                    var act = incendent.Completes[i].Actions[j];
                    // Clears progress from an earlier run; CheckIncendentGenericAction would
                    // otherwise keep returning the old true.
                    act.Check = false;
                    SetRandomAmount(ref act);
                    incendent.Completes[i].Actions[j] = act;
                }
            }
            
            SetTimer(incendent);
            // CheckStarts blocks a restart while a completed run is still unclaimed, so this flag
            // has to be reset for the new run.
            incendent.Quest.Claimed = false;

            foreach (var con in incendent.Completes)
            {
                foreach (var act in con.Actions)
                {
                    // Every Time action in the completion conditions receives a new timer GUID on
                    // each start.
                    if (ActionCastHelper.Cast<Time>(act, out var timeAction))
                    {
                        SetConditionActionTimer(ref timeAction);
                    }
                }
            }
            
            Analytics.QuestStart(incendent.Name);
            
            // From here the tick's CheckCompletes evaluates this quest.
            ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].Add(incendent);
            
            // Fixed quest names advance the matching tutorial steps when those quests start.
            if (incendent.Name.Equals("quest_002"))
                SceneTutorial.instance.tutorialController.NextStepEnergy();
            if (incendent.Name.Equals("quest_003"))
                SceneTutorial.instance.tutorialController.NextStepRope();
            if (incendent.Name.Equals("quest_006"))
                SceneTutorial.instance.tutorialController.NextStepHunt();
            if (incendent.Name.Equals("quest_007"))
                SceneTutorial.instance.tutorialController.NextStepBonFire();
        }

        /// <summary>
        /// For each catalogue group: skip the group while one of its weighted quests is running;
        /// otherwise start every eligible unweighted quest whose start conditions hold and one
        /// eligible weighted quest picked in proportion to Weight. Eligible means not running, not
        /// completed and unclaimed, and, if finished or failed before, still allowed a repeat.
        /// </summary>
        void CheckStarts()
        {
            for (int i = 0; i < ParseObjects.instance.incendent.Incindents.Length; i++)
            {
                var weightedList = new List<Incendent>();

                var currInc = ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot];
                var newInc = ParseObjects.instance.incendent.Incindents[i].Incindents;
                // Intersect uses the default equality of Incendent, unlike the name comparer used
                // in the checks below.
                var intersection = currInc.Intersect(newInc).ToList();
                
                bool isWeightDefined = false;
                if(intersection.Any())
                {
                    foreach(var intersect in intersection)
                    {
                        if(intersect.Weight != null)
                        {
                            isWeightDefined = true;
                        }
                    }
                }

                // At most one weighted quest per group runs at a time.
                if(isWeightDefined)
                {
                    continue;
                }

                for (int j = 0; j < ParseObjects.instance.incendent.Incindents[i].Incindents.Length; j++)
                {
                    // Already running, matched by name.
                    if (ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].Contains(
                            ParseObjects.instance.incendent.Incindents[i].Incindents[j],
                            new IncendentNameComparer()))
                        continue;

                    // A completed run is not started again before its reward is claimed.
                    if (ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].Any(x =>
                            x.Name == ParseObjects.instance.incendent.Incindents[i].Incindents[j].Name && !x.Quest.Claimed))
                        continue;

                    // A quest finished or failed before may start again only when it has Repeats
                    // and Repeats.Repeats is not 0; a null count places no limit here.
                    if (ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].Contains(
                            ParseObjects.instance.incendent.Incindents[i].Incindents[j], new IncendentNameComparer())
                        || ParseObjects.instance.CurrentUserIncendents.Failed[SaveController.CurrentSlot].Contains(
                            ParseObjects.instance.incendent.Incindents[i].Incindents[j], new IncendentNameComparer()))
                    {
                        if (ParseObjects.instance.incendent.Incindents[i].Incindents[j].Properties.Repeats == null)
                            continue;

                        if (ParseObjects.instance.incendent.Incindents[i].Incindents[j].Properties.Repeats.Repeats ==
                            0 &&
                            ParseObjects.instance.incendent.Incindents[i].Incindents[j].Properties.Repeats.Repeats !=
                            null)
                            continue;
                    }

                    // Start conditions are judged against the slot's full action log.
                    var list = _atomicChecker.Log.AtomicActionsSlot[SaveController.CurrentSlot];

                    // The catalogue array element is passed by ref, so evaluation works on the
                    // catalogue entry itself.
                    if (CheckIncendentStart(list, ref ParseObjects.instance.incendent.Incindents[i].Incindents[j]))
                    {
                        // Unweighted quests start at once; weighted ones wait for the draw below.
                        if (ParseObjects.instance.incendent.Incindents[i].Incindents[j].Weight == null)
                        {
                            StartIncendent(ParseObjects.instance.incendent.Incindents[i].Incindents[j]);
                        }
                        else
                        {
                            weightedList.Add(ParseObjects.instance.incendent.Incindents[i].Incindents[j]);
                        }
                    }
                }

                float sum = 0f;

                List<float> _weightLine = new List<float>();

                foreach (var wInc in weightedList)
                {
                    if (wInc.Weight == null) continue;
                    sum += wInc.Weight.Value;
                    _weightLine.Add(sum);
                }

                // As in SetActionByWeight, the roll never passes the last running total. Example:
                // weights 2 and 2 give totals 2 and 4, and a roll of exactly 2 picks the first
                // quest.
                var rnd = UnityEngine.Random.Range(0f, sum);

                // No weighted candidate: nothing more happens for this group, including the scroll
                // refresh.
                if (_weightLine.Count < 1) continue;

                int weightIndex = 0;
                while (rnd > _weightLine[weightIndex])
                {
                    weightIndex++;
                }

                StartIncendent(weightedList[weightIndex]);
                
                // The quest scrolls are refreshed on a short scheduled timer after a weighted
                // start instead of inline.
                Observable.Timer(TimeSpan.FromTicks(5), Scheduler.MainThreadIgnoreTimeScale)
                    .Subscribe(x => {
                    Panel.UpdateQuestScroll();
                    Panel.MenuQuestContainer.UpdateQuestScroll();
                });
            }
        }

        /// <summary>
        /// Buys another run of a quest. It resolves the stored record by name, checks Cost and the
        /// remaining Count, charges the currency, then adds one to Repeats, scales Cost by Ratio
        /// and uses up one Count. Example: Cost 100 with Ratio 1.5 charges 100 now and 150 next
        /// time.
        /// </summary>
        public void AddRepeat(Incendent incendent)
        {
            // Prefers the record stored in Completed, then the one in Started, matched by name, so
            // the changes land on the stored copy.
            if (ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].ToList().Contains(incendent, new IncendentNameComparer()))
            {
                incendent = ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].ToList().Find(x => x.Name == incendent.Name);
            }
            else if (ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].ToList().Contains(incendent, new IncendentNameComparer()))
            {
                incendent = ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].ToList().Find(x => x.Name == incendent.Name);
            }
            // Without a Cost the repeat cannot be bought.
            if (incendent.Properties.Repeats.Cost == null) return;
            // A null Count allows unlimited purchases; otherwise at least one must remain.
            if (incendent.Properties.Repeats.Count != null)
                if (incendent.Properties.Repeats.Count.Value < 1)
                    return;
            switch (incendent.Properties.Repeats.Currency)
            {
                case Currency.GOLD:
                    // Short of funds: open the shop for that currency, close both quest panels and
                    // charge nothing.
                    if (Balance.golds < incendent.Properties.Repeats.Cost.Value)
                    {
                        _goToShop.PanelShow(Currency.GOLD);
                        _questInfoPanel.Hide();
                        _panelQuest.Hide();
                        return;
                    }
                    Balance.golds -= incendent.Properties.Repeats.Cost.Value;
                    break;
                case Currency.CRYSTAL_EGG:
                    if (Balance.crystalEgg < incendent.Properties.Repeats.Cost.Value)
                    {
                        _goToShop.PanelShow(Currency.CRYSTAL_EGG);
                        _questInfoPanel.Hide();
                        _panelQuest.Hide();
                        return;
                    }
                    Balance.crystalEgg -= incendent.Properties.Repeats.Cost.Value;
                    break;
            }

            // The extra repeat is what lets CheckStarts restart a quest that is also listed in
            // Failed.
            incendent.Properties.Repeats.Repeats += 1;
            incendent.Properties.Repeats.Cost *= incendent.Properties.Repeats.Ratio;
            if (incendent.Properties.Repeats.Count != null)
                incendent.Properties.Repeats.Count -= 1;

            // Taking the record out of Completed and Started makes it eligible, so the CheckStarts
            // call below can start it again if its start conditions hold.
            if (ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].ToList().Contains(incendent, new IncendentNameComparer()))
            {
                ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].Remove(incendent);
            }
            if (ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].ToList().Contains(incendent, new IncendentNameComparer()))
            {
                ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].Remove(incendent);
            }

            CheckStarts();
        }

        /// <summary>
        /// Returns the remaining amount, Needed minus what has been counted so far. It is negative
        /// once more than needed has been done.
        /// </summary>
        private float DiffEntities<T>(T act, Incendent incendent) where T : Action, new()
        {
            var list = _atomicChecker.Log.AtomicActionsSlot[SaveController.CurrentSlot];

            // Same filters as progress and checks, so the remainder covers only actions since the
            // quest start.
            var matching = FillAtomicActionList<AtomicAction,T>(list, act, incendent); 

            CheckWhatAmount(matching, act.Needed, out var difference, out var sum);

            return difference;
        }

        /// <summary>
        /// Each completion condition gets an equal share of 1, split equally among its actions;
        /// passed actions count fully and others by their clamped fraction. Example: with two
        /// conditions, each action of a two-action condition is worth 0.25, so one passed and one
        /// at 40% gives 0.35. With no conditions the loop never runs and the result is 0.
        /// </summary>
        public float ComputeCompletionPercentage(Incendent incendent)
        {
            float percentage = 0f;
            var compInPart = 1f / incendent.Completes.Count;
            foreach (var cond in incendent.Completes)
            {
                var actInPart = compInPart / cond.Actions.Count;
                
                foreach (var act in cond.Actions)
                {
                    float analogAddPercent;

                    if (act.Check)
                        analogAddPercent = 1f;
                    else
                        analogAddPercent = Mathf.Clamp(PercentEntities(act, incendent), 0f, 1f);

                    percentage += analogAddPercent * actInPart;
                }
            }

            return percentage;
        }

        public float PercentEntities(Action action, Incendent incendent)
        {
            return PercentEntities(action, incendent, out var sum);
        }

        /// <summary>
        /// Same dispatch as CheckIncendentAction, but returns a fraction of Needed; any class not
        /// matched above is handled as Time. The out sum is the raw counted amount for display.
        /// </summary>
        public float PercentEntities(Action action, Incendent incendent, out float sum)
        {
            if (ActionCastHelper.Cast<Get>(action, out var getAction))
            {
                if (getAction.Accumulate)
                {
                    return PercentGenericEntities(getAction, incendent, out sum);
                }

                // Non-accumulating Get reports live inventory instead of the log.
                return PercentInventory(getAction, out sum);
            }

            if (ActionCastHelper.Cast<Use>(action, out var useAction))
                return PercentGenericEntities(useAction, incendent, out sum);
            
            if (ActionCastHelper.Cast<Destruction>(action, out var destructionAction))
                return PercentGenericEntities(destructionAction, incendent, out sum);
            
            if (ActionCastHelper.Cast<Accustom>(action, out var accustomAction))
                return PercentGenericEntities(accustomAction, incendent, out sum);
            
            if (ActionCastHelper.Cast<Spend>(action, out var spendAction))
                return PercentGenericEntities(spendAction, incendent, out sum);
            
            if (ActionCastHelper.Cast<Implement>(action, out var implementAction))
                return PercentGenericEntities(implementAction, incendent, out sum);
            
            if (ActionCastHelper.Cast<Resurrect>(action, out var resurrectAction))
                return PercentGenericEntities(resurrectAction, incendent, out sum);
            
            if (ActionCastHelper.Cast<CallPet>(action, out var callPetAction))
                return PercentGenericEntities(callPetAction, incendent, out sum);
            
            if (ActionCastHelper.Cast<ButtonAction>(action, out var buttonAction))
                return PercentGenericEntities(buttonAction, incendent, out sum);
            
            ActionCastHelper.Cast<Time>(action, out var timeAction);
            return PercentTimer(timeAction, out sum);
        }

        public float PercentTimer(Time time)
        {
            return PercentTimer(time, out var sum);
        }
        
        /// <summary>
        /// Progress is elapsed timer seconds over the action's Needed: 30 of 120 gives 0.25.
        /// </summary>
        public float PercentTimer(Time time, out float sum)
        {
            // The elapsed value is also handed back as sum for display.
            sum = _timerChecker.ProceedTimer(time.TimerGuid);
            return sum / time.Needed;
        }
        
        public float PercentGenericEntities<T>(T act, Incendent incendent) where T : Action, new()
        {
            return PercentGenericEntities(act, incendent, out var sum);
        }

        /// <summary>
        /// Progress of a log-based action: the filtered sum over Needed, not clamped, so
        /// overshooting gives more than 1; ComputeCompletionPercentage clamps it.
        /// </summary>
        public float PercentGenericEntities<T>(T act, Incendent incendent, out float sum) where T : Action, new()
        {
            var list = _atomicChecker.Log.AtomicActionsSlot[SaveController.CurrentSlot];

            var matching = FillAtomicActionList<AtomicAction, T>(list, act, incendent);
            
            CheckWhatAmount(matching, act.Needed, out var difference, out sum);
            
            return sum / act.Needed;
        }

        /// <summary>
        /// Buys completion of one action. A constant Switch charges Cost as it stands; otherwise
        /// the price is the remaining amount times Cost, truncated to int, so 4 left at 2.5 each
        /// costs 10. With enough funds the action is marked passed, and CheckIncendentGenericAction
        /// keeps that result.
        /// </summary>
        public void SkipAction<T>(ref T act, Incendent incendent) where T : Action, new()
        {
            if (act.CurrencySkip == null) return;
            switch (act.CurrencySkip.Value)
            {
                case Currency.GOLD:
                    // Declared in the first case but scoped to the whole switch block, so the
                    // second case reuses it.
                    int count;
                    if (act.Switch == SkipSwitch.constant)
                    {
                        count = (int) act.Cost;
                    }
                    else
                    {
                        var diff = DiffEntities(act, incendent);
                        count = (int) (diff * act.Cost);
                    }
                    // Short of funds: open the shop, close both quest panels, and leave both the
                    // balance and Check untouched.
                    if (Balance.golds < count)
                    {
                        _goToShop.PanelShow(Currency.GOLD);
                        _questInfoPanel.Hide();
                        _panelQuest.Hide();
                        return;
                    }
                    Balance.golds -= count;
                    act.Check = true;
                    break;
                case Currency.CRYSTAL_EGG:
                    if (act.Switch == SkipSwitch.constant)
                    {
                        count = (int) act.Cost;
                    }
                    else
                    {
                        var diff = DiffEntities(act, incendent);
                        count = (int) (diff * act.Cost);
                    }
                    if (Balance.crystalEgg < count)
                    {
                        _goToShop.PanelShow(Currency.CRYSTAL_EGG);
                        _questInfoPanel.Hide();
                        _panelQuest.Hide();
                        return;
                    }
                    Balance.crystalEgg -= count;
                    act.Check = true;
                    break;
            }
        }

        /// <summary>
        /// Takes an index into Started; the caller must go from the end.
        /// </summary>
        private void FailIncendent(int i)
        {
            var inc = ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot][i];

            // Failing uses up one repeat; a null count stays null under subtraction.
            if (inc.Properties.Repeats != null)
                inc.Properties.Repeats.Repeats -= 1;
            
            // Moving the quest to Failed is what CheckStarts consults before letting it start
            // again.
            ParseObjects.instance.CurrentUserIncendents.Failed[SaveController.CurrentSlot].Add(inc);
            
            ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].RemoveAt(i);
            
            // Raises the same world event as a completion, so listeners refresh in both cases.
            WorldEvents.EventCompleteQuest();
        }

        /// <summary>
        /// Name-based failure, used from inside condition checks. Unlike the index form it also
        /// reruns CheckStarts at once, so a quest with repeats left can start again in the same
        /// pass.
        /// </summary>
        public void FailIncendent(Incendent incendent)
        {
            // Looks up the running record by name; the argument can be a different object with the
            // same name.
            var inc = ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].ToList().Find(x => x.Name == incendent.Name);

            if (inc.Properties.Repeats != null)
                if (inc.Properties.Repeats.Repeats != null)
                    inc.Properties.Repeats.Repeats -= 1;
            
            ParseObjects.instance.CurrentUserIncendents.Failed[SaveController.CurrentSlot].Add(inc);
            ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].Remove(inc);
            CheckStarts();
            WorldEvents.EventCompleteQuest();
        }
        
        /// <summary>
        /// Appends one What entity's localized label, with the key chosen by runtime type name:
        /// quest entities use the Name itself, dino entities prefix it with #, and any other entity
        /// becomes #GameIcon, then the Name, then Info.
        /// </summary>
        private void CheckSingleActionWhatEntityPlacer<T>(T actEntity, StringBuilder whatsString) where T : ActionEntityWhat
        {
            var typ = actEntity.GetType();
            switch (typ.Name)
            {
                case "ActionEntityWhatIncendent":
                    whatsString.Append(Localization.GetText((actEntity).Name));
                    break;
                case "ActionEntityWhatDino":
                    whatsString.Append(Localization.GetText("#" + (actEntity).Name));
                    break;
                default:
                    whatsString.Append(Localization.GetText("#GameIcon" + (actEntity).Name + "Info"));
                    break;
            }
        }
        
        /// <summary>
        /// With entities follow the same key rules, with only dinos treated specially.
        /// </summary>
        private void CheckSingleActionWhereWithEntityPlacer<T>(T actEntity, StringBuilder whatsString) where T : ActionEntityWhereWith
        {
            var typ = actEntity.GetType();
            switch (typ.Name)
            {
                case "ActionEntityWhereWithDino":
                    whatsString.Append(Localization.GetText("#" + (actEntity).Name));
                    break;
                default:
                    whatsString.Append(Localization.GetText("#GameIcon" + (actEntity).Name + "Info"));
                    break;
            }
        }
        
        /// <summary>
        /// From entities use the same three key forms as What entities.
        /// </summary>
        private void CheckSingleActionWhereFromEntityPlacer<T>(T actEntity, StringBuilder whatsString) where T : ActionEntityWhereFrom
        {
            var typ = actEntity.GetType();
            switch (typ.Name)
            {
                case "ActionEntityWhereFromIncendent":
                    whatsString.Append(Localization.GetText((actEntity).Name));
                    break;
                case "ActionEntityWhereFromDino":
                    whatsString.Append(Localization.GetText("#" + (actEntity).Name));
                    break;
                default:
                    whatsString.Append(Localization.GetText("#GameIcon" + (actEntity).Name + "Info"));
                    break;
            }
        }

        /// <summary>
        /// Reflects on the static type T, so callers must pass the concrete action type for Whats,
        /// Froms and Withs to be found. Each list goes comma-separated into its own builder, and
        /// null arrays append nothing.
        /// </summary>
        private void CheckActionSinglePlacer<T>(T act, StringBuilder whatsString, StringBuilder fromsString,
            StringBuilder withsString) where T : Action
        {
            var type = typeof(T);
            var fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            var fieldsWhats = fields.AsEnumerable().Where(q => q.Name == "Whats").ToList();
            var fieldsFroms = fields.AsEnumerable().Where(q => q.Name == "Froms").ToList();
            var fieldsWiths = fields.AsEnumerable().Where(q => q.Name == "Withs").ToList();
            if (fieldsWhats.Any())
            {
                var field = fieldsWhats.First();
                var actionEntityWhat = field.GetValue(act) as ActionEntityWhat[];
                if (actionEntityWhat != null)
                    for (int i = 0; i < actionEntityWhat.Length; i++)
                    {
                        if (i > 0)
                            whatsString.Append(", ");
                        CheckSingleActionWhatEntityPlacer(actionEntityWhat[i], whatsString);
                    }
            }
            if (fieldsFroms.Any())
            {
                var field = fieldsFroms.First();
                var froms = field.GetValue(act) as ActionEntityWhereFrom[];
                if (froms != null)
                    for (int i = 0; i < froms.Length; i++)
                    {
                        if (i > 0)
                            fromsString.Append(", ");
                        CheckSingleActionWhereFromEntityPlacer(froms[i], fromsString);
                    }
            }
            if (fieldsWiths.Any())
            {
                var field = fieldsWiths.First();
                var withs = field.GetValue(act) as ActionEntityWhereWith[];
                if (withs != null)
                    for (int i = 0; i < withs.Length; i++)
                    {
                        if (i > 0)
                            withsString.Append(", ");
                        CheckSingleActionWhereWithEntityPlacer(withs[i], withsString);
                    }
            }
        }

        /// <summary>
        /// Casts to the concrete class so that CheckActionSinglePlacer reflects on it; classes
        /// missing from the switch, such as Time and ButtonAction, append nothing.
        /// </summary>
        public void CheckSinglePlacer(Action action, StringBuilder whatsString, StringBuilder fromsString,
            StringBuilder withsString)
        {
            var typ = action.GetType();
            switch (typ.Name)
            {
                case "Get":
                    CheckActionSinglePlacer(action as Get, whatsString, fromsString, withsString);
                    break;
                case "Use":
                    CheckActionSinglePlacer(action as Use, whatsString, fromsString, withsString);
                    break;
                case "Destruction":
                    CheckActionSinglePlacer(action as Destruction, whatsString, fromsString, withsString);
                    break;
                case "Accustom":
                    CheckActionSinglePlacer(action as Accustom, whatsString, fromsString, withsString);
                    break;
                case "Spend":
                    CheckActionSinglePlacer(action as Spend, whatsString, fromsString, withsString);
                    break;
                case "Resurrect":
                    CheckActionSinglePlacer(action as Resurrect, whatsString, fromsString, withsString);
                    break;
                case "CallPet":
                    CheckActionSinglePlacer(action as CallPet, whatsString, fromsString, withsString);
                    break;
                case "Implement":
                    CheckActionSinglePlacer(action as Implement, whatsString, fromsString, withsString);
                    break;
            }
        }

        /// <summary>
        /// Moves the running quest at index i to Completed, unless a record with that name is
        /// already there; in that case the running copy is dropped and the stored one is kept. The
        /// RemoveAt is why callers walk Started from the end.
        /// </summary>
        private void CompleteIncendent(int i)
        {
            var completed = ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot][i];
            var stored = ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].ToList().Find(x => x.Name == completed.Name);
            if (stored != null)
            {
                completed = stored;
            }
            else
            {
                ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].Add(completed);
            }
            
            Analytics.QuestComplete(completed.Name);
            
            // Tutorial steps advance only while the tutorial is waiting on these quests.
            if (completed.Name == "quest_001" && MyPlayer.instance.tutorial.AppleQuestTutorialStep ==
                Interface.Game.Tutorial.AppleQuestTutorialStep.Progress)
                SceneTutorial.instance.tutorialController.NextStepQuest();
            if (completed.Name == "quest_002" && MyPlayer.instance.tutorial.EnergyQuestTutorialStep ==
                Interface.Game.Tutorial.EnergyQuestTutorialStep.Progress)
                SceneTutorial.instance.tutorialController.NextStepEnergy();

            // Removal comes last, after the record has been secured in Completed.
            ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].RemoveAt(i);
            WorldEvents.EventCompleteQuest();
            Panel.UpdateQuestScroll();
            Panel.MenuQuestContainer.UpdateQuestScroll();
        }

        /// <summary>
        /// True once the quest's deadline timer has run out. Quests without Properties or Timer, or
        /// with a zero Timer, never expire, and an unknown GUID throws.
        /// </summary>
        bool CheckFailTimer(Incendent incendent)
        {
            if (incendent.Properties == null || incendent.Properties.Timer == null || Math.Abs(incendent.Properties.Timer.Timer) < Single.Epsilon) return false;

            var checkRes = _timerChecker.CheckTimer(incendent.Properties.Timer.TimerGuid, incendent.Properties.Timer.Timer);
            if (checkRes == null) throw new ArgumentOutOfRangeException();

            return checkRes.Value;
        }
        
        /// <summary>
        /// Pads a unit below 10 with a leading zero.
        /// </summary>
        void TimerAddZero(int i, ref StringBuilder sB)
        {
            if (i < 10)
                sB.Append('0');
        }
        
        public string ParseTimer(Incendent incendent)
        {
            return ParseTimer(incendent, out var time);
        }
        
        /// <summary>
        /// Formats the remaining quest time. With days: days padded to three digits, then hours, so
        /// 1 d 3 h reads 001:03. With hours but no days: hours and minutes, so 3725 s reads 01:02.
        /// Otherwise minutes and seconds, so 125 s reads 02:05. Without a Timer the result is empty
        /// and zero.
        /// </summary>
        public string ParseTimer(Incendent incendent, out float timeRes)
        {
            if (incendent.Properties.Timer == null)
            {
                timeRes = 0f;
                return String.Empty;
            }
            timeRes = _timerChecker.LeftTime(incendent.Properties.Timer.TimerGuid, incendent.Properties.Timer.Timer);
            var time = TimeSpan.FromSeconds(timeRes);
            var sB = new StringBuilder();
            if (time.Days > 0)
            {
                // The two calls give three-digit days: 5 becomes 005 and 12 becomes 012.
                TimerAddZero(time.Days / 10, ref sB);
                TimerAddZero(time.Days, ref sB);
                sB.Append(time.Days);
                sB.Append(":");
            }

            if (time.Days > 0 || time.Hours > 0)
            {
                TimerAddZero(time.Hours, ref sB);
                sB.Append(time.Hours);
                if (time.Days <= 0)
                    sB.Append(":");
            }

            if (time.Days <= 0)
            {
                TimerAddZero(time.Minutes, ref sB);
                sB.Append(time.Minutes);
                // Minutes are followed by a colon only when seconds come next.
                if (time.Hours <= 0)
                    sB.Append(":");
            }

            if (time.Days <= 0 && time.Hours <= 0)
            {
                TimerAddZero(time.Seconds, ref sB);
                sB.Append(time.Seconds);
            }
            
            return sB.ToString();
        }

        /// <summary>
        /// Walks Started from the end because FailIncendent(i) removes at i.
        /// </summary>
        void CheckTimer()
        {
            for (var i = ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].Count - 1;
                i > -1;
                i--)
            {
                if (CheckFailTimer(ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot][i]))
                {
                    // An expired quest that has a Timer Cost is left running, so AddTime can still
                    // extend it; the others fail.
                    if (ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot][i].Properties.Timer.Cost == null)
                        FailIncendent(i);
                }
            }
        }

        /// <summary>
        /// Buys more time: charges Timer.Cost, resets Timer to Count, scales Cost by Ratio and
        /// replaces the timer. SetTimer also restamps StartTime, so since-start counting restarts
        /// from now.
        /// </summary>
        public void AddTime(Incendent incendent)
        {
            if (incendent.Properties.Timer.Cost == null) return;
            // Prefers the stored record in Completed, then in Started, matched by name.
            if (ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].ToList().Contains(incendent, new IncendentNameComparer()))
            {
                incendent = ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].ToList().Find(x => x.Name == incendent.Name);
            }
            else if (ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].ToList().Contains(incendent, new IncendentNameComparer()))
            {
                incendent = ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].ToList().Find(x => x.Name == incendent.Name);
            }
            switch (incendent.Properties.Timer.Currency)
            {
                case Currency.GOLD:
                    if (Balance.golds < incendent.Properties.Timer.Cost.Value)
                    {
                        _goToShop.PanelShow(Currency.GOLD);
                        _questInfoPanel.Hide();
                        _panelQuest.Hide();
                        return;
                    }
                    Balance.golds -= incendent.Properties.Timer.Cost.Value;
                    break;
                case Currency.CRYSTAL_EGG:
                    if (Balance.crystalEgg < incendent.Properties.Timer.Cost.Value)
                    {
                        _goToShop.PanelShow(Currency.CRYSTAL_EGG);
                        _questInfoPanel.Hide();
                        _panelQuest.Hide();
                        return;
                    }
                    Balance.crystalEgg -= incendent.Properties.Timer.Cost.Value;
                    break;
            }

            incendent.Properties.Timer.Timer = incendent.Properties.Timer.Count;
            incendent.Properties.Timer.Cost *= incendent.Properties.Timer.Ratio;
            // The old timer is removed before SetTimer issues a new GUID.
            _timerChecker.RemoveTimer(incendent.Properties.Timer.TimerGuid);
            SetTimer(incendent);
        }

        /// <summary>
        /// Walks Started from the end, since CompleteIncendent removes at i.
        /// </summary>
        void CheckCompletes()
        {
            for (var i = ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].Count - 1;
                i > -1;
                i--)
            {
                var inc = ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot][i];
                var complete = CheckIncendentComplete(_atomicChecker.Log.AtomicActionsSlot[SaveController.CurrentSlot], ref inc);
                // A Time action that finds a death since the start fails the quest during the
                // check, which takes it out of Started: index i no longer holds it.
                if (ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].ElementAtOrDefault(i) != inc)
                    continue;
                if (complete)
                {
                    CompleteIncendent(i);
                }
                else
                {
                    // Writes back the reference, which the ref call could have replaced.
                    ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot][i] = inc;
                }
            }
        }
        
        /// <summary>
        /// Runs only once TimerChecker has a start timer for the slot. It then defers the work:
        /// starts run about two frames later and completes about four frames later, so a quest
        /// started on this tick is checked for completion in the same tick.
        /// </summary>
        public void CheckIncendents()
        {
            if (!_timerChecker.CheckInitStartTimer(SaveController.CurrentSlot)) return;
            
            Observable.EveryUpdate()
                .SampleFrame(2)
                .First()
                .Subscribe(_ => CheckStarts())
                .AddTo(delayTimers);

            Observable.EveryUpdate()
                .SampleFrame(4)
                .First()
                .Subscribe(_ =>
                {
                    CheckCompletes();
                    // Disposes both frame subscriptions after the last one has fired.
                    delayTimers.Clear();
                }).AddTo(delayTimers);
        }

        public bool CheckIncendentComplete(List<AtomicAction> list, ref Incendent incendent)
        {
            return CheckAllConditions(list, ref incendent.Completes, ref incendent);
        }
        
        /// <summary>
        /// Maps a config action class, by name, to the atomic log type it counts; any other name,
        /// Time included, matches nothing.
        /// </summary>
        public bool CheckActionType(AtomicAction action, Type t)
        {
            switch (t.Name)
            {
                case "Get":
                    if (action is AtomicGet) return true;
                    break;
                case "Use":
                    if (action is AtomicUse) return true;
                    break;
                case "Destruction":
                    if (action is AtomicDestruction) return true;
                    break;
                case "Accustom":
                    if (action is AtomicAccustom) return true;
                    break;
                case "Spend":
                    if (action is AtomicSpend) return true;
                    break;
                case "Implement":
                    if (action is AtomicImplement) return true;
                    break;
                case "Resurrect":
                    if (action is AtomicResurrect) return true;
                    break;
                case "CallPet":
                    if (action is AtomicCallPet) return true;
                    break;
                case "ButtonAction":
                    if (action is AtomicButton) return true;
                    break;
            }
            return false;
        }

        /// <summary>
        /// Type test on the From entity; only Get, Spend and Use entries are examined.
        /// </summary>
        public bool CheckWhereFromActionEntityType<T>(AtomicAction action) where T : ActionEntityWhereFrom
        {
            if (AtomicActionCastHelper.Cast<AtomicGet>(action, out var get))
                if (get.From is T)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicSpend>(action, out var spend))
                if (spend.From is T)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicUse>(action, out var use))
                if (use.From is T)
                    return true;

            return false;
        }

        /// <summary>
        /// Type test on the With entity of Get, Destruction and Implement entries.
        /// </summary>
        public bool CheckWhereWithActionEntityType<T>(AtomicAction action) where T : ActionEntityWhereWith
        {
            if (AtomicActionCastHelper.Cast<AtomicGet>(action, out var get))
                if (get.With is T)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicDestruction>(action, out var destruction))
                if (destruction.With is T)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicImplement>(action, out var implement))
                if (implement.With is T)
                    return true;

            return false;
        }

        /// <summary>
        /// Nameless currency With entries match by Subtype on Get, Destruction and Implement
        /// entries.
        /// </summary>
        public bool CheckWhereWithCurrencyCategory(AtomicAction action, ActionEntityWhereWithCurrency currency)
        {
            if (AtomicActionCastHelper.Cast<AtomicGet>(action, out var get) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhereWithCurrency>(get.With, out var currencyToCheck))
                if (currencyToCheck.Subtype == currency.Subtype) return true;

            if (AtomicActionCastHelper.Cast<AtomicDestruction>(action, out var destruction) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhereWithCurrency>(destruction.With,
                    out var currencyToCheck2))
                if (currencyToCheck2.Subtype == currency.Subtype) return true;

            if (AtomicActionCastHelper.Cast<AtomicImplement>(action, out var implement) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhereWithCurrency>(implement.With,
                    out var currencyToCheck3))
                if (currencyToCheck3.Subtype == currency.Subtype) return true;
            
            return false;
        }

        /// <summary>
        /// Name match on the With entity; a null With never matches.
        /// </summary>
        public bool CheckWhereWithName(AtomicAction action, ActionEntityWhereWith with)
        {
            if (AtomicActionCastHelper.Cast<AtomicGet>(action, out var get))
                if (get.With != null)
                    if (get.With.Name == with.Name)
                        return true;

            if (AtomicActionCastHelper.Cast<AtomicDestruction>(action, out var destruction))
                if (destruction.With != null)
                    if (destruction.With.Name == with.Name)
                        return true;

            if (AtomicActionCastHelper.Cast<AtomicImplement>(action, out var implement))
                if (implement.With != null)
                    if (implement.With.Name == with.Name)
                        return true;

            return false;
        }

        /// <summary>
        /// All bounds are strict: with AX 0 and BX 10, an x of exactly 0 or 10 is outside. AY and
        /// BY bound the z coordinate, and null coordinates accept everything.
        /// </summary>
        public bool CheckCoordinates(RectCoords _coords, float x, float z)
        {
            if (_coords == null) return true;
            return x < _coords.BX && x > _coords.AX && z < _coords.BY && z > _coords.AY;
        }

        /// <summary>
        /// Name match on the From entity of Get, Spend and Use entries.
        /// </summary>
        public bool CheckWhereFromName(AtomicAction action, ActionEntityWhereFrom from)
        {
            if (AtomicActionCastHelper.Cast<AtomicGet>(action, out var get))
                if (get.From.Name == from.Name)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicSpend>(action, out var spend))
                if (spend.From.Name == from.Name)
                    return true;

            if (AtomicActionCastHelper.Cast<AtomicUse>(action, out var use))
                if (use.From.Name == from.Name)
                    return true;

            return false;
        }
        
        /// <summary>
        /// Reads a field named From by reflection and compares runtime type names, so a subclass
        /// does not match its base type; atomic types without a From field never match.
        /// </summary>
        public bool CheckWhereFromType(AtomicAction action, ActionEntityWhereFrom from)
        {
            var type = action.GetType();
            var fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            var fieldsFrom = fields.AsEnumerable().Where(q => q.Name == "From").ToList();

            if (fieldsFrom.Any())
            {
                var field = fieldsFrom.First();
                var loggedFrom = field.GetValue(action) as ActionEntityWhereFrom;
                if (loggedFrom.GetType().Name == from.GetType().Name) return true;
            }

            return false;
        }

        /// <summary>
        /// Currency category match by Subtype on the What of Get, Destruction, Drop, Spend and Use
        /// entries; other atomic types never match.
        /// </summary>
        public bool CheckWhatCurrencyCategory(AtomicAction action, ActionEntityWhatCurrency currency)
        {
            if (AtomicActionCastHelper.Cast<AtomicGet>(action, out var get) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhatCurrency>(get.What, out var currencyToCheck))
                if (currencyToCheck.Subtype == currency.Subtype) return true;

            if (AtomicActionCastHelper.Cast<AtomicDestruction>(action, out var destruction) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhatCurrency>(destruction.What, out var currencyToCheck2))
                if (currencyToCheck2.Subtype == currency.Subtype) return true;

            if (AtomicActionCastHelper.Cast<AtomicDrop>(action, out var drop) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhatCurrency>(drop.What, out var currencyToCheck3))
                if (currencyToCheck3.Subtype == currency.Subtype) return true;

            if (AtomicActionCastHelper.Cast<AtomicSpend>(action, out var spend) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhatCurrency>(spend.What, out var currencyToCheck4))
                if (currencyToCheck4.Subtype == currency.Subtype) return true;

            if (AtomicActionCastHelper.Cast<AtomicUse>(action, out var use) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhatCurrency>(use.What, out var currencyToCheck5))
                if (currencyToCheck5.Subtype == currency.Subtype) return true;
            
            return false;
        }

        /// <summary>
        /// Item category match by Subtype on the What of the same five atomic types.
        /// </summary>
        public bool CheckWhatItemCategory(AtomicAction action, ActionEntityWhatItem item)
        {
            if (AtomicActionCastHelper.Cast<AtomicGet>(action, out var get) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhatItem>(get.What, out var itemToCheck))
                if (itemToCheck.Subtype == item.Subtype) return true;

            if (AtomicActionCastHelper.Cast<AtomicDestruction>(action, out var destruction) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhatItem>(destruction.What, out var itemToCheck2))
                if (itemToCheck2.Subtype == item.Subtype) return true;

            if (AtomicActionCastHelper.Cast<AtomicDrop>(action, out var drop) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhatItem>(drop.What, out var itemToCheck3))
                if (itemToCheck3.Subtype == item.Subtype) return true;

            if (AtomicActionCastHelper.Cast<AtomicSpend>(action, out var spend) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhatItem>(spend.What, out var itemToCheck4))
                if (itemToCheck4.Subtype == item.Subtype) return true;

            if (AtomicActionCastHelper.Cast<AtomicUse>(action, out var use) &&
                ActionEntityWhatCastHelper.Cast<ActionEntityWhatItem>(use.What, out var itemToCheck5))
                if (itemToCheck5.Subtype == item.Subtype) return true;

            return false;
        }

        /// <summary>
        /// Gathers items, money and pets from every aftermath into one reward panel and marks the
        /// quest claimed. It then logs the claim and restarts repeatable quests.
        /// </summary>
        public void ClaimReward(Incendent incendent)
        {
            var items = new List<ShopTemplateActionsItems>();
            var money = new List<ShopTemplateActionsMoney>();
            var pet = new List<ShopTemplateActionsPet>();
            
            foreach (var a in incendent.Aftermaths)
            {
                items.AddRange(a.Items);
            }
            foreach (var a in incendent.Aftermaths)
            {
                money.AddRange(a.Money);
            }
            foreach (var a in incendent.Aftermaths)
            {
                pet.AddRange(a.Pet);
            }
            
            incendent.Quest.Claimed = true;
            
            // The From entity names this quest as the source of the reward.
            _rewardPanel.Show(items.ToArray(), money.ToArray(), pet.ToArray(), 0, new ActionEntityWhereFromIncendent() {Name = incendent.Name});
            
            WorldEvents.EventClaimQuest();
            
            // The claim is logged as an Implement entry whose What names this quest, so another
            // quest's Implement action listing this name counts it.
            var claimAction = new AtomicImplement
            {
                Time = MyNetworkTime.Instance.GetTimeUTC(),
                Position = new Coordinate
                {
                    X = SceneIsland.instance.player.position.x,
                    Z = SceneIsland.instance.player.position.z
                },
                What = new ActionEntityWhatIncendent() {Amount = 1f, Name = incendent.Name}
            };

            AtomicActionChecker.AddAction(claimAction);

            if (incendent.Properties != null && incendent.Properties.Repeats != null)
            {
                // A null repeat count restarts the quest after every claim.
                if (incendent.Properties.Repeats.Repeats == null)
                {
                    var stored = ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].ToList().Find(x => x.Name == incendent.Name);
                    if (stored != null)
                    {
                        ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].Remove(stored);
                        StartIncendent(stored);
                    }
                }
                else
                {
                    // Counted repeats: the claim uses one, and the quest restarts only while some
                    // remain. Example: 2 becomes 1 and restarts; 1 becomes 0 and stays completed.
                    if (incendent.Properties.Repeats.Repeats > 0)
                    {
                        incendent.Properties.Repeats.Repeats -= 1;
                    }
                    if (incendent.Properties.Repeats.Repeats > 0)
                    {
                        var stored = ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].ToList().Find(x => x.Name == incendent.Name);
                        if (stored != null)
                        {
                            ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].Remove(stored);
                            // StartIncendent reuses the stored record and resets its progress.
                            StartIncendent(stored);
                        }
                    }
                }
            }
        }

        public void ShowSelectedQuest(Incendent incendent)
        {
            _questInfoPanel.Show(incendent);
        }

        public void SaveIncendents()
        {
            var incendents = ParseObjects.instance.CurrentUserIncendents;
            ParseObjects.instance.CurrentUserIncendents = incendents;
        }
        
        /// <summary>
        /// Disposes the one-second tick on application quit.
        /// </summary>
        private void OnApplicationQuit()
        {
            SaveIncendents();
            _disposables.Clear();
        }

        /// <summary>
        /// Handles one scene unload: saves, disposes the tick and any pending delayed checks, then
        /// unsubscribes itself.
        /// </summary>
        private void ClearDisposables(Scene CurrentScene)
        {
            SaveIncendents();
            _disposables.Clear();
            delayTimers.Clear();
            SceneManager.sceneUnloaded -= ClearDisposables;
        }
    }
}
