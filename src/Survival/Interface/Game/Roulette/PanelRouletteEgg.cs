/*
 * Drives one egg roulette, with gold or crystal eggs chosen by the currency field. On enable it
 * initialises once from the parsed roulette table, listens for balance updates and refreshes the
 * daily progress bar, starting a new day's count when the stored deadline has passed. A spin
 * checks the balance, logs spend and use actions, raises the stored spin count, deducts the cost
 * and rolls the awards. It then passes the awards through the essence bonus check, plays the crash
 * animation and shows the reward panel after it. Take grants the rolled awards to the player and
 * logs a get action for each item and currency.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Survival.Incendent;
using Survival.Interface.Game.Offer;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Roulette
{
    public class PanelRouletteEgg : MonoBehaviour
    {
        /// <summary>
        /// Length of one daily window in seconds: 24 * 60 * 60 = 86400.
        /// </summary>
        private const int ROULETTE_DAY = 24 * 60 * 60;

        private const int COUNT_1 = 1;
        private const int COUNT_2 = 10;
        private const float ANIM_TIME = 3;

        public Currency currency;

        public PanelRoulette panelRoulette;

        public PanelRouletteDay dayAward;
        public PanelRouletteTake panelTake;

        public PanelRouletteEggInfo eggInfo;

        public Text textGoldCost1;
        public Text textGoldCost10;

        /// <summary>
        /// Spins made in the current daily window, stored per currency in player preferences and
        /// saved on every write.
        /// </summary>
        private int count
        {
            get { return PlayerPrefs.GetInt("RouletteCount" + currency, 0); }
            set
            {
                PlayerPrefs.SetInt("RouletteCount" + currency, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Time in seconds when the current daily window ends, stored per currency. It stays zero
        /// until the first window starts, so the first check resets at once.
        /// </summary>
        private long rouletteTime
        {
            get { return PlayerPrefsX.GetLong("NextRouletteTime" + currency, 0); }
            set
            {
                PlayerPrefsX.SetLong("NextRouletteTime" + currency, value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Listed in the component's context menu in the Unity editor; setting the deadline to zero
        /// makes the next check start a new window straight away.
        /// </summary>
        [ContextMenu("Reset Roulette Time")]
        public void ResetRouletteTime()
        {
            rouletteTime = 0;
            UpdateRouletteTime();
        }

        private Animator anim;
        private bool isInit = false;
        private int maxCount = 0;
        private RouletteAwardsTemplate award;
        private RouletteAwards crashAwards;

        /// <summary>
        /// Runs once per component, and later enables skip it. The award table, its daily maximum
        /// and the cost labels are read here, so dayAward.Set receives them before any call to
        /// UpdateData.
        /// </summary>
        private void Init()
        {
            if (isInit)
                return;
            isInit = true;
            anim = GetComponent<Animator>();
            award = ParseObjects.instance.roulette.GetAwardType(currency);
            maxCount = award.GetDaylyCountMax();
            textGoldCost1.text = award.cost1.ToString();
            textGoldCost10.text = award.cost10.ToString();
            if (dayAward != null)
            {
                dayAward.Set(currency, award, maxCount);
            }
        }

        private void UpdateRouletteTime()
        {
            long now = BelnoFen.Utility.MyUtils.getTimeSec();
            // The window is rolling rather than tied to midnight. After expiry the count resets
            // and a new 86400-second window starts from now, so a check at second 1000 sets the
            // next deadline to 87400. Taken flags are cleared so the day's rewards can be claimed
            // again.
            if (now >= rouletteTime)
            {
                count = 0;
                rouletteTime = now + ROULETTE_DAY;
                dayAward.ResetIsTake();
                dayAward.UpdateData(count);
            }
        }

        private void OnEnable()
        {
            // Init must come first because UpdateData and the spin buttons rely on the award table
            // and maxCount that it loads.
            Init();
            Events.instance.AddListener<EventUpdateBalance>(UpdateBalanceListener);
            if (dayAward != null)
            {
                // Progress is drawn with the stored count before the window is checked, and the
                // check redraws it with zero if the day has expired.
                dayAward.UpdateData(count);
                UpdateRouletteTime();
            }
        }

        private void OnDisable()
        {
            // Removing the listener here pairs with the add in OnEnable, so a disabled panel
            // receives no balance updates.
            Events.instance.RemoveListener<EventUpdateBalance>(UpdateBalanceListener);
        }

        private void UpdateBalanceListener(EventUpdateBalance arg)
        {
            if (dayAward != null)
            {
                dayAward.UpdateData(count);
            }
        }

        public void BtnCrash1Egg()
        {
            // If the balance is too low, the player is sent to the shop for this currency instead
            // of spinning.
            if (Balance.Get(currency) < award.cost1)
            {
                panelRoulette.BtnOpenShop(currency);
                return;
            }
            
            // Register spending action in Actions.
            AtomicSpend spendAction = new AtomicSpend
            {
                Position = new Coordinate
                {
                    X = SceneIsland.instance.player.position.x,
                    Z = SceneIsland.instance.player.position.z
                },
                Time = MyNetworkTime.Instance.GetTimeUTC()
            };

            AtomicImplement rouletteGetAction = new AtomicImplement
            {
                Time = MyNetworkTime.Instance.GetTimeUTC(),
                Position = new Coordinate
                {
                    X = SceneIsland.instance.player.position.x,
                    Z = SceneIsland.instance.player.position.z
                }
            };
            
            // Only the crystal and gold eggs set the source and payload of both actions; for any
            // other currency they stay unset.
            if (currency == Currency.CRYSTAL_EGG)
            {
                spendAction.From = new ActionEntityWhereFromCrystalGacha();
                spendAction.What = new ActionEntityWhatCrystalGacha
                {
                    Amount = 1, // Spend amount
                }; 
                rouletteGetAction.What = new ActionEntityWhatCrystalGacha
                {
                    Amount = 1, // Registration for using the roullete.
                }; 
            }
            else if (currency == Currency.GOLD)
            {
                spendAction.From = new ActionEntityWhereFromGoldGacha();
                spendAction.What = new ActionEntityWhatGoldGacha
                {
                    Amount = 1, // Spend amount
                }; 
                rouletteGetAction.What = new ActionEntityWhatGoldGacha
                {
                    Amount = 1, // Registration for using the roullete
                };
            }
        
            AtomicActionChecker.AddAction(rouletteGetAction);
            AtomicActionChecker.AddAction(spendAction);
            
            // A single spin adds 1 to the daily count and the ten-egg spin adds 10, so ten single
            // spins and one ten-egg spin move the bar by the same amount.
            count += COUNT_1;
            Balance.Add(currency, -award.cost1);
            // The rolled awards are kept in crashAwards until Take grants them, and a new spin
            // replaces them.
            crashAwards = award.GetAwards(COUNT_1);

            // Gold is the default source, so only the crystal egg changes it.
            EssenceSourceEnum sourceEnum = EssenceSourceEnum.gold_gacha;
            if (currency == Currency.CRYSTAL_EGG)
                sourceEnum = EssenceSourceEnum.crystal_gacha;
            else if (currency == global::Currency.GOLD)
                sourceEnum = EssenceSourceEnum.gold_gacha;

            // The bonus check receives the rolled items and moneys and returns the shop template
            // whose items, money and pet the reward panel shows.
            ShopTemplate shopToShow =
                EssencesBonusManager.Instance.CheckForBonus(crashAwards.items.ToArray(), crashAwards.moneys.ToArray(),
                    null, sourceEnum);

            anim.Play("Crash");
            StartCoroutine(WaitAndShow(shopToShow));
            // The spin buttons stay disabled until WaitAndShow finishes, so no second spin can
            // start during the animation.
            panelRoulette.SetBtnActive(false);
            MenuSound.instance.BackgroundPlay();
            Analytics.SpinRoulette(currency, COUNT_1);
            Analytics.RouletteAwards(currency, crashAwards);
        }

        /// <summary>
        /// Same flow as BtnCrash1Egg but for ten eggs at the cost10 price, with 10 in both logged
        /// actions.
        /// </summary>
        public void BtnCrash10Egg()
        {
            if (Balance.Get(currency) < award.cost10)
            {
                panelRoulette.BtnOpenShop(currency);
                return;
            }

            // Register spending action in Actions.
            AtomicSpend spendAction = new AtomicSpend
            {
                Position = new Coordinate
                {
                    X = SceneIsland.instance.player.position.x,
                    Z = SceneIsland.instance.player.position.z
                },
                Time = MyNetworkTime.Instance.GetTimeUTC()
            };
            
            AtomicImplement rouletteGetAction = new AtomicImplement
            {
                Time = MyNetworkTime.Instance.GetTimeUTC(),
                Position = new Coordinate
                {
                    X = SceneIsland.instance.player.position.x,
                    Z = SceneIsland.instance.player.position.z
                }
            };
            
            if (currency == Currency.CRYSTAL_EGG)
            {
                spendAction.From = new ActionEntityWhereFromCrystalGacha();
                spendAction.What = new ActionEntityWhatCrystalGacha
                {
                    Amount = 10, // Spend amount
                }; 
                rouletteGetAction.What = new ActionEntityWhatCrystalGacha
                {
                    Amount = 10, // Registration for using the roullete.
                }; 
            }
            else if (currency == Currency.GOLD)
            {
                spendAction.From = new ActionEntityWhereFromGoldGacha();
                spendAction.What = new ActionEntityWhatGoldGacha
                {
                    Amount = 10, // Spend amount
                }; 
                rouletteGetAction.What = new ActionEntityWhatGoldGacha
                {
                    Amount = 10, // Registration for using the roullete
                };
            }
            
            AtomicActionChecker.AddAction(spendAction);
            AtomicActionChecker.AddAction(rouletteGetAction);
            
            count += COUNT_2;
            Balance.Add(currency, -award.cost10);
            crashAwards = award.GetAwards(COUNT_2);

            EssenceSourceEnum sourceEnum = EssenceSourceEnum.gold_gacha;
            if (currency == Currency.CRYSTAL_EGG)
                sourceEnum = EssenceSourceEnum.crystal_gacha;
            else if (currency == global::Currency.GOLD)
                sourceEnum = EssenceSourceEnum.gold_gacha;

            ShopTemplate shopToShow =
                EssencesBonusManager.Instance.CheckForBonus(crashAwards.items.ToArray(), crashAwards.moneys.ToArray(),
                    null, sourceEnum);
            
            anim.Play("Crash");
            StartCoroutine(WaitAndShow(shopToShow));
            panelRoulette.SetBtnActive(false);
            MenuSound.instance.BackgroundPlay();
            Analytics.SpinRoulette(currency, COUNT_2);
            Analytics.RouletteAwards(currency, crashAwards);
        }

        IEnumerator WaitAndShow(ShopTemplate shopToShow)
        {
            // A real-time wait keeps running while PanelRoulette.Show holds the time scale at
            // zero, where a scaled wait would not finish.
            yield return new WaitForSecondsRealtime(ANIM_TIME);
            // The reward panel is shown only for crystal and gold eggs, each with its own source.
            if (currency == Currency.CRYSTAL_EGG)
                RewardPanel.Instance.Show(shopToShow.items, shopToShow.money, shopToShow.pet, currency, new ActionEntityWhereFromCrystalGacha());
            else if (currency == global::Currency.GOLD)
                RewardPanel.Instance.Show(shopToShow.items, shopToShow.money, shopToShow.pet, currency, new ActionEntityWhereFromGoldGacha());
            panelRoulette.SetBtnActive(true);
            anim.Play("Idle");
        }

        /// <summary>
        /// Grants the awards from the last spin to the player through AddItem, and logs each item
        /// and each currency as a get action with the egg's source.
        /// </summary>
        public void Take()
        {
            anim.Play("Idle");
            MenuSound.instance.BackgroundStop();
            MyPlayer.instance.AddItem(crashAwards, false);
            
            // Register receipt of item actions and currency using actions.
            foreach (var item in crashAwards.items)
            {
                AtomicGet itemGetAction = new AtomicGet
                {
                    Position = new Coordinate
                    {
                        X = SceneIsland.instance.player.position.x,
                        Z = SceneIsland.instance.player.position.z
                    },
                    Time = MyNetworkTime.Instance.GetTimeUTC(),
                    What = new ActionEntityWhatItem
                    {
                        Name = item.name, // System name
                        Subtype = item.itemInfo.type, // Type
                        Amount = item.amount, // Amount to add
                    }    
                };
                if (currency == Currency.CRYSTAL_EGG)
                {
                    itemGetAction.From = new ActionEntityWhereFromCrystalGacha();
                }
                else if (currency == Currency.GOLD)
                {
                    itemGetAction.From = new ActionEntityWhereFromGoldGacha();
                }
                AtomicActionChecker.AddAction(itemGetAction);
            }
            
            foreach (var money in crashAwards.moneys)
            {
                AtomicGet moneyGetAction = new AtomicGet
                {
                    Position = new Coordinate
                    {
                        X = SceneIsland.instance.player.position.x,
                        Z = SceneIsland.instance.player.position.z
                    },
                    Time = MyNetworkTime.Instance.GetTimeUTC(),
                    What = new ActionEntityWhatCurrency
                    {
                        Name = money.name, // Name of currency
                        Amount = money.amount, // Amount to add
                    }
                };
                if (currency == Currency.CRYSTAL_EGG)
                {
                    moneyGetAction.From = new ActionEntityWhereFromCrystalGacha();
                }
                else if (currency == Currency.GOLD)
                {
                    moneyGetAction.From = new ActionEntityWhereFromGoldGacha();
                }
                AtomicActionChecker.AddAction(moneyGetAction);
            }
            // Turning the spin buttons back on here lets the player spin again after taking the
            // awards.
            panelRoulette.SetBtnActive(true);
        }

        public void ShowEggInfo()
        {
            eggInfo.Show(award);
        }

        public void StartCrackling()
        {
            MenuSound.instance.CracklingPlay();
        }

        private void AddCrashAwards()
        {
            MenuSound.instance.FanfaraStartPlay();
            // Opens the take panel with this roulette and the awards from the last spin.
            panelTake.Show(this, crashAwards);
        }
    }
}
