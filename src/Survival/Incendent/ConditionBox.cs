/*
 * Binds a row of reactive properties to its widgets. Setting any of them redraws its part, and
 * most of them also call ShowState, so the check mark, the price button and its label follow the
 * current state. The price is worked out at draw time. A tap on the price hands the row's action
 * to the quest panel to pay for it.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Incendent
{
    /// <summary>
    /// One row of the open quest's condition list: icon, text, progress, and a check mark or the
    /// price of skipping the action (a tap on the price pays it).
    /// </summary>
    public class ConditionBox : MonoBehaviour
    {
        public ReactiveProperty<Currency> Currency;
        public StringReactiveProperty ImagePath;
        public StringReactiveProperty ConditionCount;
        public StringReactiveProperty MainText;
        public IntReactiveProperty Cost;
        public ReactiveProperty<CheckConditionVisualState> CheckState;
        public int Index;
        public QuestConditionsScroll Scroll;
        public Action Action;

        public Image Icon;
        public Image CurrencyIcon;
        public Text MainTextLabel;
        public Text CountText;
        public Text CostText;
        public GameObject CheckMark;
        public Button CostButton;

        /// <summary>
        /// The properties are created here, so nothing may set them before Awake has run.
        /// </summary>
        void Awake()
        {
            Currency = new ReactiveProperty<Currency>();
            ImagePath = new StringReactiveProperty();
            ConditionCount = new StringReactiveProperty();
            MainText = new StringReactiveProperty();
            Cost = new IntReactiveProperty();
            CheckState = new ReactiveProperty<CheckConditionVisualState>();

            ImagePath.Subscribe(x => Icon.sprite = string.IsNullOrEmpty(x) ? null : MyLoad.sprite("icon/" + x));
            ConditionCount.Subscribe(x =>
            {
                CountText.text = x;
                ShowState();
            });
            MainText.Subscribe(x =>
            {
                MainTextLabel.text = string.IsNullOrEmpty(x) ? string.Empty : Localization.GetText(x);
                ShowState();
            });
            Cost.Subscribe(x => ShowState());
            CheckState.Subscribe(x => ShowState());
            CostButton.onClick.AddListener(Skip);
        }

        void ShowState()
        {
            CheckMark.SetActive(CheckState.Value == CheckConditionVisualState.Check);
            CostButton.gameObject.SetActive(CheckState.Value == CheckConditionVisualState.Cost);
            // Only the Cost state needs a price and an icon; in other states the label and icon
            // are left as they were.
            if (CheckState.Value != CheckConditionVisualState.Cost) return;
            CostText.text = Price().ToString();
            CurrencyIcon.sprite = MyLoad.sprite("icon/" + Currency.Value);
        }

        /// <summary>
        /// The price the skip will charge: the constant cost, or the cost of each unit still
        /// missing.
        /// </summary>
        int Price()
        {
            // Constant pricing, or a row not attached to a scroll, uses Cost exactly as it was
            // set.
            if (Action == null || Action.Switch == SkipSwitch.constant || Scroll == null) return Cost.Value;
            var panel = Scroll.QuestPanel;
            panel.IncendentChecker.PercentEntities(Action, panel.CurrentIncendent, out var sum);
            // Per-unit example: with Needed 10, a counted sum of 4 and Cost 2.5, the price is (10
            // - 4) * 2.5 = 15, and the int cast drops any fraction.
            return (int) ((Action.Needed - sum) * Action.Cost);
        }

        public void Skip()
        {
            // SkipAction takes its argument by ref, so a local copy is passed; whatever it writes
            // back stays in act, and Action keeps its value.
            var act = Action;
            Scroll.QuestPanel.SkipAction(ref act);
        }
    }
}
