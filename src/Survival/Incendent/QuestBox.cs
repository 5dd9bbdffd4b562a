/*
 * Drives one quest tile in a quest scroll. Awake creates the reactive properties and subscribes
 * them to the tile's images, texts and click triggers; Start then adds the tile to
 * Scroll.QuestBoxesList and starts listening to IndicatorState. Clicking any of the four triggers
 * runs Selection, which clears Selected on every registered tile and recomputes the indicator
 * through QuestPresenter.CheckIndicator. It then opens the repeat panel, opens the add-time panel
 * or makes this tile the selected quest. ProcessIndicators maps each indicator state to an icon or
 * to the alarm timer. Scroll and Incendent must be set before Start, since Start, Selection and
 * the timers all read them.
 */
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Core.PathCore;
using I2.Loc;
using io.fabel.search.requests;
using RotaryHeart.Lib.SerializableDictionary;
using Survival;
using Survival.Interface.Game.Tutorial;
using UniRx;
using UniRx.Diagnostics;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.Networking.Match;
using UnityEngine.Scripting;
using UnityEngine.UI;

namespace Survival.Incendent
{
    public class QuestBox : MonoBehaviour
    {
        /// <summary>
        /// Holds only the countdown interval started by the Time indicator state; it is cleared
        /// before each new countdown and in OnDestroy.
        /// </summary>
        CompositeDisposable _disposables = new CompositeDisposable();
        [HideInInspector] public StringReactiveProperty ImagePath;
        public Image QuestImage, QuestImageBack;
        /// <summary>
        /// Written into Scroll.QuestPanel.QuestIndex when this tile becomes the selected quest.
        /// </summary>
        public int Index;
        public Image Indicator, ProgressBar;
        [HideInInspector] public ReactiveProperty<QuestIndicatorState> IndicatorState;
        [HideInInspector] public QuestMainScroll Scroll;
        public BoolReactiveProperty Selected;
        [HideInInspector] public StringReactiveProperty Name;
        public Text QuestNameText;
        public Image QuestPlank;
        public Text TimerText;
        public FloatReactiveProperty Progress;
        [HideInInspector] public StringReactiveProperty[] RewardImagePaths;
        public GameObject ProgressContainer;
        public ObservablePointerClickTrigger ClaimButton;
        public ObservablePointerClickTrigger ImageClickTrigger;
        public ObservablePointerClickTrigger ProgressClickTrigger;
        public Text ProgressPercent;
        public TimerAlarm Alarm;
        public Incendent Incendent;
        public Image[] RewardImages;

        public Sprite SelectedSprite, NotSelectedSprite;
        public Sprite SelectedBack, NotSelectedBack;
        
        void Awake()
        {
            // Eight reward slots; RewardImages must hold at least eight images, because each
            // slot's subscription indexes RewardImages with the same number.
            RewardImagePaths = new StringReactiveProperty[8];
            Progress = new FloatReactiveProperty();
            Progress.Subscribe(x =>
            {
                // At x >= 1 the quest is finished, so the progress bar is swapped for the claim
                // button.
                if (x - 1 >= 0)
                {
                    ProgressContainer.SetActive(false);
                    ClaimButton.gameObject.SetActive(true);
                    return;
                }

                ProgressContainer.SetActive(true);
                ClaimButton.gameObject.SetActive(false);
                // Example: x = 0.456 fills the bar to 0.456 and shows 46%, since 45.6 rounds to
                // 46.
                ProgressBar.fillAmount = x;
                ProgressPercent.text = Mathf.RoundToInt(x * 100).ToString() + "%";
            });
            for (int i = 0; i < RewardImagePaths.Length; i++)
            {
                // Copied so each closure keeps its own slot number instead of sharing the loop
                // variable.
                int index = i;   
                RewardImagePaths[i] = new StringReactiveProperty();
                RewardImagePaths[i].Subscribe(x =>
                {
                    // An empty path hides the reward icon and makes its parent frame fully
                    // transparent; any other value shows the icon and loads it as a sprite under
                    // icon/.
                    if (x == string.Empty)
                    {
                        RewardImages[index].gameObject.SetActive(false);
                        RewardImages[index].transform.parent.GetComponent<Image>().color =
                            new Color(1f, 1f, 1f, 0f);
                    }
                    else
                    {
                        RewardImages[index].transform.parent.GetComponent<Image>().color =
                            new Color(1f, 1f, 1f, 1f);
                        RewardImages[index].gameObject.SetActive(true);
                        RewardImages[index].sprite = MyLoad.sprite($"icon/{x}");
                    }
                });

            }

            // All four click targets (the tile itself, the claim button, the image and the
            // progress area) lead to the same Selection call.
            GetComponent<ObservablePointerClickTrigger>().OnPointerClickAsObservable().Subscribe(x =>
            {
                Selection();
            });
            ClaimButton.OnPointerClickAsObservable().Subscribe(x =>
            {
                Selection();
            });
            ImageClickTrigger.OnPointerClickAsObservable().Subscribe(x =>
            {
                Selection();
            });
            ProgressClickTrigger.OnPointerClickAsObservable().Subscribe(x =>
            {
                Selection();
            });

            ImagePath.Subscribe(x =>
            {
                QuestImage.sprite = MyLoad.sprite($"icon/{x}");
            });       
            Name = new StringReactiveProperty();
            Name.Subscribe(x =>
            {
                // A null name leaves the previous text in place.
                if (x == null)
                    return;
                QuestNameText.text = x.GetText();
            });      
            Selected = new BoolReactiveProperty();
            // Swaps both the plank and the image backing between their selected and unselected
            // sprites.
            Selected.Subscribe(x =>
            {
                QuestPlank.sprite = x ? SelectedSprite : NotSelectedSprite;
                QuestImageBack.sprite = x ? SelectedBack : NotSelectedBack;
                            });
        }

        public void Selection()
        {
            // Deselects every registered tile, this one included, so at most the tile that reaches
            // the final branch below stays selected.
            foreach (var questBox in Scroll.QuestBoxesList)
            {
                questBox.Selected.Value = false;
            }

            var step = MyPlayer.instance.tutorial.AppleQuestTutorialStep;
            // Selecting any quest advances the tutorial when it is at either of these two steps.
            if (step == AppleQuestTutorialStep.SelectQuestInfo || step == AppleQuestTutorialStep.PressQuestIcon)
            {
                SceneTutorial.instance.tutorialController.NextStepQuest();
            }

            Incendent.Quest.Looked = true;
            // The forced notify re-runs ProcessIndicators even when the state is unchanged, so a
            // Time state restarts its countdown.
            IndicatorState.SetValueAndForceNotify(QuestPresenter.CheckIndicator(Incendent, Scroll.QuestPanel.TimerCheck));
            // Repeat and Question states open their own panels and leave no tile selected; any
            // other state makes this tile the current quest.
            if (IndicatorState.Value == QuestIndicatorState.Repeat)
            {
                Scroll.QuestPanel.RepeatPanel.Show(Incendent);
            }
            else
            if (IndicatorState.Value == QuestIndicatorState.Question)
            {
                Scroll.QuestPanel.AddTimePanel.Show(Incendent);
            }
            else
            {
                Selected.Value = true;
                Scroll.QuestPanel.QuestIndex.Value = Index;
            }
            // Runs after every branch, including the two panel branches.
            Scroll.QuestPanel.MenuQuestContainer.UpdateQuestScroll();
        }

        void Start()
        {
            // Registration here is what lets Selection on any tile clear this one; OnDestroy
            // undoes it.
            Scroll.QuestBoxesList.Add(this);
            if (IndicatorState == null)
                IndicatorState = new ReactiveProperty<QuestIndicatorState>();
            // Subscribing pushes the current value at once, so the indicator is drawn as soon as
            // the tile starts.
            IndicatorState.Subscribe(ProcessIndicators);
        }

        void ProcessIndicators(QuestIndicatorState x)
        {
            switch (x)
            {
                case QuestIndicatorState.Alert:
                    Indicator.sprite = MyLoad.sprite("icon/quest/indicators/indicator-attention");
                    Indicator.gameObject.SetActive(true);
                    Alarm.gameObject.SetActive(false);
                    break;
                case QuestIndicatorState.Time:
                    Indicator.gameObject.SetActive(false);
                    Alarm.gameObject.SetActive(true);
                    TimerText.text = Scroll.QuestPanel.IncendentChecker.ParseTimer(Incendent);
                    // Ticks every second in real time, unaffected by time scale; the subscription
                    // lives until the next Time state replaces it or OnDestroy, not until the state
                    // leaves Time.
                    _disposables.Clear();
                    // Each tick refreshes the timer text and picks the alarm level, checking
                    // CriticalTime before AttentionTime. With thresholds of, say, 60 and 300
                    // seconds, 30 seconds left gives the critical state, 120 gives Alarm and 400
                    // gives Normal.
                    Observable.Interval(TimeSpan.FromSeconds(1), Scheduler.MainThreadIgnoreTimeScale).Subscribe(y =>
                    {
                        float timeLeft;
                        TimerText.text = Scroll.QuestPanel.IncendentChecker.ParseTimer(Incendent, out timeLeft);
                        if (timeLeft < ParseObjects.instance.incendent.CriticalTime)
                        {
                            Alarm.State.Value = TimerAlarm.AlarmState.FFFUUUUUUUU;
                        }
                        else if (timeLeft < ParseObjects.instance.incendent.AttentionTime)
                        {
                            Alarm.State.Value = TimerAlarm.AlarmState.Alarm;
                        }
                        else
                        {
                            Alarm.State.Value = TimerAlarm.AlarmState.Normal;
                        }
                        // Once time runs out, the indicator is recomputed and force-notified,
                        // which switches the tile to whatever state the quest is now in.
                        if (timeLeft <= 0)
                        {
                            IndicatorState.SetValueAndForceNotify(QuestPresenter.CheckIndicator(Incendent, Scroll.QuestPanel.TimerCheck));
                        }
                    }).AddTo(_disposables);
                    break;
                case QuestIndicatorState.Complete:
                    // Reaching the Complete state marks the quest as seen, whether or not the
                    // player opened it.
                    Incendent.Quest.Looked = true;
                    Indicator.sprite = MyLoad.sprite("icon/quest/indicators/indicator-done");
                    Indicator.gameObject.SetActive(true);
                    Alarm.gameObject.SetActive(false);
                    break;
                case QuestIndicatorState.Question:
                    Indicator.sprite = MyLoad.sprite("icon/quest/indicators/indicator-question");
                    Indicator.gameObject.SetActive(true);
                    Alarm.gameObject.SetActive(false);
                    break;
                case QuestIndicatorState.Repeat:
                    Indicator.sprite = MyLoad.sprite("icon/quest/indicators/indicator-repeat");
                    Indicator.gameObject.SetActive(true);
                    Alarm.gameObject.SetActive(false);
                    break;
                case QuestIndicatorState.None:
                    Indicator.gameObject.SetActive(false);
                    Alarm.gameObject.SetActive(false);
                    break;
            }
        }

        void OnEnable()
        {   
            // After a three-tick delay the indicator is redrawn from a fresh CheckIndicator
            // result. ProcessIndicators is called directly here, so IndicatorState.Value keeps its
            // old value.
            Observable.Timer(TimeSpan.FromTicks(3), Scheduler.MainThreadIgnoreTimeScale).Subscribe(x =>
            {
                ProcessIndicators(QuestPresenter.CheckIndicator(Incendent, Scroll.QuestPanel.TimerCheck));
            });
        }

        void OnDisable()
        {
        }

        void OnDestroy()
        {
            // Removes the tile from the shared list so later Selection calls on other tiles no
            // longer touch it, and stops any running countdown.
            Scroll.QuestBoxesList.Remove(this);
            _disposables.Clear();
        }
    }
}
