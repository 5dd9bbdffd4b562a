/*
 * Wires a quest row's reactive Name and Complete to its text and toggle. Flipping the toggle sets
 * Complete, whose subscriber mirrors the toggle and edits the current slot's quest lists through
 * SetComplete.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Incendent
{
    /// <summary>
    /// One quest row of the admin page: its name and a toggle that marks it completed (or not) in
    /// the current save slot.
    /// </summary>
    public class PanelAdminQuestPrefab : MonoBehaviour
    {
        public StringReactiveProperty Name;
        public BoolReactiveProperty Complete;
        public Incendent Incendent;
        public Text NameText;
        public Toggle CompleteToggle;

        void Awake()
        {
            Name = new StringReactiveProperty();
            Complete = new BoolReactiveProperty();
            Name.Subscribe(x => NameText.text = x);
            // A UniRx ReactiveProperty calls a new subscriber at once with its current value. So
            // at Awake this runs with false, and SetComplete returns because Incendent is still
            // null.
            Complete.Subscribe(x =>
            {
                CompleteToggle.isOn = x;
                SetComplete(x);
            });
            // A ReactiveProperty publishes only changed values, so the subscriber setting isOn
            // does not loop back through this listener.
            CompleteToggle.onValueChanged.AddListener(x => Complete.Value = x);
        }

        void SetComplete(bool complete)
        {
            if (Incendent == null) return;
            var slot = SaveController.CurrentSlot;
            var user = ParseObjects.instance.CurrentUserIncendents;
            // Quests are matched by Name, not by reference.
            var done = user.Completed[slot].Exists(x => x.Name == Incendent.Name);
            if (complete && !done)
            {
                // Completing moves the quest out of Started so it is not in both lists.
                // Un-completing only removes it from Completed and does not put it back in
                // Started.
                user.Started[slot].RemoveAll(x => x.Name == Incendent.Name);
                user.Completed[slot].Add(Incendent);
            }
            else if (!complete && done)
            {
                user.Completed[slot].RemoveAll(x => x.Name == Incendent.Name);
            }
        }
    }
}
