using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Incendent
{
    /// <summary>
    /// Tints a countdown by how little time is left: normal, alarm, or critical.
    /// </summary>
    public class TimerAlarm : MonoBehaviour
    {
        public enum AlarmState
        {
            Normal,
            Alarm,
            FFFUUUUUUUU
        }

        public ReactiveProperty<AlarmState> State;
        public Graphic Target;

        void Awake()
        {
            State = new ReactiveProperty<AlarmState>();
            State.Subscribe(x =>
            {
                if (Target == null) return;
                Target.color = x == AlarmState.Normal ? Color.white : x == AlarmState.Alarm ? Color.yellow : Color.red;
            });
        }
    }
}
