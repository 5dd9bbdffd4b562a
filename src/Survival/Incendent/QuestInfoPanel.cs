/*
 * Fills and animates a detail panel for one quest: its icon, caption, a description whose markers
 * are filled from the quest's actions, a sorted list of condition rows, an overall progress bar,
 * up to six reward slots, and either a claim button or a countdown. Show stores the quest in
 * CurrentIncendent, calls UpdateInfo and UpdatePercentage, starts a one-second refresh, and slides
 * the panel in when it was inactive. The refresh and the claim click handler live in _disposables,
 * which Hide and each Show clear. Zenject calls Init to supply the checker, the quest list panel
 * and the timer checker that the refreshes read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;


namespace Survival.Incendent
{
    public class QuestInfoPanel : MonoBehaviour
    {
        public QuestConditionsScroll ConditonScroll;
        /// <summary>
        /// This is the quest on display, and every refresh method reads it, so Show must set it
        /// before UpdateInfo, UpdatePercentage or UpdateConditionScroll run.
        /// </summary>
        public Incendent CurrentIncendent;

        public Image QuestImage;
        public Text QuestCaptionText;
        public Text QuestDescriptionText;
        public Image ProgressBar;
        /// <summary>
        /// Paired by index with RewardCountText. UpdateInfo writes slots 0 to 5 of both, so each
        /// array needs at least six entries.
        /// </summary>
        public Image[] RewardImages;
        public Text[] RewardCountText;

        /// <summary>
        /// UpdatePercentage sets its State, when that is not null, from the time left on a running
        /// quest timer.
        /// </summary>
        public TimerAlarm Alarm;

        public GameObject ProgressContainer;
        public Button ClaimButton;

        public Text ProgressPercent;
        public Text TimerText;
        public GameObject TimerBack;
        public GameObject ActiveClaimText;
        public GameObject InActiveClaimText;

        public IncendentChecker IncendentChecker;
 
        private PanelQuest _panelQuest;
        
        /// <summary>
        /// Clear disposes the current subscriptions but keeps the container open for new ones,
        /// which lets the same instance serve every Show.
        /// </summary>
        private CompositeDisposable _disposables = new CompositeDisposable();
        
        private Survival.Timer.TimerChecker _timerChecker;

        /// <summary>
        /// Zenject method injection runs when the panel is injected, so the three services are in
        /// place before Show or the claim handler use them.
        /// </summary>
        [Inject]
        public void Init(IncendentChecker checker, PanelQuest panel, Survival.Timer.TimerChecker timerChecker)
        {
            IncendentChecker = checker;
            _panelQuest = panel;
            _timerChecker = timerChecker;
        }

        public Transform RewardContainer;
        public Transform GrayBack;
        public Transform RewardCaptionImage;
        public Transform CaptionContainer;
        public Survival.Quest.ChestGlow Glow;

        public AnimationCurve InCurve;

        public void Show(Incendent incendent)
        {
            ClickSound.instance.PlayClick5();
            // A Show while open drops the previous quest's refresh and claim handler first.
            _disposables.Clear();
            CurrentIncendent = incendent;
            UpdateInfo();
            UpdatePercentage();

            // The per-second refresh uses unscaled time so the countdown keeps running while
            // paused. Hide or the next Show clears it.
            Observable.Interval(TimeSpan.FromSeconds(1), Scheduler.MainThreadIgnoreTimeScale).Subscribe(x => { UpdatePercentage(); }).AddTo(_disposables);

            // The slide-in runs only when the panel was hidden; a Show on an open panel just swaps
            // the content.
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
                
                // This is how far the reward block, gray back and condition scroll start above
                // their resting place, and Screen.height / 5 is integer division. With the caption
                // at y 900, the rewards at y 500 and a 1000 pixel screen, offset is 900 - 500 -
                // 200 = 200.
                float offset = CaptionContainer.position.y - RewardContainer.position.y - Screen.height / 5;
                float bagPos = transform.position.x;

                // The panel starts one screen width to the right and slides back to bagPos.
                transform.position = new Vector3(transform.position.x + Screen.width, transform.position.y);
                // Each resting y is read before its element is pushed up by offset, so the tweens
                // below can bring it back.
                float reward = RewardContainer.position.y;
                RewardContainer.position = new Vector3(RewardContainer.position.x, RewardContainer.position.y + offset);
                float back = GrayBack.position.y;
                GrayBack.position = new Vector3(GrayBack.position.x, GrayBack.position.y + offset);
                float cond = ConditonScroll.transform.position.y;
                ConditonScroll.transform.position = new Vector3(ConditonScroll.transform.position.x, ConditonScroll.transform.position.y + offset);

                float caption = RewardCaptionImage.position.y;
                // SetParent keeps the world position, so the caption image stays in place under
                // CaptionContainer while the reward block is moved and animated.
                RewardCaptionImage.SetParent(CaptionContainer);
                
                Sequence sequence = DOTween.Sequence();

                // Append returns the sequence, so SetUpdate(true) applies to the whole sequence
                // and it plays even when the time scale is zero. The slide lasts 0.8 seconds.
                sequence.Append(transform.DOMoveX(bagPos, 0.8f, false).SetEase(InCurve)).SetUpdate(true);

                // The four 0.2 second drops start at 0.7 seconds and overlap the last 0.1 of the
                // slide, so the whole sequence ends at 0.9 seconds.
                sequence.Insert(0.7f,
                    RewardContainer.DOMoveY(reward, 0.2f, false).SetEase(Ease.OutCirc));
                
                sequence.Insert(0.7f,
                    GrayBack.DOMoveY(back, 0.2f, false).SetEase(Ease.OutCirc).OnComplete(() =>
                    {
                        // The caption image returns under RewardContainer once the gray back
                        // lands, at the same moment the other drops end.
                        RewardCaptionImage.SetParent(RewardContainer);
                    }));

                // The caption image ends offset below the y it had when the sequence was built.
                sequence.Insert(0.7f,
                    RewardCaptionImage.DOMoveY(caption - offset, 0.2f, false).SetEase(Ease.OutCirc));
                
                
                sequence.Insert(0.7f,
                    ConditonScroll.transform.DOMoveY(cond, 0.2f, false).SetEase(Ease.OutCirc));
            }

            // Opening the quest named quest_002 at the OpenQuest step moves the energy tutorial
            // forward.
            if (incendent.Name == "quest_002" && MyPlayer.instance.tutorial.EnergyQuestTutorialStep
                == Interface.Game.Tutorial.EnergyQuestTutorialStep.OpenQuest)
            {
                SceneTutorial.instance.tutorialController.NextStepEnergy();
            }
        }

        public void Hide()
        {
            // Closing at the CloseQuest step moves the apple tutorial forward before the panel
            // goes inactive.
            if (MyPlayer.instance.tutorial.AppleQuestTutorialStep 
                == Interface.Game.Tutorial.AppleQuestTutorialStep.CloseQuest)
            {
                SceneTutorial.instance.tutorialController.NextStepQuest();
            }
            
            gameObject.SetActive(false);
            _panelQuest.DeselectQuest();
            // This stops the one-second refresh and removes the claim handler, so a hidden panel
            // does no more updates.
            _disposables.Clear();
            
           
            ClickSound.instance.PlayClick1();
        }
        
        /// <summary>
        /// Each condition gets an equal share, split evenly over its actions. A checked action
        /// counts in full and the others count by their clamped entity percent. With two
        /// conditions, the first holding one checked action and the second one checked action and
        /// one at 40 percent, the sum is 0.5 + 0.25 + 0.25 × 0.4 = 0.85. Every part is clamped to
        /// 0..1, so the result cannot pass 1 beyond float rounding.
        /// </summary>
        private float ComputeCompletionPercentage()
        {
            var sum = 0f;

            var conditionAmount = 1f / (CurrentIncendent.Completes.Count);

            foreach (var condition in CurrentIncendent.Completes)
            {
                var actionAmount = conditionAmount / condition.Actions.Count;

                foreach (var action in condition.Actions)
                {
                    float actionPercent;

                    if (action.Check)
                        actionPercent = 1f;
                    else
                        actionPercent = Mathf.Clamp(IncendentChecker.PercentEntities(action, CurrentIncendent), 0, 1);

                    sum += actionPercent * actionAmount;
                }
            }

            return sum;
        }

        private const string WHAT_PLACER = "&what&";
        private const string FROM_PLACER = "&from&";
        private const string WITH_PLACER = "&wherewith&";
    
        /// <summary>
        /// Reads the localized description. Only when it holds one of the three markers does
        /// CheckSinglePlacer append text for every action of every condition into the three
        /// builders before they are substituted. Text with no markers is shown as is.
        /// </summary>
        private void CheckPlacers(string descriptionKey)
        {
            var rawText = Localization.GetText(descriptionKey);

            if (rawText.Contains(WHAT_PLACER) || rawText.Contains(FROM_PLACER) ||
                rawText.Contains(WITH_PLACER))
            {
                var whatString = new StringBuilder();
                var fromString = new StringBuilder();
                var withString = new StringBuilder();

                foreach (var condition in CurrentIncendent.Completes)
                {
                    foreach (var action in condition.Actions)
                    {
                        IncendentChecker.CheckSinglePlacer(action, whatString, fromString, withString);
                    }
                }

                // Replace runs once all conditions are collected, so every condition's text is used.
                rawText = rawText.Replace(WHAT_PLACER, whatString.ToString());
                rawText = rawText.Replace(FROM_PLACER, fromString.ToString());
                rawText = rawText.Replace(WITH_PLACER, withString.ToString());
            }


            QuestDescriptionText.text = rawText;
        }

        /// <summary>
        /// UpdateConditionScroll ignores the returned percent and uses only the raw amount reached,
        /// given through sum.
        /// </summary>
        private float ComputeActionPercentage(Action action, out float sum)
        {
            return IncendentChecker.PercentEntities(action, CurrentIncendent, out sum);
        }

        /// <summary>
        /// An explicit Icon wins. Otherwise reflection looks up a public instance field named Whats
        /// on the action's runtime type and uses the name of its first entry. An action with
        /// neither leaves ImagePath unset.
        /// </summary>
        private void SetImage<T>(T action, QuestConditionsScroll.ConditionModel newModel) where T : Action
        {
            if (action.Icon != null)
            {
                newModel.ImagePath = action.Icon;
            }
            else
            {
                var type = action.GetType();
                var fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);

                var fieldsWhats = fields.AsEnumerable().Where(q => q.Name == "Whats").ToList();

                if (fieldsWhats.Any())
                {
                    var whats = fieldsWhats.First().GetValue(action) as ActionEntityWhat[];
                    // An empty Whats array throws on whats[0].
                    if (whats != null) newModel.ImagePath = whats[0].Name;
                }
            }
        }

        /// <summary>
        /// Tries each concrete action type in turn through ActionCastHelper.Cast and passes every
        /// match to the checker's typed SkipAction. It then rebuilds the condition rows so the new
        /// state shows.
        /// </summary>
        public void SkipAction(ref Action act)
        {
            Get getSkip = null;
            if (ActionCastHelper.Cast(act, out getSkip))
            {
                IncendentChecker.SkipAction(ref getSkip, CurrentIncendent);
            }

            Time timeSkip = null;
            if (ActionCastHelper.Cast(act, out timeSkip))
            {
                IncendentChecker.SkipAction(ref timeSkip, CurrentIncendent);
            }

            Use useSkip = null;
            if (ActionCastHelper.Cast(act, out useSkip))
            {
                IncendentChecker.SkipAction(ref useSkip, CurrentIncendent);
            }

            Destruction destruction = null;
            if (ActionCastHelper.Cast(act, out destruction))
            {
                IncendentChecker.SkipAction(ref destruction, CurrentIncendent);
            }


            Accustom accustom = null;
            if (ActionCastHelper.Cast(act, out accustom))
            {
                IncendentChecker.SkipAction(ref accustom, CurrentIncendent);
            }

            Spend spend = null;
            if (ActionCastHelper.Cast(act, out spend))
            {
                IncendentChecker.SkipAction(ref spend, CurrentIncendent);
            }

            Implement implement = null;
            if (ActionCastHelper.Cast(act, out implement))
            {
                IncendentChecker.SkipAction(ref implement, CurrentIncendent);
            }

            Resurrect resurrect = null;
            if (ActionCastHelper.Cast(act, out resurrect))
            {
                IncendentChecker.SkipAction(ref resurrect, CurrentIncendent);
            }

            CallPet callPet = null;
            if (ActionCastHelper.Cast(act, out callPet))
            {
                IncendentChecker.SkipAction(ref callPet, CurrentIncendent);
            }

            UpdateConditionScroll();
        }

        public void UpdateConditionScroll()
        {
            // While the condition scroll is inactive this returns before any work, including
            // setting MApplication.fullMenu.
            if (!ConditonScroll.isActiveAndEnabled) return;

            MApplication.fullMenu = true;
            var conditons = new List<QuestConditionsScroll.ConditionModel>();

            var i = 0;

            var listedActions = new List<Action>();


            foreach (var cond in CurrentIncendent.Completes)
            {
                foreach (var act in cond.Actions)
                {
                    listedActions.Add(act);
                }
            }

            // All actions of all conditions go into one list sorted by ActionSorter, so Index
            // follows the sorted order, not the order of conditions.
            listedActions.Sort(new ActionSorter());

            foreach (var act in listedActions)
            {
                var newModel = new QuestConditionsScroll.ConditionModel();
                newModel.Index = i;

                SetImage(act, newModel);

                // Check takes priority, so a done action shows the check even when it also has a
                // skip cost. A cost is shown only for unfinished actions with a CurrencySkip.
                if (act.Check)
                {
                    newModel.CheckState = CheckConditionVisualState.Check;
                }
                else if (act.CurrencySkip != null)
                {
                    newModel.CheckState = CheckConditionVisualState.Cost;
                    newModel.Currency = act.CurrencySkip.Value;
                    newModel.Cost = (int) act.Cost;
                }
                else
                {
                    newModel.CheckState = CheckConditionVisualState.None;
                }

                newModel.Action = act;

                float sum;

                ComputeActionPercentage(act, out sum);

                // Shows the amount reached over the amount needed; for example, 3 of 5 gives
                // "3/5".
                newModel.ConditionCount = sum + "/" + act.Needed;
                newModel.MainText = act.Text;

                conditons.Add(newModel);

                i += 1;
            }

            ConditonScroll.UpdateQuests(conditons);
        }

        private void UpdatePercentage()
        {
            float percentage = ComputeCompletionPercentage();

            
            
            
            // A result of 1 or more means every action is done. The claim button is shown active,
            // the timer is hidden, and the value is pinned to 1 so the bar is full and reads 100%.
            if (percentage - 1f >= 0)
            {
                ClaimButton.transform.parent.gameObject.SetActive(true);
                ClaimButton.interactable = true;
                InActiveClaimText.SetActive(false);
                ActiveClaimText.SetActive(true);
                TimerBack.SetActive(false);
                
                percentage = 1f;
                
                ProgressBar.fillAmount = percentage;
                ProgressPercent.text = Mathf.RoundToInt(percentage * 100) + "%";

                // This runs every second, so on each tick the glow gets CompleteGlow or Stop
                // depending on completion.
                Glow.CompleteGlow();
            }
            else
            {
                Glow.Stop();
                
                ProgressContainer.SetActive(true);

              
                
                
                ProgressBar.fillAmount = percentage;
                ProgressPercent.text = Mathf.RoundToInt(percentage * 100) + "%";

                // CheckTimer yields a nullable bool. False means the timer still runs, so the
                // claim button is hidden and the countdown shown. True means time is up, and null
                // is handled like a quest without a timer; both show an inactive claim button.
                if (CurrentIncendent.Properties != null && CurrentIncendent.Properties.Timer != null)
                { 
                    var timeUp = _timerChecker.CheckTimer(CurrentIncendent.Properties.Timer.TimerGuid, CurrentIncendent.Properties.Timer.Timer);

                    if (timeUp != null)
                    {
                        if (!timeUp.Value)
                        {
                            ClaimButton.transform.parent.gameObject.SetActive(false);
                            TimerBack.SetActive(true);
                            
                            if (Alarm.State != null)
                            {
                                float timeLeft;

                                TimerText.text = IncendentChecker.ParseTimer(CurrentIncendent, out timeLeft);

                                // The critical limit is tested first. With CriticalTime 60 and
                                // AttentionTime 300, a timeLeft of 30 gives the critical state,
                                // 120 gives Alarm and 400 gives Normal.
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
                            }
                            
                            
                        }
                        else
                        {
                            TimerBack.SetActive(false);
                            ClaimButton.transform.parent.gameObject.SetActive(true);
                            ClaimButton.interactable = false;
                            InActiveClaimText.SetActive(true);
                            ActiveClaimText.SetActive(false);
                            

                        }
                    }
                    else
                    {
                        TimerBack.SetActive(false);
                        ClaimButton.transform.parent.gameObject.SetActive(true);
                        ClaimButton.interactable = false;
                        InActiveClaimText.SetActive(true);
                        ActiveClaimText.SetActive(false);

                        
                    }
                }
                else
                {
                    TimerBack.SetActive(false);
                    ClaimButton.transform.parent.gameObject.SetActive(true);
                    ClaimButton.interactable = false;
                    InActiveClaimText.SetActive(true);
                    ActiveClaimText.SetActive(false);

                }
            }
        }

        public void UpdateInfo()
        {
            // SampleFrame(5) emits once per five frames and First takes only the first emission,
            // so the condition rows are built once, about five frames after UpdateInfo.
            Observable.First(Observable.EveryUpdate().SampleFrame(5)).Subscribe(x =>
                {
                    UpdateConditionScroll();
                });

            QuestImage.sprite = MyLoad.sprite("icon/" + CurrentIncendent.Quest.Properties.Icon);
            QuestCaptionText.text = Localization.GetText(CurrentIncendent.Name);
            CheckPlacers(CurrentIncendent.Quest.Properties.Description);

            // This handler is added on every UpdateInfo; it goes away when Hide or the next Show
            // clears _disposables.
            ClaimButton.onClick.AsObservable().Subscribe(x =>
            {
                // Claiming hides this panel and the quest list and closes its scroller before the
                // checker grants the reward.
                Hide();
                
                _panelQuest.Hide();
                _panelQuest.MenuQuestContainer.CloseScroller();
                
                IncendentChecker.ClaimReward(CurrentIncendent);

                if (MyPlayer.instance.tutorial.AppleQuestTutorialStep 
                    == Interface.Game.Tutorial.AppleQuestTutorialStep.ClaimReward)
                {
                    SceneTutorial.instance.tutorialController.NextStepQuest();
                }
            }).AddTo(_disposables);


            // Rewards are listed by kind across all aftermaths: every item first, then every money
            // reward, then every pet.
            var rewardActions = new List<ShopTemplateAction>();

            foreach (var aftermath in CurrentIncendent.Aftermaths)
            {
                foreach (var reward in aftermath.Items)
                {
                    rewardActions.Add(reward);
                }
            }

            foreach (var aftermath in CurrentIncendent.Aftermaths)
            {
                foreach (var reward in aftermath.Money)
                {
                    rewardActions.Add(reward);
                }
            }
            
            foreach (var aftermath in CurrentIncendent.Aftermaths)
            {
                foreach (var reward in aftermath.Pet)
                {
                    rewardActions.Add(reward);
                }
            }

            // There are six fixed slots. The first rewardActions.Count slots show an icon and
            // count on an opaque background. The rest hide the icon, make the background fully
            // transparent and clear the count. Rewards past the sixth are not shown.
            for (var i = 0; i < 6; i++)
            {
                if (i < rewardActions.Count)
                {
                    RewardImages[i].transform.parent.GetComponent<UnityEngine.UI.Image>().color =
                        new Color(1, 1, 1, 1);


                    RewardImages[i].gameObject.SetActive(true);
                    RewardImages[i].sprite = MyLoad.sprite("icon/" + rewardActions[i].name);

                    // Items and money show their amount; a pet always shows 1.
                    var item = rewardActions[i] as ShopTemplateActionsItems;

                    if (item != null)
                    {
                        RewardCountText[i].text = item.amount.ToString();
                    }

                    var money = rewardActions[i] as ShopTemplateActionsMoney;

                    if (money != null)
                    {
                        RewardCountText[i].text = money.amount.ToString();
                    }
                    
                    var pet = rewardActions[i] as ShopTemplateActionsPet;

                    if (pet != null)
                    {
                        RewardCountText[i].text = "1";
                    }
                }
                else
                {
                    RewardImages[i].gameObject.SetActive(false);
                    RewardImages[i].transform.parent.GetComponent<UnityEngine.UI.Image>().color =
                        new Color(1, 1, 1, 0);

                    RewardCountText[i].text = String.Empty;
                }
            }
        }
    }
}
