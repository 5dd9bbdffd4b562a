using System;
using System.Linq;
using Survival.Timer;

namespace Survival.Incendent
{
    /// <summary>
    /// Works out the badge of a quest tile from the quest's state in the current save slot.
    /// </summary>
    public static class QuestPresenter
    {
        public static QuestIndicatorState CheckIndicator(Incendent incendent, TimerChecker timerChecker)
        {
            var slot = SaveController.CurrentSlot;
            var user = ParseObjects.instance.CurrentUserIncendents;
            var comparer = new IncendentNameComparer();

            if (user.Started[slot].Contains(incendent, comparer))
            {
                var timer = incendent.Properties == null ? null : incendent.Properties.Timer;
                bool? timeUp = null;
                if (timer != null && Math.Abs(timer.Timer) >= Single.Epsilon)
                    timeUp = timerChecker.CheckTimer(timer.TimerGuid, timer.Timer);

                // Out of time but more time can be bought.
                if (timeUp == true && timer.Cost != null) return QuestIndicatorState.Question;
                if (!incendent.Quest.Looked) return QuestIndicatorState.Alert;
                if (timeUp == false) return QuestIndicatorState.Time;
                return QuestIndicatorState.None;
            }

            if (user.Completed[slot].Contains(incendent, comparer))
            {
                if (!incendent.Quest.Claimed) return QuestIndicatorState.Complete;
                if (CanBuyRepeat(incendent)) return QuestIndicatorState.Repeat;
            }

            return QuestIndicatorState.None;
        }

        /// <summary>
        /// A repeat has a price and purchases left (a null Count means no limit).
        /// </summary>
        public static bool CanBuyRepeat(Incendent incendent)
        {
            var repeats = incendent.Properties == null ? null : incendent.Properties.Repeats;
            return repeats != null && repeats.Cost != null && (repeats.Count == null || repeats.Count.Value >= 1);
        }
    }
}
