/*
 * Displays one offer at a time from OfferChecker's presented list and handles buying or claiming
 * it. Awake builds lookup tables that map an offer's interface variant name to a position, and
 * each position to a layout action. UpdateSelectOffer is the central refresh. It hides every
 * layout variant, then runs the layout, card-state, text, timer and currency steps in that order,
 * and restarts a per-second countdown. Navigation and purchase handlers change OfferChecker's
 * index, looked list or player balances, then call CheckOffers. Three UniRx CompositeDisposable
 * fields hold the running timers and are cleared when a scene unloads or the application quits.
 */
using System;
using Action = System.Action;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using Survival.Incendent;
using Survival.Interface.Game.Tutorial;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// A scene singleton. Instance is set both in Init and in Awake, so whichever of the two runs
    /// last wins. Most arrays below are indexed by the variant position that UpdateSelectOffer
    /// resolves.
    /// </summary>
    public class PanelOfferBuy : MonoBehaviour
    {
        /// <summary>
        /// Named positions in _offerVariantsNameToPos, and therefore indices into InterfaceVariants
        /// and every per-variant array. Code compares varNum against these values to give those
        /// layouts special treatment.
        /// </summary>
        private const int OFFER_WATCH_ADS = 7;
        private const int OFFER_FIRST = 8;
        private const int OFFER_DIVIDENDS = 9;
        private const int OFFER_COMMON_CARD = 10;
        private const int OFFER_PIG_IN_POG = 11;

        private const int OFFER_COMMON_DINO = 12;

        public static PanelOfferBuy Instance;

        /// <summary>
        /// Per-variant arrays are indexed by varNum. Some entries may be null for layouts that lack
        /// that widget, which is why TextsTime, WatchButton, OldCostContainers,
        /// NotRewardedContainer and IntervalTexts are null-checked before use.
        /// </summary>
        public Text[] TextsTime;

        public Text[] TextsCost;

        public Text[] TextsOffer;

        public Image[] CurrencyImages;

        public Text[] IntervalTexts;

        public Button BtnNext;

        public Button BtnPrev;

        public Image PrevBtnImage;

        public Image NextBtnImage;

        public OfferScroll OffersScroll;

        /// <summary>
        /// UpdateCurrency picks from this array by currency: 0 for CRYSTAL_EGG, 1 for GOLD, 2 for
        /// ANCILLARY.
        /// </summary>
        public Sprite[] CurrencySprites;

        public Text DinoHealthText;

        public Text DinoDamageText;

        public Text DinoNameText;

        public Image DinoImage;

        /// <summary>
        /// The code addresses boxes 0 to 5, so this array needs at least six entries.
        /// </summary>
        public OfferGoodBox[] OfferGoodBoxes;

        /// <summary>
        /// Used instead of OfferGoodBoxes when the selected offer has a Card. The code addresses up
        /// to six entries.
        /// </summary>
        public OfferGoodBox[] OfferCardBoxes;

        public GameObject ItemsRetroRays;

        public Image[] CinemaScreens;

        /// <summary>
        /// Indexed through _cinemaUiDictionary by the offer's AwardsUi value.
        /// </summary>
        public Sprite[] CinemaSprites;

        public RewardPanel RewardPanel;

        public GoToShop GoToPanel;

        public Text[] OldCostTexts;

        public Image OldCurrencyImage;

        public GameObject[] OldCostContainers;

        public Button[] WatchButton;

        public Button[] ClaimButtons;

        public Button[] BuyButtons;

        public Text[] ClaimButtonTexts;

        public Text[] ClaimButtonDisabledTexts;

        public Text[] NewRewardedWatchTimer;

        public GameObject[] NotRewardedContainer;

        public RectTransform OfferPanel;

        public GameObject[] InterfaceVariants;

        /// <summary>
        /// Holds the one-second watch-video countdown. It is cleared at the start of UpdateCurrency
        /// and whenever the countdown reaches zero, so a fresh ticker replaces the old one.
        /// </summary>
        private CompositeDisposable _rewardedTimer = new CompositeDisposable();

        private CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Holds the offer-duration ticker started in UpdateSelectOffer. It is cleared before each
        /// new subscription so only the current variant is updated.
        /// </summary>
        private CompositeDisposable _timerDispose = new CompositeDisposable();

        /// <summary>
        /// Filled in Awake. UpdateSelectOffer returns early while this is still null.
        /// </summary>
        private Dictionary<string, int> _offerVariantsNameToPos;
        /// <summary>
        /// Maps an award interface type to an index in CinemaSprites. Types that are missing make
        /// UpdateSpecOffer's lookup throw KeyNotFoundException.
        /// </summary>
        private Dictionary<AwardInterfaceType, int> _cinemaUiDictionary;
        /// <summary>
        /// Keyed by variant position, one entry per InterfaceVariants element. Each entry runs
        /// either UpdateCommonOffer or UpdateSpecOffer for that position.
        /// </summary>
        private Dictionary<int, Action> _offerVariantsDictionary;

        public Image[] TimerScreenImages;

        public GameObject AncillaryPanel;

        /// <summary>
        /// Pads a single-digit value with a leading zero, so 7 is written as "07".
        /// </summary>
        private void TimerAddZero(int i, ref StringBuilder sB)
        {
            if (i < 10) sB.Append('0');
        }

        private string TimerFormat(TimeSpan span)
        {
            var sB = new StringBuilder();
            // Days are folded into hours, so the display never rolls over at 24. For example, 1
            // day 2 h 3 min 4 s gives "26:03:04", and 100 hours prints as "100:00:00".
            var hours = span.Days * 24 + span.Hours;
            TimerAddZero(hours, ref sB);
            sB.Append(hours);
            sB.Append(':');
            TimerAddZero(span.Minutes, ref sB);
            sB.Append(span.Minutes);
            sB.Append(':');
            TimerAddZero(span.Seconds, ref sB);
            sB.Append(span.Seconds);

            return sB.ToString();
        }

        /// <summary>
        /// Called once directly and then every second by the _timerDispose ticker for the current
        /// variant.
        /// </summary>
        private void UpdateTimer(int timeNum)
        {
            if (OfferChecker.Instance.SelectedOffer.Value == null) return;
            if (TextsTime[timeNum] == null) return;

            var time = MyNetworkTime.Instance.GetTimeUTC();
            var cSelectedOffer = OfferChecker.Instance.SelectedOffer.Value;

            TimeSpan left;

            // A card offer the player has already bought counts down to the end of its current
            // interval. Every other offer counts down to the end of its own duration.
            if (OfferChecker.Instance.SelectedOffer.Value.Card != null
                && OfferChecker.Instance.BuyedOffers.Contains(OfferChecker.Instance.SelectedOffer.Value,
                    new OfferChecker.OfferNameComparer()))
                left = OfferChecker.Instance.EndInterval(cSelectedOffer, time);
            else
                left = OfferChecker.Instance.LeftDuration(cSelectedOffer, time);

            // More than 365 days left is shown as an image in TimerScreenImages instead of digits.
            // The active-state checks avoid calling SetActive when the state already matches.
            if (left.Days > 365)
            {
                if (TextsTime[timeNum].isActiveAndEnabled)
                    TextsTime[timeNum].gameObject.SetActive(false);
                if (!TimerScreenImages[timeNum].isActiveAndEnabled)
                    TimerScreenImages[timeNum].gameObject.SetActive(true);
            }
            else
            {
                TextsTime[timeNum].text = TimerFormat(left);
                if (!TextsTime[timeNum].isActiveAndEnabled)
                    TextsTime[timeNum].gameObject.SetActive(true);
                if (TimerScreenImages[timeNum].isActiveAndEnabled)
                    TimerScreenImages[timeNum].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sets the watch button and countdown label for a variant, then starts a one-second
        /// ticker. isOnDelay comes from OfferChecker.CheckDelayDuration and disables the button
        /// while it is true.
        /// </summary>
        private void SetWatchVideoButton(bool isOnDelay, int varNum)
        {
            WatchButton[varNum].interactable = !isOnDelay;
            NewRewardedWatchTimer[varNum].gameObject.SetActive(true);

            var left = GetRewardedVideoSpan();
            // Less than one second left counts as ready. The OFFER_WATCH_ADS layout shows its
            // TimerScreenImages image with an empty label; the other layouts show the localized
            // "#Watch" text.
            if (left < TimeSpan.FromSeconds(1))
            {
                if (varNum != OFFER_WATCH_ADS)
                    NewRewardedWatchTimer[varNum].text = Localization.GetText("#Watch");
                else
                {
                    NewRewardedWatchTimer[varNum].text = String.Empty;
                    TimerScreenImages[varNum].gameObject.SetActive(true);
                }
            }
            else
            {
                NewRewardedWatchTimer[varNum].text = TimerFormat(left);
                if (varNum == OFFER_WATCH_ADS)
                    TimerScreenImages[varNum].gameObject.SetActive(false);
            }

            // Each call adds a new ticker to _rewardedTimer. Callers clear that collection first,
            // so the new ticker replaces the previous one.
            Observable.Interval(TimeSpan.FromSeconds(1), Scheduler.MainThreadIgnoreTimeScale)
                .Subscribe(x => { UpdateDelayRewardedTimer(varNum); })
                .AddTo(_rewardedTimer);
        }

        /// <summary>
        /// While AdsProperty.CurrentCount is below 1, this waits until ResetTime; otherwise it
        /// waits until DelayStop. The span goes negative once that moment has passed, and callers
        /// treat anything under one second as ready.
        /// </summary>
        private TimeSpan GetRewardedVideoSpan()
        {
            TimeSpan left;
            if (OfferChecker.Instance.SelectedOffer.Value.AdsProperty.CurrentCount < 1f)
            {
                left = OfferChecker.Instance.SelectedOffer.Value.AdsProperty.ResetTime -
                       MyNetworkTime.Instance.GetTimeUTC();
            }

            else
            {
                left = OfferChecker.Instance.SelectedOffer.Value.AdsProperty.DelayStop -
                       MyNetworkTime.Instance.GetTimeUTC();
            }

            return left;
        }

        /// <summary>
        /// Runs every second from the _rewardedTimer ticker. It returns quietly if the selection
        /// was cleared in the meantime.
        /// </summary>
        private void UpdateDelayRewardedTimer(int varNum)
        {
            if (OfferChecker.Instance.SelectedOffer.Value == null) return;

            var left = GetRewardedVideoSpan();
            if (left < TimeSpan.FromSeconds(1))
            {
                // Clearing disposes the ticker that is running this method. SetWatchVideoButton
                // then re-reads the delay state, sets the button's interactable flag and starts a
                // new ticker.
                _rewardedTimer.Clear();
                SetWatchVideoButton(OfferChecker.Instance.CheckDelayDuration(), varNum);

                if (varNum != OFFER_WATCH_ADS)
                    NewRewardedWatchTimer[varNum].text = Localization.GetText("#Watch");
                else
                    NewRewardedWatchTimer[varNum].text = String.Empty;
                return;
            }

            NewRewardedWatchTimer[varNum].text = TimerFormat(left);
        }


        /// <summary>
        /// Shared path for GOLD, CRYSTAL_EGG and ANCILLARY offers. It decides between the buy
        /// button and the claim button, and between showing the price or hiding it.
        /// </summary>
        private void InsideCurrencyProcesser(int interVar)
        {
            if (WatchButton[interVar] != null)
                WatchButton[interVar].gameObject.SetActive(false);

            var claimButtonState = OfferChecker.Instance.ClaimButtonStateCheck();
            // A cost within float epsilon of zero, or a claimable card, shows the claim button. A
            // claimable card goes to BtnClaimCard; a free offer goes to BtnBuy, which deducts a
            // cost of 0.
            if (Math.Abs(OfferChecker.Instance.SelectedOffer.Value.Cost) < Single.Epsilon ||
                claimButtonState == ClaimButtonState.Claim)
            {
                BuyButtons[interVar].gameObject.SetActive(false);
                ClaimButtons[interVar].gameObject.SetActive(true);
                // Listeners are removed before one is added, so repeated refreshes do not stack
                // handlers on the same button.
                ClaimButtons[interVar].onClick.RemoveAllListeners();
                if (claimButtonState == ClaimButtonState.Claim)
                    ClaimButtons[interVar].onClick.AddListener(BtnClaimCard);
                else
                    ClaimButtons[interVar].onClick.AddListener(BtnBuy);

                CurrencyImages[interVar].gameObject.SetActive(false);

                if (OldCostContainers[interVar] != null)
                    OldCostContainers[interVar].SetActive(false);
            }
            else
            {
                BuyButtons[interVar].gameObject.SetActive(true);
                ClaimButtons[interVar].gameObject.SetActive(false);
                TextsCost[interVar].text = OfferChecker.Instance.SelectedOffer.Value.Cost.ToString();
                CurrencyImages[interVar].gameObject.SetActive(true);
                // The shared old-cost icon copies the sprite that UpdateCurrency has just assigned
                // for this currency.
                OldCurrencyImage.sprite = CurrencyImages[interVar].sprite;
                if (OldCostContainers[interVar] != null)
                    OldCostContainers[interVar].SetActive(true);
            }

            if (NotRewardedContainer[interVar] != null)
                NotRewardedContainer[interVar].SetActive(true);
        }

        /// <summary>
        /// Configures the price area for the selected offer's currency. It starts by cancelling any
        /// watch-video countdown left over from the previous offer.
        /// </summary>
        private void UpdateCurrency(int interVar)
        {
            _rewardedTimer.Clear();
            string name = OfferChecker.Instance.SelectedOffer.Value.Name;
            switch (OfferChecker.Instance.SelectedOffer.Value.Currency)
            {
                case Currency.REAL:

                    if (WatchButton[interVar] != null)
                        WatchButton[interVar].gameObject.SetActive(false);

                    // An empty localized price, for example before the store has returned prices,
                    // falls back to showing the offer's name as the label.
                    string localizedPrice = MyIAP.instance.GetLocalizedPriceString(name);
                    if (localizedPrice == String.Empty)
                        TextsCost[interVar].text = name;
                    else
                        TextsCost[interVar].text = localizedPrice;


                    // A real-money offer that also has AdsProperty gets the watch countdown text,
                    // although its watch button stays hidden.
                    if (OfferChecker.Instance.SelectedOffer.Value.AdsProperty != null)
                        SetWatchVideoButton(OfferChecker.Instance.CheckDelayDuration(), interVar);

                    if (CurrencyImages[interVar] != null)
                        CurrencyImages[interVar].gameObject.SetActive(false);
                    if (NotRewardedContainer[interVar] != null)
                        NotRewardedContainer[interVar].SetActive(true);

                    break;

                case Currency.CRYSTAL_EGG:
                    CurrencyImages[interVar].sprite = CurrencySprites[0];
                    InsideCurrencyProcesser(interVar);
                    break;

                case Currency.GOLD:
                    CurrencyImages[interVar].sprite = CurrencySprites[1];
                    InsideCurrencyProcesser(interVar);
                    break;
                case Currency.ANCILLARY:
                    CurrencyImages[interVar].sprite = CurrencySprites[2];
                    InsideCurrencyProcesser(interVar);
                    break;

                // Ad-funded offers show the watch button and hide the price container. Starting
                // the video is handled in BtnBuy.
                case Currency.ADS:
                    SetWatchVideoButton(OfferChecker.Instance.CheckDelayDuration(), interVar);
                    if (NotRewardedContainer[interVar] != null)
                        NotRewardedContainer[interVar].SetActive(false);
                    if (WatchButton[interVar] != null)
                        WatchButton[interVar].gameObject.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// Replaces a null reward array with an empty one, so the List constructors in UniteItems
        /// do not receive null.
        /// </summary>
        private T[] FillNull<T>(T[] toFill) where T : ShopTemplateAction
        {
            if (toFill == null)
                toFill = new T[0];
            return toFill;
        }

        /// <summary>
        /// Normalizes the selected offer's reward collections in place and returns the goods to
        /// display. Because the normalization writes back to the offer object, the null checks only
        /// run once per offer.
        /// </summary>
        private List<ShopTemplateAction> UniteItems()
        {
            var selectedOffer = OfferChecker.Instance.SelectedOffer.Value;

            if (selectedOffer.ValuableRewards == null) selectedOffer.ValuableRewards = new RewardCollection();
            if (selectedOffer.SimpleRewards == null) selectedOffer.SimpleRewards = new RewardCollection();

            selectedOffer.ValuableRewards.Pet = FillNull(selectedOffer.ValuableRewards.Pet);
            selectedOffer.SimpleRewards.Pet = FillNull(selectedOffer.SimpleRewards.Pet);
            selectedOffer.ValuableRewards.Items = FillNull(selectedOffer.ValuableRewards.Items);
            selectedOffer.SimpleRewards.Items = FillNull(selectedOffer.SimpleRewards.Items);
            selectedOffer.ValuableRewards.Money = FillNull(selectedOffer.ValuableRewards.Money);
            selectedOffer.SimpleRewards.Money = FillNull(selectedOffer.SimpleRewards.Money);

            List<ShopTemplateAction> petsShop;
            List<ShopTemplateAction> itemsShop;
            List<ShopTemplateAction> moneyShop;


            // Card offers take their goods from CheckCard for the current interval, after
            // CheckCardInterval has refreshed it.
            if (selectedOffer.Card != null)
            { 
                OfferChecker.Instance.CheckCardInterval();
                var interval = OfferChecker.Instance.GetInterval();
                OfferChecker.Instance.CheckCard(OfferChecker.Instance.SelectedOffer.Value, interval, out var items,
                    out var money, out var pets);

                petsShop = new List<ShopTemplateAction>(pets);
                itemsShop = new List<ShopTemplateAction>(items);
                moneyShop = new List<ShopTemplateAction>(money);
            }
            else
            {
                // Union merges valuable and simple rewards and drops duplicates by the element
                // type's own equality.
                petsShop = new List<ShopTemplateAction>(selectedOffer.ValuableRewards.Pet).Union(
                    new List<ShopTemplateAction>(selectedOffer.SimpleRewards.Pet)).Distinct().ToList();
                
                itemsShop = new List<ShopTemplateAction>(selectedOffer.ValuableRewards.Items).Union(
                    new List<ShopTemplateAction>(selectedOffer.SimpleRewards.Items)).Distinct().ToList();
                
                moneyShop = new List<ShopTemplateAction>(selectedOffer.ValuableRewards.Money).Union(
                    new List<ShopTemplateAction>(selectedOffer.SimpleRewards.Money)).Distinct().ToList();
            }

            // The order pets, then money, then items decides which box each good lands in.
            var actions = petsShop.Union(moneyShop).Union(itemsShop).ToList();

            return actions;
        }

        /// <summary>
        /// Returns false once i is past the end of the list, which stops the filling loops in the
        /// callers.
        /// </summary>
        private bool SetItemBox(List<ShopTemplateAction> offerGoods, OfferGoodBox offerBox, int i)
        {
            if (i < offerGoods.Count)
            {
                offerBox.SetBox(OfferChecker.Instance.SelectedOffer.Value, offerGoods, i);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The retro-rays layout shows exactly one good in box 0. More than one good throws, and
        /// boxes 1 to 5 are hidden.
        /// </summary>
        private void UpdateSuperValuableItemContainer()
        {
            ItemsRetroRays.SetActive(true);
            var offerGoods = UniteItems();
            if (offerGoods.Count > 1)
                throw new ArgumentOutOfRangeException("Too many goods", new NullReferenceException());

            SetItemBox(offerGoods, OfferGoodBoxes[0], 0);

            for (var i = 1; i < 6; i++)
                OfferGoodBoxes[i].gameObject.SetActive(false);
        }

        /// <summary>
        /// The dino layout hides all goods boxes and fills the dino widgets from the NPC whose name
        /// equals the single good's name. If no NPC matches, the widgets keep their previous
        /// values.
        /// </summary>
        private void UpdateDinoContainer()
        {
            ItemsRetroRays.SetActive(false);
            var offerGoods = UniteItems();
            if (offerGoods.Count > 1)
                throw new ArgumentOutOfRangeException("Too many goods", new NullReferenceException());

            for (var i = 0; i < 6; i++)
                OfferGoodBoxes[i].gameObject.SetActive(false);
            
            
            var npcs = ParseObjects.instance.npcs.NPCs.ToList();
            var dino = npcs.Find(x => x.name == offerGoods[0].name);
            if (dino == null) return ;

            DinoImage.sprite = dino.GetColorSprite(NPCColorEnum.NORMAL);
            DinoNameText.text = dino.name;
            DinoHealthText.text = dino.stats.max_hp.ToString();
            DinoDamageText.text = dino.stats.attack.ToString();
        }

        /// <summary>
        /// Fills up to six boxes in the order produced by UniteItems. Seven or more goods throw.
        /// </summary>
        private void UpdateNormalItemsContainer()
        {
            ItemsRetroRays.SetActive(false);
            var offerGoods = UniteItems();
            if (offerGoods.Count > 6)
                throw new ArgumentOutOfRangeException("Too many goods", new ArgumentOutOfRangeException());

            var item = 0;

            // For example, with 4 goods, boxes 0 to 3 are filled and the loop breaks at item 4.
            // The loop below then hides boxes 4 and 5.
            if (OfferChecker.Instance.SelectedOffer.Value.Card == null)
                foreach (var offerBox in OfferGoodBoxes)
                {
                    if (!SetItemBox(offerGoods, offerBox, item)) break;

                    item++;
                }
            else
                foreach (var offerBox in OfferCardBoxes)
                {
                    if (!SetItemBox(offerGoods, offerBox, item)) break;

                    item++;
                }

            // Leftover boxes are hidden in the boxes the goods were placed in.
            for (; item < 6; item++) (OfferChecker.Instance.SelectedOffer.Value.Card == null ? OfferGoodBoxes : OfferCardBoxes)[item].gameObject.SetActive(false);
        }

        /// <summary>
        /// Layout action for the common positions (0, OFFER_COMMON_CARD, OFFER_COMMON_DINO). The
        /// AwardsUi value chooses the goods container.
        /// </summary>
        private void UpdateCommonOffer(int varNum)
        {
            InterfaceVariants[varNum].SetActive(true);

            if (OfferChecker.Instance.SelectedOffer.Value.InterfaceParams.AwardsUi == AwardInterfaceType.Standart)
                UpdateNormalItemsContainer();
            else if (OfferChecker.Instance.SelectedOffer.Value.InterfaceParams.AwardsUi ==
                     AwardInterfaceType.Retro_Rays)
                UpdateSuperValuableItemContainer();
            else if (OfferChecker.Instance.SelectedOffer.Value.InterfaceParams.AwardsUi ==
                     AwardInterfaceType.Base_Dino)
                UpdateDinoContainer();
            else
                return;
            
            // Real-money offers never show a crossed-out old price.
            if (OfferChecker.Instance.SelectedOffer.Value.Currency == Currency.REAL)
            {
                OldCostContainers[varNum].SetActive(false);
            }

            else
            {
                OldCostTexts[varNum].text = OfferChecker.Instance.SelectedOffer.Value.OldCost.ToString();
                // OldCurrencyImage is a single shared image, so it copies whichever currency
                // sprite the current variant shows; InsideCurrencyProcesser copies it again once
                // UpdateCurrency has set this offer's sprite.
                OldCurrencyImage.sprite = CurrencyImages[varNum].sprite;
                OldCostTexts[varNum].gameObject.SetActive(true);
                OldCostContainers[varNum].SetActive(true);
            }
        }

        /// <summary>
        /// Layout action for every non-common position. Only the ads and first-purchase layouts
        /// swap their cinema picture; the dictionary lookup throws if AwardsUi is not one of its
        /// six keys.
        /// </summary>
        private void UpdateSpecOffer(int varNum)
        {
            InterfaceVariants[varNum].SetActive(true);

            if (varNum == OFFER_WATCH_ADS || varNum == OFFER_FIRST)
                CinemaScreens[varNum].sprite =
                    CinemaSprites[_cinemaUiDictionary[OfferChecker.Instance.SelectedOffer.Value.InterfaceParams
                        .AwardsUi]];
        }

        /// <summary>
        /// Drives the claim/buy/wait state for the card layouts (OFFER_DIVIDENDS and
        /// OFFER_COMMON_CARD). Other layouts only hide their interval text.
        /// </summary>
        private void DividendsStateProcess(int varNum)
        {
            if (varNum == OFFER_DIVIDENDS || varNum == OFFER_COMMON_CARD)
            {
                // Refreshed first so CardIntervalNum and the claim state reflect the current time.
                OfferChecker.Instance.CheckCardInterval();
                IntervalTexts[varNum].text = OfferChecker.Instance.CardIntervalNum.Value.ToString();

                switch (OfferChecker.Instance.ClaimButtonStateCheck())
                {
                    case ClaimButtonState.Claim:
                        BuyButtons[varNum].gameObject.SetActive(false);
                        ClaimButtons[varNum].gameObject.SetActive(true);
                        ClaimButtons[varNum].interactable = true;
                        ClaimButtonTexts[varNum].gameObject.SetActive(true);
                        ClaimButtonDisabledTexts[varNum].gameObject.SetActive(false);
                        IntervalTexts[varNum].gameObject.SetActive(true);
                        break;
                    case ClaimButtonState.Buy:
                        BuyButtons[varNum].gameObject.SetActive(true);
                        ClaimButtons[varNum].gameObject.SetActive(false);
                        IntervalTexts[varNum].gameObject.SetActive(false);
                        break;
                    // In the Wait state the claim button stays visible but disabled, and its
                    // alternate text is shown.
                    case ClaimButtonState.Wait:
                        BuyButtons[varNum].gameObject.SetActive(false);
                        ClaimButtons[varNum].gameObject.SetActive(true);
                        ClaimButtons[varNum].interactable = false;
                        ClaimButtonTexts[varNum].gameObject.SetActive(false);
                        ClaimButtonDisabledTexts[varNum].gameObject.SetActive(true);
                        IntervalTexts[varNum].gameObject.SetActive(true);
                        break;
                }
            }
            else
            {
                if (IntervalTexts[varNum] != null)
                    IntervalTexts[varNum].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Full refresh of the panel for OfferChecker's current selection. It does nothing when
        /// there is no selection or before Awake has built the tables.
        /// </summary>
        public void UpdateSelectOffer()
        {
            if (OfferChecker.Instance.SelectedOffer.Value == null) return;
            if (_offerVariantsNameToPos == null) return;

            foreach (var gameObject in InterfaceVariants) gameObject.SetActive(false);
            // A variant name that is missing from the table throws KeyNotFoundException.
            var varNum = _offerVariantsNameToPos[OfferChecker.Instance.SelectedOffer.Value.InterfaceParams.InterfaceVariant];

            // The layout action runs before the state and currency steps. UpdateCommonOffer reads
            // the currency sprite that UpdateCurrency sets afterwards, so UpdateCurrency sets the
            // old-cost icon again.
            _offerVariantsDictionary[varNum](); 
            DividendsStateProcess(varNum);

            TextsOffer[varNum].text =
                Localization.GetText(OfferChecker.Instance.SelectedOffer.Value.InterfaceParams.OfferText);

            UpdateTimer(varNum);
            UpdateCurrency(varNum);

            // Stops the previous offer's ticker so switching offers does not leave an old variant
            // updating every second.
            _timerDispose.Clear();
            Observable.Interval(TimeSpan.FromSeconds(1), Scheduler.MainThreadIgnoreTimeScale)
                .Subscribe(x => { UpdateTimer(varNum); })
                .AddTo(_timerDispose);

            // Called after the layout swap so sprites from the previous variant that are no longer
            // referenced can be freed.
            Resources.UnloadUnusedAssets();
        }

        public void ScrollPrevButtonSwitch(bool sw)
        {
            BtnPrev.interactable = sw;
        }

        public void ScrollNextButtonSwitch(bool sw)
        {
            BtnNext.interactable = sw;
        }

        /// <summary>
        /// Each call toggles between the button's pressed and highlighted sprites, so the flash
        /// rate depends on how often the caller invokes it. StopFlash leaves the highlighted sprite
        /// showing.
        /// </summary>
        public void ScrollPrevButtonFlashing()
        {
            if (PrevBtnImage.sprite != BtnPrev.spriteState.pressedSprite)
                PrevBtnImage.sprite = BtnPrev.spriteState.pressedSprite;
            else
                PrevBtnImage.sprite = BtnPrev.spriteState.highlightedSprite;
        }

        public void ScrollPrevButtonStopFlash()
        {
            PrevBtnImage.sprite = BtnPrev.spriteState.highlightedSprite;
        }

        public void ScrollNextButtonStopFlash()
        {
            NextBtnImage.sprite = BtnNext.spriteState.highlightedSprite;
        }

        public void ScrollNextButtonFlashing()
        {
            if (NextBtnImage.sprite != BtnNext.spriteState.pressedSprite)
                NextBtnImage.sprite = BtnNext.spriteState.pressedSprite;
            else
                NextBtnImage.sprite = BtnNext.spriteState.highlightedSprite;
        }

        /// <summary>
        /// Rebuilds the scroll strip's models from PresentedOffers. Each model is marked Looked by
        /// name comparison against LookedOffers, and Selected when its position equals OfferIndex.
        /// </summary>
        public void UpdateOfferScroll()
        {
            if (OffersScroll == null) return;
            if (!OffersScroll.isActiveAndEnabled) return;

            // OnDisable resets this flag to false.
            MApplication.fullMenu = true;
            var offers = new List<OfferScroll.OfferModel>();

            var counter = 0;

            foreach (var offer in OfferChecker.Instance.PresentedOffers)
            {
                var tempOffer = new OfferScroll.OfferModel();
                tempOffer.ImagePath = offer.InterfaceParams.ImagePath;
                tempOffer.Name = offer.Name;

                if (OfferChecker.Instance.LookedOffers.Contains(offer, new OfferChecker.OfferNameComparer()))
                {
                    tempOffer.Looked = true;
                }
                else
                {
                    tempOffer.Looked = false;
                }

                tempOffer.Index = counter;

                if (counter == OfferChecker.Instance.OfferIndex.Value)
                {
                    tempOffer.Selected = true;
                }
                else
                {
                    tempOffer.Selected = false;
                }

                offers.Add(tempOffer);
                counter++;
            }

            OffersScroll.UpdateOffers(offers);
        }


        /// <summary>
        /// Sets Instance so other code can reach the panel before its Awake has run.
        /// </summary>
        public void Init()
        {
            Instance = this;
        }

        private void Awake()
        {
            Instance = this;

            _offerVariantsDictionary = new Dictionary<int, Action>();

            // Each interface variant name resolves to a position. A position must stay below
            // InterfaceVariants.Length to be usable.
            _offerVariantsNameToPos = new Dictionary<string, int>
            {
                {"Common", 0},
                {"Resourse_SP_001", 1},
                {"Resourse_SP_002", 2},
                {"Dino_Allosaurus", 3},
                {"Dino_Pteranodon", 4},
                {"Dino_Pachycephalosaurus", 5},
                {"SP_Archer_01", 6},
                {"Ad_Base", OFFER_WATCH_ADS},
                {"FirstPurchase", OFFER_FIRST},
                {"Subscription", OFFER_DIVIDENDS},
                {"Common_Div", OFFER_COMMON_CARD},
                {"Art_PigInPoke", OFFER_PIG_IN_POG},
                {"Common_Dino", OFFER_COMMON_DINO}
            };

            // ClearDisposables removes itself, so it runs for the first scene unload after this
            // Awake.
            SceneManager.sceneUnloaded += ClearDisposables;

            var counter = 0;

            foreach (var o in InterfaceVariants)
            {
                // The counter is copied into a fresh local each iteration so every lambda captures
                // its own position. Capturing counter directly would give every action the final
                // count.
                var index = counter;
                switch (index)
                {
                    // Positions 0, OFFER_COMMON_CARD and OFFER_COMMON_DINO use the common layout;
                    // every other position uses the special layout.
                    case 0:
                    case OFFER_COMMON_CARD:
                    case OFFER_COMMON_DINO:
                        _offerVariantsDictionary.Add(index, new Action(() => { UpdateCommonOffer(index); }));
                        break;
                    default:
                        _offerVariantsDictionary.Add(index, new Action(() => { UpdateSpecOffer(index); }));
                        break;
                }

                counter++;
            }


            _cinemaUiDictionary = new Dictionary<AwardInterfaceType, int>
            {
                {AwardInterfaceType.ViewAdsBig, 0},
                {AwardInterfaceType.ViewAdsSmall, 1},
                {AwardInterfaceType.NoAds, 2},
                {AwardInterfaceType.FirstPurchase_01, 3},
                {AwardInterfaceType.FirstPurchase_02, 4},
                {AwardInterfaceType.FirstPurchase_03, 5}
            };
        }

        /// <summary>
        /// Runs the OnEnable refresh again after all Awake calls have run.
        /// </summary>
        private void Start()
        {
            OnEnable();
        }

        private void OnEnable()
        {
            UpdateSelectOffer();
            // The purchase-end listener is paired with the RemoveListener call in OnDisable.
            Events.instance.AddListener<EventBuyItemEnd>(BuyItemEndListener);
        }

        /// <summary>
        /// Resets the menu flag set in UpdateOfferScroll and frees unused assets after the panel
        /// closes.
        /// </summary>
        private void OnDisable()
        {
            MApplication.fullMenu = false;

            Resources.UnloadUnusedAssets();
            Events.instance.RemoveListener<EventBuyItemEnd>(BuyItemEndListener);
        }

        /// <summary>
        /// After a purchase event, CheckOffers rebuilds the presented list, then the selection is
        /// re-read at the current index.
        /// </summary>
        private void BuyItemEndListener(EventBuyItemEnd arg)
        {
            OfferChecker.Instance.CheckOffers();
            OfferChecker.Instance.SelectedOffer.Value =
                OfferChecker.Instance.PresentedOffers[OfferChecker.Instance.OfferIndex.Value];
        }

        /// <summary>
        /// Records the purchase with OfferChecker and refreshes immediately. A second refresh runs
        /// 0.2 s later to pick up any state that changes after the purchase.
        /// </summary>
        public void UpdateBuyOffer()
        {
            
            OfferChecker.Instance.CheckBuyOffer(OfferChecker.Instance.PresentedOffers[OfferChecker.Instance.OfferIndex.Value]);
            OfferChecker.Instance.CheckOffers();
            UpdateSelectOffer();
            Observable.Timer(TimeSpan.FromSeconds(0.2f)).Subscribe(x =>
            {
                OfferChecker.Instance.CheckOffers();
                UpdateSelectOffer();
            });
        }

        /// <summary>
        /// Returns false when the balance is below the cost, after opening the matching top-up
        /// panel. REAL, ADS and any other currency fall through to true.
        /// </summary>
        private bool GetMoneys(Currency curr, float cost)
        {
            switch (curr)
            {
                case Currency.GOLD:
                    if (Balance.golds < cost)
                    {
                        GoToPanel.PanelShow(Currency.GOLD);
                        return false;
                    }

                    break;
                case Currency.CRYSTAL_EGG:
                    if (Balance.crystalEgg < cost)
                    {
                        GoToPanel.PanelShow(Currency.CRYSTAL_EGG);
                        return false;
                    }

                    break;
                case Currency.ANCILLARY:
                    if (Balance.ancillary < cost)
                    {
                        AncillaryPanel.SetActive(true);
                        return false;
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// Claims the current card interval. It logs a spend record, shows the rewards that
        /// CheckCard computes, then marks the interval claimed and refreshes.
        /// </summary>
        public void BtnClaimCard()
        {
            OfferChecker.Instance.CheckCardInterval();
            var interval = OfferChecker.Instance.CardIntervalNum.Value;

            OfferChecker.Instance.CheckCard(OfferChecker.Instance.SelectedOffer.Value, interval, out var items,
                out var money, out var pets);

            // The spend record uses the offer's currency and cost, the same shape BtnBuy logs.
            var newAction = new AtomicSpend
            {
                Position = new Coordinate
                {
                    X = SceneIsland.instance.player.position.x,
                    Z = SceneIsland.instance.player.position.z
                },
                Time = MyNetworkTime.Instance.GetTimeUTC(),
                From = new ActionEntityWhereFromOffer
                {
                    Name = OfferChecker.Instance.SelectedOffer.Value.Currency.ToString()
                },
                What = new ActionEntityWhatCurrency
                {
                    Name = OfferChecker.Instance.SelectedOffer.Value.Currency.ToString(),
                    Subtype = OfferChecker.Instance.SelectedOffer.Value.Currency,
                    Amount = OfferChecker.Instance.SelectedOffer.Value.Cost
                }
            };

            AtomicActionChecker.AddAction(newAction);

            RewardPanel.Show(items, money, pets,
                OfferChecker.Instance.SelectedOffer.Value.Currency,
                new ActionEntityWhereFromOffer {Name = OfferChecker.Instance.SelectedOffer.Value.Name});
            OfferChecker.Instance.ClaimCard(OfferChecker.Instance.SelectedOffer.Value, interval);
            UpdateSelectOffer();
        }

        /// <summary>
        /// Handles the buy or free-claim button for every currency. The goods are collected before
        /// any branch so the reward panel can show them.
        /// </summary>
        public void BtnBuy()
        {
            OfferChecker.Instance.GetGoodsCollections(OfferChecker.Instance.SelectedOffer.Value,
                out var itemShop, out var moneyShop, out var petShop);

            PlayerSound.BuyItem();

            Debug.LogError("BtnBuy " + OfferChecker.Instance.SelectedOffer.Value.Name);
            Debug.LogError("BtnBuy Currency = " + OfferChecker.Instance.SelectedOffer.Value.Currency);

            switch (OfferChecker.Instance.SelectedOffer.Value.Currency)
            {
                case Currency.GOLD:
                case Currency.CRYSTAL_EGG:
                case Currency.ANCILLARY:
                    if (!GetMoneys(OfferChecker.Instance.SelectedOffer.Value.Currency,
                        OfferChecker.Instance.SelectedOffer.Value.Cost)) return;

                    // Deduction happens only after GetMoneys confirms the balance covers the cost.
                    if (OfferChecker.Instance.SelectedOffer.Value.Currency == Currency.GOLD)
                        Balance.golds -= OfferChecker.Instance.SelectedOffer.Value.Cost;
                    if (OfferChecker.Instance.SelectedOffer.Value.Currency == Currency.CRYSTAL_EGG)
                        Balance.crystalEgg -= OfferChecker.Instance.SelectedOffer.Value.Cost;
                    
                    if (OfferChecker.Instance.SelectedOffer.Value.Currency == Currency.ANCILLARY)
                        Balance.ancillary -= OfferChecker.Instance.SelectedOffer.Value.Cost;

                    var newAction = new AtomicSpend
                    {
                        Position = new Coordinate
                        {
                            X = SceneIsland.instance.player.position.x,
                            Z = SceneIsland.instance.player.position.z
                        },
                        Time = MyNetworkTime.Instance.GetTimeUTC(),
                        From = new ActionEntityWhereFromOffer
                        {
                            Name = OfferChecker.Instance.SelectedOffer.Value.Currency.ToString()
                        },
                        What = new ActionEntityWhatCurrency
                        {
                            Name = OfferChecker.Instance.SelectedOffer.Value.Currency.ToString(),
                            Subtype = OfferChecker.Instance.SelectedOffer.Value.Currency,
                            Amount = OfferChecker.Instance.SelectedOffer.Value.Cost
                        }
                    };

                    AtomicActionChecker.AddAction(newAction);

                    RewardPanel.Show(itemShop, moneyShop, petShop,
                        OfferChecker.Instance.SelectedOffer.Value.Currency,
                        new ActionEntityWhereFromOffer {Name = OfferChecker.Instance.SelectedOffer.Value.Name});
                    // AdsPropertyDelayCountSets is called on every successful path except ADS.
                    OfferChecker.Instance.AdsPropertyDelayCountSets(OfferChecker.Instance.SelectedOffer.Value);
                    UpdateBuyOffer();

                    break;
                // Real-money offers hand the name of the offer at OfferIndex to the store purchase
                // call. No balance change, spend record or reward panel happens here.
                case Currency.REAL:
                    MyIAP.instance.Buy(OfferChecker.Instance.PresentedOffers[OfferChecker.Instance.OfferIndex.Value].Name);
                    OfferChecker.Instance.AdsPropertyDelayCountSets(OfferChecker.Instance.SelectedOffer.Value);

                    break;
                case Currency.ADS:
                    // If the rewarded video cannot be shown, WorldEvents.VideoNotLoad is raised
                    // instead.
                    if (!MyAppodeal.showRewardedVideo(OfferChecker.Instance.SelectedOffer.Value.Name))
                        WorldEvents.VideoNotLoad();
                    break;
            }
        }

        /// <summary>
        /// Opens the panel focused on offerName; an empty or unknown name selects index 0. Nothing
        /// happens without offers or without network time.
        /// </summary>
        public void Show(string offerName = "")
        {
            if (!OfferChecker.Instance.HasOffers.Value) return;
            if (!MyNetworkTime.Instance.isNetworkTime) return;

            MApplication.pause = true;
            MenuSound.ShopOpen();

            transform.parent.gameObject.SetActive(true);

            // From() animates the panel from quarter scale up to full over one second, and
            // SetUpdate(true) lets it run while the game is paused. The selection is set again
            // when the animation finishes.
            OfferPanel.DOScale(Vector3.one / 4, 1).From().SetEase(Ease.OutExpo).SetUpdate(true).OnComplete(() =>
            {
                OfferChecker.Instance.OfferIndex.Value = GetOfferIndex(offerName);

                OfferChecker.Instance.SelectedOffer.Value =
                    OfferChecker.Instance.PresentedOffers[OfferChecker.Instance.OfferIndex.Value];
                OfferPanel.transform.localScale = Vector3.one;
                OfferChecker.Instance.CheckOffers();
            });

            // Samples EveryUpdate every 10 frames and takes the first emission, so the selection
            // is applied after about ten frames, before the scale animation ends. It also clears
            // every scroll box's Selected flag.
            Observable.EveryUpdate()
                .SampleFrame(10)
                .First().Subscribe(x =>
                {
                    OfferChecker.Instance.OfferIndex.Value = GetOfferIndex(offerName);

                    OfferChecker.Instance.SelectedOffer.Value =
                        OfferChecker.Instance.PresentedOffers[OfferChecker.Instance.OfferIndex.Value];

                    foreach (var box in OffersScroll.OfferBoxesList) box.Selected.Value = false;
                });
        }

        /// <summary>
        /// Shrinks the panel to zero over 0.35 s on unscaled time. The scale is then restored to
        /// one so the next Show animates from the correct size.
        /// </summary>
        public void Hide()
        {
            MenuSound.BagClose();
            OfferPanel.DOScale(Vector3.zero, 0.35f).SetEase(Ease.OutExpo).SetUpdate(true).OnComplete(() =>
            {
                MApplication.pause = false;
                transform.parent.gameObject.SetActive(false);
                OfferPanel.transform.localScale = Vector3.one;

                CanvasSwitcher.SwitchOffCanvas(transform.root.GetComponent<Canvas>());
                // The gift tutorial is shown only when the dino quest tutorial step is None.
                if (MyPlayer.instance.tutorial.DinoQuestTutorialStep == DinoQuestTutorialStep.None)
                    SceneTutorial.instance.tutorialController.ShowGiftTutorial();
            });
        }

        /// <summary>
        /// Selects an offer by name. LookedOffers receives whatever SelectedOffer holds at this
        /// moment, then CheckOffers runs.
        /// </summary>
        public void UpdateSelectedOffer(string offerName)
        {
            OfferChecker.Instance.OfferIndex.Value = GetOfferIndex(offerName);

            OfferChecker.Instance.LookedOffers.Add(OfferChecker.Instance.SelectedOffer.Value);
            OfferChecker.Instance.CheckOffers();
        }

        /// <summary>
        /// The index changes before LookedOffers is updated, and this handler does no bounds check
        /// of its own.
        /// </summary>
        public void BtnNextClick()
        {
            OfferChecker.Instance.OfferIndex.Value++;

            OfferChecker.Instance.LookedOffers.Add(OfferChecker.Instance.SelectedOffer.Value);
            OfferChecker.Instance.CheckOffers();
        }

        public void BtnPrevClick()
        {
            OfferChecker.Instance.OfferIndex.Value--;

            OfferChecker.Instance.LookedOffers.Add(OfferChecker.Instance.SelectedOffer.Value);
            OfferChecker.Instance.CheckOffers();
        }

        /// <summary>
        /// Returns the position of the first presented offer whose Name equals offerName. Otherwise
        /// it returns 0; for example, "" matches nothing and gives 0.
        /// </summary>
        public int GetOfferIndex(string offerName)
        {
            if (OfferChecker.Instance.PresentedOffers == null) return 0;

            var presentOffers = new List<Offer>(OfferChecker.Instance.PresentedOffers);
            var foundOffer = presentOffers.Find(x => x.Name == offerName);
            return foundOffer != null ? new List<Offer>(OfferChecker.Instance.PresentedOffers).IndexOf(foundOffer) : 0;
        }

        /// <summary>
        /// Returns "RU" for Russian and "EN" for every other language.
        /// </summary>
        private static string GetLang()
        {
            if (Localization.instance.Lang == Language.RU) return "RU";
            return "EN";
        }

        /// <summary>
        /// On quit, _disposables and _timerDispose are cleared; _rewardedTimer is not cleared here.
        /// </summary>
        private void OnApplicationQuit()
        {
            _disposables.Clear();
            _timerDispose.Clear();
        }

        /// <summary>
        /// Disposes all three timer collections when a scene unloads, then unsubscribes itself.
        /// </summary>
        private void ClearDisposables(Scene CurrentScene)
        {
            _disposables.Clear();
            _timerDispose.Clear();
            _rewardedTimer.Clear();
            SceneManager.sceneUnloaded -= ClearDisposables;
        }
    }
}
