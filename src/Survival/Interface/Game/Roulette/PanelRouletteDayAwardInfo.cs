/*
 * Shows the contents of one daily reward marker as a list of rows and lets the player claim it.
 * Show sizes the list, fills the money rows first and the item rows after them, and hides rows
 * left over from earlier uses. GetChild creates rows only when they are needed and keeps them for
 * reuse. The take button claims the reward only when the spin count has reached the threshold and
 * the reward was not taken before; otherwise it just closes the panel.
 */
using System.Collections.Generic;
using System.Linq;
using Survival.Incendent;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Roulette
{
    public class PanelRouletteDayAwardInfo : MonoBehaviour
    {
        public RectTransform panelContentRectTransform;
        public RectTransform panelTemplateRectTransform;
        public Button btnTake;
        public Text textTake;
        private PanelRouletteDayAward dayAward;

        private const float TemplateHight = 60;
        private List<PanelRouletteDayAwardInfoTemplate> childObject = new List<PanelRouletteDayAwardInfoTemplate>();

        public void Show(PanelRouletteDayAward dayAward)
        {
            this.dayAward = dayAward;
            // This is the same condition BtnTakeClick checks, so the button label matches what a
            // click will do.
            if (dayAward.count >= dayAward.day.count && !dayAward.isTaked)
            {
                textTake.text = Localization.GetText("#Take");
            }
            else
            {
                textTake.text = Localization.GetText("#Ok");
            }

            gameObject.SetActive(true);
            int addItemCount = dayAward.day == null ? 0 : dayAward.day.add_item.Length;
            int addMoneyCount = dayAward.day == null ? 0 : dayAward.day.add_money.Length;
            // The content height is one fixed row height per reward, so two money entries and
            // three items give 60 * 5 = 300.
            panelContentRectTransform.sizeDelta = new Vector2(
                panelContentRectTransform.sizeDelta.x,
                TemplateHight * (addItemCount + addMoneyCount)
            );
            for (int i = 0; i < addMoneyCount; i++)
            {
                var child = GetChild(i);
                child.Set(dayAward.day.add_money[i]);
            }

            for (int i = 0; i < addItemCount; i++)
            {
                // Item rows are offset by the money count so both kinds share one row list without
                // overlapping.
                var child = GetChild(i + addMoneyCount);
                child.Set(dayAward.day.add_item[i]);
            }

            // Rows left over from a larger reward shown earlier are hidden rather than destroyed.
            for(int i = addMoneyCount + addItemCount; i < childObject.Count; i++)
            {
                var child = GetChild(i);
                child.Hide();
            }
        }

        public void Hide()
        {
            for(int i= 0; i< childObject.Count; i++)
            {
                var child = GetChild(i);
                child.Hide();
            }
            gameObject.SetActive(false);
            // Hide has already cleared each row's icon, so the sprites those icons held can now be
            // released if nothing else refers to them.
            Resources.UnloadUnusedAssets();
        }

        public void BtnTakeClick()
        {
            if (dayAward.count >= dayAward.day.count && !dayAward.isTaked)
            {
                // The taken flag is set before any reward is granted, and its setter saves it to
                // player preferences at once.
                dayAward.isTaked = true;
                
                // Items go to the player directly, and each item and each currency is also
                // recorded as its own get action from the daily roulette reward source.
                MyPlayer.instance.AddItem(dayAward.day.add_item, false);
                foreach (var dayAdd_item in dayAward.day.add_item)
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
                            Name = dayAdd_item.name, // System name
                            Subtype = dayAdd_item.itemInfo.type, // Type
                            Amount = dayAdd_item.amount, // Amount to add
                        }, 
                        From = new ActionEntityWhereFromDailyReward
                        {
                            Name = "RouletteDailyReward",
                        }
                    };
                    AtomicActionChecker.AddAction(itemGetAction);
                }
                
                foreach (var dayAdd_money in dayAward.day.add_money)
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
                            Name = dayAdd_money.name, // Name of currency
                            Amount = dayAdd_money.amount, // Amount to add
                        },
                        From = new ActionEntityWhereFromDailyReward
                        {
                            Name = "RouletteDailyReward",
                        }
                    };
                    AtomicActionChecker.AddAction(moneyGetAction);
                }
                
                // Currency is added to the balance only after the actions are logged, and the
                // marker is then redrawn so it shows the taken sprite.
                Balance.Add(dayAward.day.add_money);
                dayAward.UpdateSprite();
                
                // A single implement action with amount 1 records the claim itself, separate from
                // the individual get actions above.
                AtomicImplement dailyRewardGetAction = new AtomicImplement
                {
                    Position = new Coordinate
                    {
                        X = SceneIsland.instance.player.position.x,
                        Z = SceneIsland.instance.player.position.z
                    },
                    Time = MyNetworkTime.Instance.GetTimeUTC(),
                    What = new ActionEntityWhatDailyReward
                    {
                        Amount = 1,
                    } // Registration for completed daily awards.
                };
                AtomicActionChecker.AddAction(dailyRewardGetAction);

                Hide();
            }
            else
            {
                Hide();
            }
        }

        private PanelRouletteDayAwardInfoTemplate GetChild(int i)
        {
            // Rows are created in index order up to i, so asking for index 5 on an empty list
            // creates six rows; each row is parented to the content panel with unit scale.
            while (i >= childObject.Count)
            {
                var child = Instantiate(panelTemplateRectTransform.gameObject);
                RectTransform dayAwardTransform = child.GetComponent<RectTransform>();
                child.SetActive(true);
                child.name = "Item_" + i;
                dayAwardTransform.SetParent(panelContentRectTransform);
                child.transform.localScale = Vector3.one;
                var dayAward = child.GetComponent<PanelRouletteDayAwardInfoTemplate>();
                childObject.Add(dayAward);
            }

            return childObject[i];
        }
    }
}
