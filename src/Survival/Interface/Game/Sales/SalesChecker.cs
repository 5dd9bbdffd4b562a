/*
 * Rotates timed automatic sales and reports whether one is active. Init takes the saved
 * CurrentUserSale and runs CheckSales once, then every 3 seconds. Each check either starts a
 * weighted-random sale after the downtime ends, or clears an expired sale and draws a new
 * downtime. The result goes into HasSales, whose subscriber shows the sales button with a sprite
 * for the sale's kind. GetCurrentCostAmount applies the active sale to a shop entry, and
 * SaveAllSales stores the state back in ParseObjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

namespace Survival.Interface.Game.Sales
{
    public class SalesChecker : MonoBehaviour
    {

        /// <summary>
        /// Created in Init, so it is null until Init has run.
        /// </summary>
        public BoolReactiveProperty HasSales;
        /// <summary>
        /// Set by SaleCatChoose during a check. Both the button sprite and SalesGroopChoose read
        /// it, so they reflect the latest check.
        /// </summary>
        private SaleType _saleType;
        public Button SalesButton;
        public Image SalesButtonImage;
        public Sprite ItemSale;
        public Sprite GoldSale;
        public Sprite EggSale;
        public SalesPanelAddon SalesAddon;

        private CompositeDisposable _disposables = new CompositeDisposable();
        [HideInInspector]
        public CurrentUserSale CurrentSale;

        public static SalesChecker Instance;

        /// <summary>
        /// Open interval: active only strictly between StartTime and StartTime + Duration seconds.
        /// A start of 12:00:00 with 600 seconds stops counting at exactly 12:10:00.
        /// </summary>
        private bool CheckTime(Sale sale)
        {
            var curTime = MyNetworkTime.Instance.GetTimeUTC();
            var start = sale.StartTime;
            var end = sale.StartTime.AddSeconds(sale.Duration);
            return curTime > start && curTime < end;
        }

        private void Start()
        {
            // ClearDisposables removes this handler, so only the first scene unload after Start
            // clears the subscriptions.
            SceneManager.sceneUnloaded += ClearDisposables;
        }

        public void SalesGroopChoose()
        {
            SceneOption.instance.panelOption.ShowGroup(OptionTabs.Shop);
            switch (_saleType)
            {
                case SaleType.Item:
                    SceneOption.instance.panelShop.SetSelectType(ShopItemType.ITEM);
                    break;
                case SaleType.Gold:
                    SceneOption.instance.panelShop.SetSelectType(ShopItemType.GOLD);
                    break;
                case SaleType.Egg:
                    SceneOption.instance.panelShop.SetSelectType(ShopItemType.EGG);
                    break;
            }
        }

        /// <summary>
        /// Builds running weight totals and picks the first one not below a random value in [0,
        /// totalWeight]. Weights 1 and 3 give totals [1, 4]: a value up to 1 picks the first sale,
        /// above 1 the second. An empty array makes wheights[0] throw.
        /// </summary>
        private void ChooseNewSale(Sale[] sales)
        {
            var totalWeight = 0f;
            var wheights = new List<float>();
            foreach (var sale in sales)
            {
                var newWheight = totalWeight + sale.Weight;
                wheights.Add(newWheight);
                totalWeight = newWheight;
            }
            var rnd = UnityEngine.Random.Range(0f, totalWeight);
            var choosenIndex = 0;
            while (rnd > wheights[choosenIndex])
            {
                choosenIndex++;
            }
            CurrentSale.ActiveSale = sales.ToList()[choosenIndex];
            // The new sale's window starts at the current network time, so CheckTime holds for its
            // full Duration.
            CurrentSale.ActiveSale.StartTime = MyNetworkTime.Instance.GetTimeUTC();

            GroupDiscountGoodSale groupDiscount;
            if (CastHelper.Cast(CurrentSale.ActiveSale, out groupDiscount))
            {
                CurrentSale.ActiveSale = groupDiscount;
                return;
            }
            GroupBonusGoodSale groupBonus;
            if (CastHelper.Cast(CurrentSale.ActiveSale, out groupBonus))
            {
                CurrentSale.ActiveSale = groupBonus;
                return;
            }
            CategoryBonusSale catBonus;
            if (CastHelper.Cast(CurrentSale.ActiveSale, out catBonus))
            {
                CurrentSale.ActiveSale = catBonus;
                return;
            }
            CategoryDiscountSale catDiscount;
            if (CastHelper.Cast(CurrentSale.ActiveSale, out catDiscount))
            {
                CurrentSale.ActiveSale = catDiscount;
                return;
            }
        }
        /// <summary>
        /// Returns true only when the active sale covers this entry: group sales match by shop
        /// name, category sales by category. Otherwise newCost is the base cost cast to int and
        /// addAmount is 0. Only the kind the active sale matches is checked. Needs CurrentSale set
        /// by Init.
        /// </summary>
        public bool GetCurrentCostAmount(ShopTemplate shopItem, out int newCost, out int addAmount)
        {
            GroupDiscountGoodSale groupDiscount;
            GroupBonusGoodSale groupBonus;
            CategoryBonusSale catBonus;
            CategoryDiscountSale catDiscount;
            var isActiveSale = false;
            newCost = (int)shopItem.cost;
            addAmount = 0;
            if (CastHelper.Cast(CurrentSale.ActiveSale, out groupDiscount))
            {
                // Find returns null when the group lists no entry with this name, leaving the
                // defaults.
                var saleGoodSaleName = groupDiscount.SaleGoods.ToList().Find(x => x.ShopName == shopItem.name);
                if (saleGoodSaleName != null)
                {
                    newCost = (int)saleGoodSaleName.ShopNewCost;
                    isActiveSale = true;
                }
            }
            else if (CastHelper.Cast(CurrentSale.ActiveSale, out groupBonus))
            {
                var saleGoodSaleName = groupBonus.SaleGoods.ToList().Find(x => x.ShopName == shopItem.name);
                if (saleGoodSaleName != null)
                {
                    addAmount = saleGoodSaleName.AddItemsAmount;
                    isActiveSale = true;
                }
            }
            else if (CastHelper.Cast(CurrentSale.ActiveSale, out catBonus))
            {
                var saleGoodSaleName = catBonus.CategoriesSale.ToList().Find(x => x.SaleCategory == shopItem.Category);
                if (saleGoodSaleName != null)
                {
                    // The bonus counts only the first item (a money pack: its first money). For
                    // example, 10 units with a coefficient of 1.5 add 5 units, and coefficients
                    // below 1 give a negative bonus.
                    addAmount = Mathf.FloorToInt((shopItem.items.Length > 0 ? shopItem.items[0].amount : shopItem.money[0].amount) * (saleGoodSaleName.SaleQuantityCoef - 1));
                    isActiveSale = true;
                }
            }
            else if (CastHelper.Cast(CurrentSale.ActiveSale, out catDiscount))
            {
                var saleGoodSaleName = catDiscount.CategoriesSale.ToList().Find(x => x.SaleCategory == shopItem.Category);
                if (saleGoodSaleName != null)
                {
                    // Cost 99 with a coefficient of 0.8 gives 79.2, floored to 79.
                    newCost = Mathf.FloorToInt((shopItem.cost * saleGoodSaleName.SaleCostCoef));
                    isActiveSale = true;
                }
            }
            return isActiveSale;
        }

        /// <summary>
        /// Starts a new pause at the current network time. SaleCheck starts no new sale until
        /// CurrentDownTime seconds have passed.
        /// </summary>
        private void ChooseNewDownTime()
        {
            var rnd = UnityEngine.Random.Range(ParseObjects.instance.Sales.DownTimeMin, ParseObjects.instance.Sales.DownTimeMax);
            CurrentSale.CurrentDownTime = rnd;
            CurrentSale.CurrentDownTimeStart = MyNetworkTime.Instance.GetTimeUTC();
        }
        /// <summary>
        /// With no sale, a new one starts once the downtime ends. An expired sale is cleared and a
        /// downtime begins, so the next sale can start only on a later check. Category sales then
        /// set _saleType from their first category, which throws if that list is empty.
        /// </summary>
        private bool SaleCheck()
        {
            bool haveActiveSale = false;
            Sale[] sales = ParseObjects.instance.Sales.AutoSales;

            if (CurrentSale.ActiveSale == null)
            {
                // A pause that starts at 10:00:00 and lasts 300 seconds lets the first check after
                // 10:05:00 pick a sale, which is within about 3 seconds of the interval ticks.
                if (MyNetworkTime.Instance.GetTimeUTC() > CurrentSale.CurrentDownTimeStart.AddSeconds(CurrentSale.CurrentDownTime))
                {
                    ChooseNewSale(sales);
                }
            }
            else
            {
                var checkTime = CheckTime(CurrentSale.ActiveSale);
                if (!checkTime)
                {
                    CurrentSale.ActiveSale = null;
                    ChooseNewDownTime();
                }
            }
            if (CurrentSale.ActiveSale != null)
            {
                haveActiveSale = true;
                CategoryBonusSale catBonus;
                if (CastHelper.Cast(CurrentSale.ActiveSale, out catBonus))
                {
                    SaleCatChoose(catBonus.CategoriesSale[0].SaleCategory);
                    return haveActiveSale;
                }
                CategoryDiscountSale catDiscount;
                if (CastHelper.Cast(CurrentSale.ActiveSale, out catDiscount))
                {
                    SaleCatChoose(catDiscount.CategoriesSale[0].SaleCategory);
                    return haveActiveSale;
                }
                // Group sales have no category of their own and are shown as the Item kind.
                SaleCatChoose(ShopCategory.Weapons);
            }
            return haveActiveSale;
        }

        /// <summary>
        /// Categories not listed leave _saleType unchanged.
        /// </summary>
        private void SaleCatChoose(ShopCategory cat)
        {
            switch (cat)
            {
                case ShopCategory.Resources:
                case ShopCategory.Instruments:
                case ShopCategory.Weapons:
                case ShopCategory.Clothes:
                case ShopCategory.Buildings:
                    _saleType = SaleType.Item;
                    break;
                case ShopCategory.CRYSTAL_EGG:
                    _saleType = SaleType.Egg;
                    break;
                case ShopCategory.GOLD:
                    _saleType = SaleType.Gold;
                    break;
            }
        }

        public void CheckSales()
        {
            // Without network time nothing is checked; HasSales and the addon keep their last
            // state.
            if (!MyNetworkTime.Instance.isNetworkTime)
                return;
            HasSales.Value = SaleCheck();
            SalesAddon.UpdateCurrentSale();
        }

        private void SalesButtonShow(bool show)
        {
            SalesButton.gameObject.SetActive(show);
            if (show)
            {
                switch (_saleType)
                {
                    case SaleType.Item:
                        SalesButtonImage.sprite = ItemSale;
                        break;
                    case SaleType.Gold:
                        SalesButtonImage.sprite = GoldSale;
                        break;
                    case SaleType.Egg:
                        SalesButtonImage.sprite = EggSale;
                        break;
                }
            }
        }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Order matters: HasSales must exist before CheckSales writes it, and CurrentSale must be
        /// assigned before SaleCheck reads it. Subscribing runs SalesButtonShow at once with the
        /// current false, so the button starts hidden.
        /// </summary>
        public void Init()
        {
            SalesAddon.Init();
            HasSales = new BoolReactiveProperty();
            HasSales.Subscribe(x =>
            {
                SalesButtonShow(x);
            });
            CurrentSale = ParseObjects.instance.CurrentUserSale;
            CheckSales();
            // The interval's first tick comes 3 seconds after Init. The subscription is added to
            // _disposables so a scene unload or quitting stops it.
            Observable.Interval(TimeSpan.FromSeconds(3)).Subscribe(x =>
            {
                CheckSales();
            }).AddTo(_disposables);
        }

        public void SaveAllSales()
        {
            // Guards calls made before Init has assigned CurrentSale.
            if (CurrentSale == null) return;
            GroupDiscountGoodSale groupDiscount;
            if (CastHelper.Cast(CurrentSale.ActiveSale, out groupDiscount))
            {
                CurrentSale.ActiveSale = groupDiscount;
            }
            else
            {
                GroupBonusGoodSale groupBonus;
                if (CastHelper.Cast(CurrentSale.ActiveSale, out groupBonus))
                {
                    CurrentSale.ActiveSale = groupBonus;
                }
                else
                {
                    CategoryBonusSale catBonus;
                    if (CastHelper.Cast(CurrentSale.ActiveSale, out catBonus))
                    {
                        CurrentSale.ActiveSale = catBonus;
                    }
                    else
                    {
                        CategoryDiscountSale catDiscount;
                        if (CastHelper.Cast(CurrentSale.ActiveSale, out catDiscount))
                        {
                            CurrentSale.ActiveSale = catDiscount;
                        }
                    }
                }
            }
            ParseObjects.instance.CurrentUserSale = CurrentSale;
        }

        void OnApplicationQuit()
        {
            SaveAllSales();
            _disposables.Clear();
        }

        /// <summary>
        /// CompositeDisposable.Clear disposes the interval subscription but leaves the container
        /// usable for a later Init.
        /// </summary>
        void ClearDisposables(Scene currentScene)
        {
            _disposables.Clear();
            SceneManager.sceneUnloaded -= ClearDisposables;
        }

    }
}
