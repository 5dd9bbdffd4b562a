/*
 * Shows one reward marker on the daily progress bar. It holds its award entry and the latest spin
 * count, and it shows one of three sprites: locked, ready to take or already taken. The taken flag
 * lives in player preferences under a key built from the currency and the entry's spin threshold,
 * so it survives restarts and is shared by any entries with the same threshold. Clicking the
 * marker opens the shared info panel for it.
 */
using Survival.Incendent;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Roulette
{
    public class PanelRouletteDayAward : MonoBehaviour
    {
        public PanelRouletteDayAwardInfo info;
        public Text textCount;
        public Image imgIcon;
        public Image imgShine;

        public Sprite spCantTake;
        public Sprite spCanTake;
        public Sprite spTaked;

        private Currency currency;

        [HideInInspector] public RouletteAwardsDaily day;

        [HideInInspector] public int count = 0;

        [HideInInspector]
        public bool isTaked
        {
            get { return PlayerPrefsX.GetBool($"RouletteCountDayisTaked{currency}{day.count}", false); }
            set
            {
                PlayerPrefsX.SetBool($"RouletteCountDayisTaked{currency}{day.count}", value);
                PlayerPrefs.Save();
            }
        }

        private int id;

        public void Set(Currency currency, RouletteAwardsDaily day, int id)
        {
            this.id = id;
            this.day = day;
            this.currency = currency;
            textCount.text = day.count.ToString();
        }

        public void UpdateCount(int count)
        {
            this.count = count;
            UpdateSprite();
        }

        public void UpdateSprite()
        {
            Sprite sp = null;
            // Reaching the threshold unlocks the reward, and only an unlocked reward that has not
            // been taken yet gets the shine.
            if (count >= day.count)
            {
                if (isTaked)
                {
                    imgShine.enabled = false;
                    sp = spTaked;
                }
                else
                {
                    imgShine.enabled = true;
                    sp = spCanTake;
                }
            }
            else
            {
                imgShine.enabled = false;
                sp = spCantTake;
            }

            imgIcon.sprite = sp;
        }

        public void ShowAwardInfo()
        {
            info.Show(this);
        }
    }
}
