/*
 * Decides which shop offers the player sees and when, keeps the player's offer state, and hands
 * out offer rewards. Offer definitions come from ParseObjects. LoadOffers copies the saved player
 * state into the lists on this component and merges new or changed definitions into the cache.
 * CheckOffers then runs once at menu start, or every second in game: it moves cached timed offers,
 * weighted auto offers and subscriptions into the active lists when their conditions pass, removes
 * offers that expired or ran out, and rebuilds the sorted PresentedOffers shown by OfferPanel.
 * Purchases go through CheckBuyOffer and rewards come from GetGoodsCollections. Most card and
 * reward helpers read SelectedOffer, so an offer must be selected before they are called.
 */
using DG.Tweening;
using Survival.Incendent;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Survival.Interface.Game.Offer
{
	/// <summary>
	/// Most reactive fields are created in Init or MenuInit, so they are null until one of those
	/// has run; CardIntervalNum is the exception, as it is created with the component.
	/// </summary>
	public class OfferChecker : MonoBehaviour
	{
		/// <summary>
		/// Treats two offers as the same when their Name strings match, so a reloaded or updated
		/// copy still matches the entry in BuyedOffers, LookedOffers or ExpiredOffers. A null on
		/// either side is never equal, not even to another null, and a null offer or null name
		/// hashes to 0.
		/// </summary>
		public class OfferNameComparer : IEqualityComparer<Offer>
		{
			public bool Equals(Offer x, Offer y)
			{
				if (x == null || y == null)
				{
					return false;
				}
				return x.Name == y.Name;
			}
			public int GetHashCode(Offer offer)
			{
				if (object.ReferenceEquals(offer, null))
				{
					return 0;
				}
				return (offer.Name != null) ? offer.Name.GetHashCode() : 0;
			}
		}
		/// <summary>
		/// Same name-only rule as OfferNameComparer, for timed offers; used to skip timed offers
		/// that are already cached or running.
		/// </summary>
		public class TimedOfferNameComparer : IEqualityComparer<TimedOffer>
		{
			public bool Equals(TimedOffer x, TimedOffer y)
			{
				if (x == null || y == null)
				{
					return false;
				}
				return x.Name == y.Name;
			}
			public int GetHashCode(TimedOffer offer)
			{
				if (object.ReferenceEquals(offer, null))
				{
					return 0;
				}
				return (offer.Name != null) ? offer.Name.GetHashCode() : 0;
			}
		}
		/// <summary>
		/// Same name-only rule as OfferNameComparer, for subscriptions.
		/// </summary>
		public class SubscriptionNameComparer : IEqualityComparer<Subscription>
		{
			public bool Equals(Subscription x, Subscription y)
			{
				if (x == null || y == null)
				{
					return false;
				}
				return x.Name == y.Name;
			}
			public int GetHashCode(Subscription offer)
			{
				if (object.ReferenceEquals(offer, null))
				{
					return 0;
				}
				return (offer.Name != null) ? offer.Name.GetHashCode() : 0;
			}
		}
		/// <summary>
		/// Same name-only rule as OfferNameComparer, for auto offers; used to match offers across
		/// cached collections, config collections and ActiveAutoOffers.
		/// </summary>
		public class AutoOfferNameComparer : IEqualityComparer<AutoOffer>
		{
			public bool Equals(AutoOffer x, AutoOffer y)
			{
				if (x == null || y == null)
				{
					return false;
				}
				return x.Name == y.Name;
			}
			public int GetHashCode(AutoOffer offer)
			{
				if (object.ReferenceEquals(offer, null))
				{
					return 0;
				}
				return (offer.Name != null) ? offer.Name.GetHashCode() : 0;
			}
		}
		/// <summary>
		/// Same name-only rule as OfferNameComparer, for scroll models.
		/// </summary>
		public class OfferModelComparer : IEqualityComparer<OfferScroll.OfferModel>
		{
			public bool Equals(OfferScroll.OfferModel x, OfferScroll.OfferModel y)
			{
				if (x == null || y == null)
				{
					return false;
				}
				return x.Name == y.Name;
			}
			public int GetHashCode(OfferScroll.OfferModel offer)
			{
				if (object.ReferenceEquals(offer, null))
				{
					return 0;
				}
				return (offer.Name != null) ? offer.Name.GetHashCode() : 0;
			}
		}
		/// <summary>
		/// Orders offers for display. Offers with a Sort value come first, in ascending order,
		/// followed by offers without one. Among those, an AutoOffer is placed before a TimedOffer,
		/// and any other pair counts as equal. Example: Sort 2, Sort 5, an unsorted auto offer and
		/// an unsorted timed offer come out in that order. List.Sort is not stable, so equal offers
		/// may swap places between calls.
		/// </summary>
		public class OfferSortComparer : IComparer<Offer>
		{
			public int Compare(Offer x, Offer y)
			{
				if (x.Sort == null)
				{
					if (y.Sort == null)
					{
						AutoOffer autoOffer;
						TimedOffer timedOffer;
						if (CastHelper.Cast<AutoOffer>(x, out autoOffer) && CastHelper.Cast<TimedOffer>(y, out timedOffer))
						{
							return -1;
						}
						else if (CastHelper.Cast<TimedOffer>(x, out timedOffer) && CastHelper.Cast<AutoOffer>(y, out autoOffer))
						{
							return 1;
						}
						else
						{
							return 0;
						}
					}
					else
					{
						return 1;
					}
				}
				else if (y.Sort == null)
				{
					return -1;
				}
				else if (x.Sort.Value == y.Sort.Value)
				{
					return 0;
				}
				else if (x.Sort.Value < y.Sort.Value)
				{
					return -1;
				}
				else if (x.Sort.Value > y.Sort.Value)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}
		/// <summary>
		/// True while some active timed offer, auto offer or subscription is not in LookedOffers;
		/// in game it shows and pulses OfferIndicatorObject.
		/// </summary>
		private UniRx.BoolReactiveProperty _notLookedOffers;

		/// <summary>
		/// True when at least one auto offer or timed offer is active; subscriptions alone do not
		/// set it. In game it toggles OfferButtonObject.
		/// </summary>
		public BoolReactiveProperty HasOffers;
		public GameObject OfferButtonObject;
		public GameObject OfferIndicatorObject;
		public Sprite BoxWithoutCheckSprite;
		public Sprite BoxWithCheckSprite;
		/// <summary>
		/// First launch time in UTC, kept in the saved data; every AfterStart delay counts from it.
		/// </summary>
		[HideInInspector]
		public DateTime FirstTimeLaunch;
		/// <summary>
		/// Timed offers running now. TimedOfferCheck fills it from CachedTimedOffers and
		/// CheckRemoveOffers thins it.
		/// </summary>
		[HideInInspector]
		public List<TimedOffer> CurrentTimedOffers;
		/// <summary>
		/// Subscriptions that have fired. They stay in this list, because CheckOffers passes only
		/// the timed and auto lists to CheckRemoveOffers.
		/// </summary>
		[HideInInspector]
		public List<Subscription> CurrentSubscriptions;
		/// <summary>
		/// Every timed offer known to the player, with per-player state such as chain times;
		/// TimedOfferCheck draws from this pool.
		/// </summary>
		[HideInInspector]
		public List<TimedOffer> CachedTimedOffers;
		/// <summary>
		/// Every subscription known to the player; SubscriptionsCheck draws from this pool.
		/// </summary>
		[HideInInspector]
		public List<Subscription> CachedSubscriptions;
		/// <summary>
		/// Purchased offers, one entry per name. Its ObserveAdd stream triggers CheckChain, and
		/// membership decides card state and one-buy filtering.
		/// </summary>
		[HideInInspector]
		public ReactiveCollection<Offer> BuyedOffers;
		/// <summary>
		/// Offers the player has looked at, compared by name when _notLookedOffers is computed.
		/// </summary>
		[HideInInspector]
		public List<Offer> LookedOffers;
		/// <summary>
		/// Auto offers shown now. Each AutoOfferFire pass swaps a collection's active entry for a
		/// new pick.
		/// </summary>
		[HideInInspector]
		public List<AutoOffer> ActiveAutoOffers;
		/// <summary>
		/// Weighted auto-offer collections with their NextStart times, copied from saved data and
		/// extended from the config.
		/// </summary>
		[HideInInspector]
		public List<IndividualOffersCollection> CachedAutoOfferLists;
		/// <summary>
		/// Read by the OneVision checks: an offer with OneVision set whose name is listed here does
		/// not fire again.
		/// </summary>
		[HideInInspector]
		public List<Offer> ExpiredOffers;
		public PanelOfferBuy OfferPanel;
		/// <summary>
		/// Set by Init or MenuInit; the card and reward helpers below go through it instead of
		/// this.
		/// </summary>
		public static OfferChecker Instance;
		/// <summary>
		/// Index into PresentedOffers; in game, changing it selects that offer, moves the scroll
		/// and runs CheckOffers.
		/// </summary>
		public IntReactiveProperty OfferIndex;
		/// <summary>
		/// Offer shown in the panel now; the card, claim and reward helpers read it instead of
		/// taking an offer argument.
		/// </summary>
		public ReactiveProperty<Offer> SelectedOffer;
		/// <summary>
		/// Sorted list of active offers. CheckOffers replaces the whole collection on each pass, so
		/// read the property afresh instead of keeping an old instance.
		/// </summary>
		public ReactiveCollection<Offer> PresentedOffers;
		/// <summary>
		/// 0 while the selected card offer is not bought; otherwise its 1-based current interval
		/// from GetInterval.
		/// </summary>
		public IntReactiveProperty CardIntervalNum = new IntReactiveProperty();
		/// <summary>
		/// Holds the one-second CheckOffers timer; it is cleared on quit.
		/// </summary>
		private readonly CompositeDisposable _disposables = new CompositeDisposable();
		/// <summary>
		/// Holds only the latest BuyedOffers add subscription made by CheckOffers.
		/// </summary>
		private readonly CompositeDisposable _chainSubscription = new CompositeDisposable();
		/// <summary>
		/// True only when all three conditions hold: AfterStart seconds have passed since first
		/// launch, the offer's StartTime is reached, and its EndTime has not yet passed. Example:
		/// AfterStart 600 with first launch at 12:00 holds the offer back until 12:10, even inside
		/// its window.
		/// </summary>
		public bool StartEndTimesCheck(Offer offer, DateTime time)
		{
			return time >= this.FirstTimeLaunch.Add(TimeSpan.FromSeconds((double)offer.TimeParams.AfterStart)) && time >= offer.TimeParams.StartTime && offer.TimeParams.EndTime >= time;
		}
		/// <summary>
		/// Decides whether an offer still has something to give. No ValuableRewards, or no reward
		/// with InStock set, gives true. Otherwise the first limited reward that is still available
		/// returns true at once: an item whose InStock exceeds the owned count, GOLD or CRYSTAL_EGG
		/// whose InStock exceeds the balance, or a pet with positive InStock that is not yet tamed.
		/// If every limited reward is used up, the result is false. Example: InStock 3 with 2 owned
		/// passes; with 3 owned the item is spent.
		/// </summary>
		public bool InstockCheck(Offer offer)
		{
			if (offer.ValuableRewards == null)
			{
				return true;
			}
			else
			{
				bool hasLimitedReward = false;
				if (offer.ValuableRewards.Items != null)
				{
					ShopTemplateActionsItems[] items = offer.ValuableRewards.Items;
					for (int i = 0; i < items.Length; i++)
					{
						ShopTemplateActionsItems shopTemplateActionsItems = items[i];
						if (shopTemplateActionsItems.InStock != null)
						{
							int itemCountByTemplateId = MyPlayer.instance.items.GetItemCountByTemplateId(shopTemplateActionsItems.name);
							int? inStock = shopTemplateActionsItems.InStock;
							if (inStock != null && inStock.Value > itemCountByTemplateId)
							{
								return true;
							}
							hasLimitedReward = true;
						}
					}
				}
				if (offer.ValuableRewards.Money != null)
				{
					ShopTemplateActionsMoney[] money = offer.ValuableRewards.Money;
					for (int j = 0; j < money.Length; j++)
					{
						ShopTemplateActionsMoney shopTemplateActionsMoney = money[j];
						if (shopTemplateActionsMoney.InStock != null)
						{
							string name = shopTemplateActionsMoney.name;
							float? stock = null;
							if (name != null)
							{
								int? inStock2;
								if (!(name == "GOLD"))
								{
									// Money other than GOLD and CRYSTAL_EGG is skipped by
									// continue, so it neither passes the check nor marks the offer
									// as limited.
									if (!(name == "CRYSTAL_EGG"))
									{
										continue;
									}
									inStock2 = shopTemplateActionsMoney.InStock;
									stock = (inStock2 != null) ? new float?((float)inStock2.GetValueOrDefault()) : null;
									if (stock != null && stock.Value > Balance.crystalEgg)
									{
										return true;
									}
								}
								else
								{
									inStock2 = shopTemplateActionsMoney.InStock;
									stock = (inStock2 != null) ? new float?((float)inStock2.GetValueOrDefault()) : null;
									if (stock != null && stock.Value > Balance.golds)
									{
										return true;
									}
								}
								hasLimitedReward = true;
							}
						}
					}
				}
				if (offer.ValuableRewards.Pet != null)
				{
					ShopTemplateActionsPet[] pet = offer.ValuableRewards.Pet;
					for (int k = 0; k < pet.Length; k++)
					{
						ShopTemplateActionsPet shopTemplateActionsPet = pet[k];
						if (shopTemplateActionsPet.InStock != null)
						{
							bool isTamed = MyPlayer.instance.petCollection.isTame(shopTemplateActionsPet.name);
							int? inStock = shopTemplateActionsPet.InStock;
							if (inStock != null && inStock.Value > 0 && !isTamed)
							{
								return true;
							}
							hasLimitedReward = true;
						}
					}
				}
				if (hasLimitedReward)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}
		/// <summary>
		/// Returns the later of two end times. The card end exists only for a bought offer with a
		/// card: CardStart plus IntervalDuration times Quantity, or TimeParams.EndTime when the
		/// card has no Quantity; otherwise it is DateTime.MinValue, so the offer end wins. The
		/// offer end is EndTime when Duration is null, ActualStartTime plus Duration when Duration
		/// is positive, and a year-3000 date when Duration is zero, which keeps the offer open.
		/// Example: a card bought at 10:00 with 3600-second intervals and Quantity 5 ends at 15:00,
		/// even if the offer ended earlier.
		/// </summary>
		public DateTime EndTime(Offer offer, DateTime time)
		{
			DateTime cardEnd;
			if (this.BuyedOffers.Contains<Offer>(offer, new OfferChecker.OfferNameComparer()) && offer.Card != null)
			{
				if (offer.Card.Quantity != null)
				{
					cardEnd = offer.Card.CardStart.AddSeconds((double)(offer.Card.IntervalDuration * offer.Card.Quantity.Value));
				}
				else
				{
					cardEnd = offer.TimeParams.EndTime;
				}
			}
			else
			{
				cardEnd = DateTime.MinValue;
			}
			DateTime offerEnd;
			if (offer.TimeParams.Duration == null)
			{
				offerEnd = offer.TimeParams.EndTime;
			}
			else if (offer.TimeParams.Duration.Value < float.Epsilon)
			{
				offerEnd = new DateTime(3000, 1, 1);
			}
			else
			{
				offerEnd = offer.TimeParams.ActualStartTime.AddSeconds((double)offer.TimeParams.Duration.Value);
			}
			if (offerEnd > cardEnd)
			{
				return offerEnd;
			}
			else
			{
				return cardEnd;
			}
		}
		/// <summary>
		/// Time left in the current card interval. CheckCardInterval first refreshes
		/// CardIntervalNum. The interval end is the card start (CardStart with a Quantity,
		/// otherwise TimeParams.StartTime) plus the selected offer's IntervalDuration times that
		/// number. Example: start 10:00, 3600-second intervals, interval 2 and now 11:20 give 40
		/// minutes. Throws when the selected offer has no card.
		/// </summary>
		public TimeSpan EndInterval(Offer offer, DateTime time)
		{
			this.CheckCardInterval();
			DateTime intervalEnd;
			if (offer.Card.Quantity != null)
			{
				intervalEnd = offer.Card.CardStart.AddSeconds((double)(this.SelectedOffer.Value.Card.IntervalDuration * this.CardIntervalNum.Value));
			}
			else
			{
				intervalEnd = offer.TimeParams.StartTime.AddSeconds((double)(this.SelectedOffer.Value.Card.IntervalDuration * this.CardIntervalNum.Value));
			}
			return intervalEnd - time;
		}
		/// <summary>
		/// Negative once EndTime has passed; DurationCheck needs it to be positive.
		/// </summary>
		public TimeSpan LeftDuration(Offer offer, DateTime time)
		{
			DateTime d = this.EndTime(offer, time);
			return d - time;
		}
		/// <summary>
		/// Duration-based offers count from the moment they fired (ActualStartTime); window offers
		/// count from the configured StartTime.
		/// </summary>
		public DateTime StartTime(Offer offer)
		{
			if (offer.TimeParams.Duration == null)
			{
				return offer.TimeParams.StartTime;
			}
			else
			{
				return offer.TimeParams.ActualStartTime;
			}
		}
		public TimeSpan AfterStartTime(Offer offer, DateTime time)
		{
			DateTime d = this.StartTime(offer);
			return time - d;
		}
		/// <summary>
		/// True while the offer has started and still has time left. On failure, an offer with a
		/// positive ad Count also gets a new ad delay and one less CurrentCount through
		/// AdsPropertyDelayCountSets, so calling this has side effects.
		/// </summary>
		public bool DurationCheck(Offer offer, DateTime time)
		{
			if (this.AfterStartTime(offer, time) >= TimeSpan.Zero && this.LeftDuration(offer, time) > TimeSpan.Zero)
			{
				return true;
			}
			else
			{
				if (offer.AdsProperty != null && offer.AdsProperty.Count > 0f)
				{
					this.AdsPropertyDelayCountSets(offer);
				}
				return false;
			}
		}
		public bool OneBuyCheck(Offer offer)
		{
			return offer.OneBuy;
		}
		public bool NoAdsCheck(Offer offer)
		{
			return offer.IsNoAds;
		}
		public bool OneVisionCheck(Offer offer)
		{
			return offer.OneVision;
		}
		/// <summary>
		/// True when at least one simple reward array is non-empty; this decides whether
		/// GetGoodsCollections draws from SimpleRewards or from ValuableRewards.
		/// </summary>
		public bool SimpleRewardCheck(Offer offer)
		{
			if (offer.SimpleRewards == null)
			{
				return false;
			}
			else if (offer.SimpleRewards.Items != null && offer.SimpleRewards.Items.Length > 0)
			{
				return true;
			}
			else if (offer.SimpleRewards.Money != null && offer.SimpleRewards.Money.Length > 0)
			{
				return true;
			}
			else if (offer.SimpleRewards.Pet != null && offer.SimpleRewards.Pet.Length > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Decides whether a cached timed offer should start now. The checks run in order, and the
		/// first that fails returns false: already running, one-buy and already bought, a no-ads
		/// offer after ads were removed, one-vision and expired, a real-money product not
		/// initialised in MyIAP, out of stock. A chained offer then fires only after its ChainName
		/// offer was bought and CurrentChainTime has passed, and it skips the start and end window.
		/// Any other offer needs StartEndTimesCheck.
		/// </summary>
		public bool TimedOfferFire(TimedOffer timedOffer, DateTime time)
		{
			if (this.CurrentTimedOffers.Contains(timedOffer, new OfferChecker.TimedOfferNameComparer()))
			{
				return false;
			}
			else if (timedOffer.OneBuy && this.BuyedOffers.Contains(timedOffer, new OfferChecker.OfferNameComparer()))
			{
				return false;
			}
			else if (timedOffer.IsNoAds && Balance.noAds)
			{
				return false;
			}
			else if (timedOffer.OneVision && this.ExpiredOffers.Contains(timedOffer, new OfferChecker.OfferNameComparer()))
			{
				return false;
			}
			else if (timedOffer.Currency == Currency.REAL && !MyIAP.instance.GetProductIsInit(timedOffer.Name))
			{
				return false;
			}
			else if (!this.InstockCheck(timedOffer))
			{
				return false;
			}
			else if (timedOffer.ChainParams != null && timedOffer.ChainParams.ChainName != string.Empty)
			{
				List<Offer> matchedOffer = (from q in this.BuyedOffers.AsEnumerable<Offer>()
				where q.Name == timedOffer.ChainParams.ChainName
				select q).ToList<Offer>();
				if (matchedOffer.Any<Offer>() && time > timedOffer.ChainParams.CurrentChainTime)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else if (this.StartEndTimesCheck(timedOffer, time))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Runs when an offer is added to BuyedOffers. Every cached timed offer whose ChainName is
		/// the bought offer gets CurrentChainTime set to now plus a delay: TimeMin when TimeMax is
		/// zero, otherwise a random value between TimeMin and TimeMax. Example: TimeMin 60 with
		/// TimeMax 0 lets the chained offer fire a minute after the purchase. Subscriptions are not
		/// rescheduled here.
		/// </summary>
		private void CheckChain(DateTime now, Offer offer)
		{
			List<TimedOffer> matchedOffer = (from q in this.CachedTimedOffers.AsEnumerable<TimedOffer>()
			where q.ChainParams != null && q.ChainParams.ChainName == offer.Name
			select q).ToList<TimedOffer>();
			foreach (TimedOffer current in matchedOffer)
			{
				float delay = (Math.Abs(current.ChainParams.TimeMax) < float.Epsilon) ? current.ChainParams.TimeMin : UnityEngine.Random.Range(current.ChainParams.TimeMin, current.ChainParams.TimeMax);
				current.ChainParams.CurrentChainTime = now.AddSeconds((double)delay);
			}
		}
		/// <summary>
		/// Starts every cached timed offer that passes TimedOfferFire. ActualStartTime is set to
		/// now, so Duration counts from this moment. The already-running check in TimedOfferFire
		/// keeps the list free of name duplicates.
		/// </summary>
		private void TimedOfferCheck()
		{
			DateTime timeUTC = MyNetworkTime.Instance.GetTimeUTC();
			foreach (TimedOffer current in this.CachedTimedOffers)
			{
				if (this.TimedOfferFire(current, timeUTC))
				{
					current.TimeParams.ActualStartTime = timeUTC;
					current.ActiveNow = true;
					this.CurrentTimedOffers.Add(current);
				}
			}
		}
		/// <summary>
		/// Uses the same filters as TimedOfferFire, except that an offer that is already active is
		/// rejected by name and there is no chain rule. That rejection also keeps the offer that is
		/// active now out of the next weighted draw.
		/// </summary>
		public bool AutoOfferConditionsCheck(AutoOffer offer, DateTime time)
		{
			if (Balance.noAds && offer.IsNoAds)
			{
				return false;
			}
			else if (offer.OneBuy && this.BuyedOffers.Contains(offer, new OfferChecker.OfferNameComparer()))
			{
				return false;
			}
			else if (offer.OneVision && this.ExpiredOffers.Contains(offer, new OfferChecker.OfferNameComparer()))
			{
				return false;
			}
			else if (this.ActiveAutoOffers.Contains(offer, new OfferChecker.AutoOfferNameComparer()))
			{
				return false;
			}
			else if (offer.Currency == Currency.REAL && !MyIAP.instance.GetProductIsInit(offer.Name))
			{
				return false;
			}
			else if (!this.InstockCheck(offer))
			{
				return false;
			}
			// Once the common after-start delay is over, the offer's own delay is waived but not its
			// start and end times.
			else if (time >= this.FirstTimeLaunch.AddSeconds((double)ParseObjects.instance.Offers.AfterStart) && time >= offer.TimeParams.StartTime && offer.TimeParams.EndTime >= time)
			{
				return true;
			}
			else if (this.StartEndTimesCheck(offer, time))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Picks one auto offer from a collection once its NextStart has come. Eligible offers get
		/// cumulative upper bounds from their Weight, and a roll in [0, total] selects the first
		/// bound that is not below it. Example: weights 2, 3 and 5 give bounds 2, 5 and 10; a roll
		/// of 4.2 picks the second offer. The collection's previous active offer is dropped from
		/// ActiveAutoOffers before the draw, even when no offer is eligible and nothing replaces
		/// it.
		/// </summary>
		public void AutoOfferFire(IndividualOffersCollection collection, DateTime time)
		{
			if (time < collection.NextStart)
			{
				return;
			}

			float totalWeight = 0f;
			List<float> upperBounds = new List<float>();
			List<AutoOffer> candidates = new List<AutoOffer>();
			foreach (AutoOffer current in collection.IndividualAutoOffers)
			{
				if (this.AutoOfferConditionsCheck(current, time))
				{
					float upperBound = totalWeight + current.Weight;
					candidates.Add(current);
					upperBounds.Add(upperBound);
					totalWeight = upperBound;
				}
			}
			// Only the first active offer found from this collection is switched off.
			List<AutoOffer> matchedOffer = (from q in collection.IndividualAutoOffers.Intersect(this.ActiveAutoOffers, new OfferChecker.AutoOfferNameComparer())
			select q).ToList<AutoOffer>();
			if (matchedOffer.Any<AutoOffer>())
			{
				AutoOffer autoOffer = matchedOffer.First<AutoOffer>();
				autoOffer.ActiveNow = false;
				this.ActiveAutoOffers.Remove(autoOffer);
			}
			float roll = UnityEngine.Random.Range(0f, totalWeight);
			if (upperBounds.Count < 1)
			{
				return;
			}
			// If all weights are 0, the roll is 0 and the first candidate wins. The roll cannot
			// exceed the last bound, so the index stays in range.
			int i = 0;
			while (roll > upperBounds[i])
			{
				i++;
			}
			candidates[i].ActiveNow = true;
			candidates[i].TimeParams.ActualStartTime = MyNetworkTime.Instance.GetTimeUTC();
			// The variable is reused for the collection's down time: DownTimeMin when DownTimeMax
			// is zero, otherwise a random value between the two.
			roll = ((collection.DownTimeMax < float.Epsilon) ? collection.DownTimeMin : UnityEngine.Random.Range(collection.DownTimeMin, collection.DownTimeMax));
			// NextStart is the chosen offer's end plus the down time. For an offer without
			// Duration it is TimeParams.EndTime, with no down time added. Example: Duration 1800
			// and down time 600 allow the next draw 40 minutes after this one.
			if (candidates[i].TimeParams.Duration == null)
			{
				collection.NextStart = candidates[i].TimeParams.EndTime;
			}
			else
			{
				collection.NextStart = candidates[i].TimeParams.ActualStartTime.AddSeconds((double)candidates[i].TimeParams.Duration.Value).AddSeconds((double)roll);
			}
			this.ActiveAutoOffers.Add(candidates[i]);
		}
		private void AutoOfferCheck()
		{
			// One UTC time is used for all collections, so they are judged against the same
			// moment.
			DateTime timeUTC = MyNetworkTime.Instance.GetTimeUTC();
			foreach (IndividualOffersCollection current in CachedAutoOfferLists)
			{
				this.AutoOfferFire(current, timeUTC);
			}
		}
		/// <summary>
		/// Works like TimedOfferFire, but the IAP product must be initialised whatever the
		/// currency, and there are no one-buy or one-vision checks.
		/// </summary>
		public bool SubscriptionFire(Subscription subscription, DateTime time)
		{
			if (this.CurrentSubscriptions.Contains(subscription, new OfferChecker.SubscriptionNameComparer()))
			{
				return false;
			}
			else if (subscription.IsNoAds && Balance.noAds)
			{
				return false;
			}
			else if (!MyIAP.instance.GetProductIsInit(subscription.Name))
			{
				return false;
			}
			else if (!this.InstockCheck(subscription))
			{
				return false;
			}
			else if (subscription.ChainParams != null && subscription.ChainParams.ChainName != string.Empty)
			{
				List<Offer> matchedOffer = (from q in this.BuyedOffers.AsEnumerable<Offer>()
				where q.Name == subscription.ChainParams.ChainName
				select q).ToList<Offer>();
				if (matchedOffer.Any<Offer>() && time > subscription.ChainParams.CurrentChainTime)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else if (this.StartEndTimesCheck(subscription, time))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Starts every cached subscription that passes SubscriptionFire and stamps its
		/// ActualStartTime with now.
		/// </summary>
		private void SubscriptionsCheck()
		{
			DateTime timeUTC = MyNetworkTime.Instance.GetTimeUTC();
			foreach (Subscription current in this.CachedSubscriptions)
			{
				if (this.SubscriptionFire(current, timeUTC))
				{
					current.TimeParams.ActualStartTime = timeUTC;
					current.ActiveNow = true;
					this.CurrentSubscriptions.Add(current);
				}
			}
		}
		/// <summary>
		/// Records the interval number as claimed. ClaimButtonStateCheck shows Locked for it until
		/// a new purchase clears the list in CheckBuyOffer.
		/// </summary>
		public void ClaimCard(Offer offer, int number)
		{
			offer.Card.ClaimedIntervals.Add(number);
		}
		/// <summary>
		/// Collects the card rewards tagged with the given interval. If that interval has none, it
		/// steps back one interval at a time until rewards are found or the number reaches 0.
		/// Example: called with 3 when only interval 1 has rewards, it tries 3, 2 and 1 and returns
		/// the rewards of 1. Called with 0 or 1, it makes a single pass. The outputs are never null
		/// but may all be empty.
		/// </summary>
		public void CheckCard(Offer offer, int number, out ShopTemplateActionsItems[] items, out ShopTemplateActionsMoney[] moneys, out ShopTemplateActionsPet[] pets)
		{
			while (true)
			{
				if (offer.Card.Items == null)
				{
					items = new ShopTemplateActionsItems[0];
				}
				else
				{
					items = (from q in offer.Card.Items
					where q.IntervalNumber == number
					select q).ToArray<ShopTemplateActionsItems>();
				}
				if (offer.Card.Money == null)
				{
					moneys = new ShopTemplateActionsMoney[0];
				}
				else
				{
					moneys = (from q in offer.Card.Money
					where q.IntervalNumber == number
					select q).ToArray<ShopTemplateActionsMoney>();
				}
				if (offer.Card.Pet == null)
				{
					pets = new ShopTemplateActionsPet[0];
				}
				else
				{
					pets = (from q in offer.Card.Pet
					where q.IntervalNumber == number
					select q).ToArray<ShopTemplateActionsPet>();
				}
				// The decrement comes before the test, so counting down from a higher number stops
				// after interval 1 and never reaches interval 0.
				number--;
				if (number <= 0 || (items.Length != 0 || moneys.Length != 0 || pets.Length != 0))
				{
					break;
				}
			}
		}
		/// <summary>
		/// Cards with a Quantity run from CardStart, which is set at purchase; cards without one
		/// run from the offer's configured StartTime.
		/// </summary>
		public DateTime CardStartTime(Offer offer)
		{
			if (offer.Card.Quantity == null)
			{
				return offer.TimeParams.StartTime;
			}
			else
			{
				return offer.Card.CardStart;
			}
		}
		public TimeSpan CardAfterStartTime(Offer offer, DateTime time)
		{
			DateTime d = this.CardStartTime(offer);
			return time - d;
		}
		/// <summary>
		/// Returns the smallest interval number n, starting at 1, for which n times
		/// IntervalDuration reaches the time since the selected offer's card start. Example:
		/// IntervalDuration 3600 with 5000 seconds elapsed gives 2; any elapsed time up to 3600
		/// seconds, or a time before the start, gives 1.
		/// </summary>
		public int GetInterval()
		{
			TimeSpan timeSpan = this.CardAfterStartTime(this.SelectedOffer.Value, MyNetworkTime.Instance.GetTimeUTC());
			int interval = 1;
			while (TimeSpan.FromSeconds((double)(this.SelectedOffer.Value.Card.IntervalDuration * interval)) < timeSpan)
			{
				interval++;
			}
			return interval;
		}
		/// <summary>
		/// Refreshes CardIntervalNum for the selected offer: 0 when it is not bought, otherwise
		/// GetInterval. Throws when the selected offer has no card. A changed value notifies
		/// CardIntervalNum subscribers, which redraw the panel in game.
		/// </summary>
		public void CheckCardInterval()
		{
			if (this.SelectedOffer.Value.Card == null)
			{
				throw new Exception("There is no Card!");
			}
			if (!this.BuyedOffers.Contains(this.SelectedOffer.Value, new OfferChecker.OfferNameComparer()))
			{
				this.CardIntervalNum.Value = 0;
			}
			else
			{
				this.CardIntervalNum.Value = this.GetInterval();
			}
		}
		/// <summary>
		/// Acts only on auto offers. The first cached collection that contains the offer by name
		/// gets NextStart set to now plus its down time, so the collection waits before it draws
		/// again. Any other offer type returns at once.
		/// </summary>
		private void ResetAutoOfferList(Offer offer)
		{
			AutoOffer autoOffer;
			if (!CastHelper.Cast<AutoOffer>(offer, out autoOffer))
			{
				return;
			}
			List<IndividualOffersCollection> collections = (from q in this.CachedAutoOfferLists
			where q.IndividualAutoOffers.Contains(autoOffer, new OfferChecker.AutoOfferNameComparer())
			select q).ToList<IndividualOffersCollection>();
			if (collections.Any<IndividualOffersCollection>())
			{
				float delay = (collections[0].DownTimeMax < float.Epsilon) ? collections[0].DownTimeMin : UnityEngine.Random.Range(collections[0].DownTimeMin, collections[0].DownTimeMax);
				collections[0].NextStart = MyNetworkTime.Instance.GetTimeUTC().AddSeconds((double)delay);
			}
		}
		/// <summary>
		/// Records a purchase. For a non-timed offer, the owning auto collection's timer is
		/// restarted and an auto offer's ActualStartTime is cleared to MinValue. The offer is added
		/// to BuyedOffers only if its name is new; that add fires the ObserveAdd subscription made
		/// in CheckOffers, which schedules chained offers. SaveAllOffers then copies the state to
		/// ParseObjects.
		/// </summary>
		public void CheckBuyOffer(Offer buyedOffer)
		{
			TimedOffer timedOffer;
			if (!CastHelper.Cast<TimedOffer>(buyedOffer, out timedOffer))
			{
				this.ResetAutoOfferList(buyedOffer);
				AutoOffer autoOffer;
				if (CastHelper.Cast<AutoOffer>(buyedOffer, out autoOffer))
				{
					autoOffer.TimeParams.ActualStartTime = DateTime.MinValue;
				}
			}
			if (!this.BuyedOffers.Contains(buyedOffer, new OfferChecker.OfferNameComparer()))
			{
				this.BuyedOffers.Add(buyedOffer);
			}
			// Buying a card offer restarts its card with no interval claimed, even if it was bought before.
			if (buyedOffer.Card != null)
			{
				buyedOffer.Card.CardStart = MyNetworkTime.Instance.GetTimeUTC();
				buyedOffer.Card.ClaimedIntervals.Clear();
			}
			this.SaveAllOffers();
		}
		/// <summary>
		/// True when the selected offer has at least one non-empty simple reward array; it reads
		/// Instance, not this.
		/// </summary>
		private bool CheckBuySimple()
		{
			if (OfferChecker.Instance.SelectedOffer.Value == null)
			{
				return false;
			}
			else if (OfferChecker.Instance.SelectedOffer.Value.SimpleRewards == null)
			{
				return false;
			}
			else if (!this.SimpleRewardCheck(OfferChecker.Instance.SelectedOffer.Value))
			{
				return false;
			}
			else
			{
				return true;
			}
		}
		/// <summary>
		/// Returns every action without a Weight, plus one weighted action drawn with the same
		/// cumulative-bound method as AutoOfferFire. Example: A with no weight, B with weight 1 and
		/// C with weight 3 give bounds 1 and 4; a roll of 2.5 returns A and C. A null array gives
		/// an empty result, and without weighted actions only the unweighted ones come back.
		/// </summary>
		private T[] RandomReward<T>(T[] actions) where T : ShopTemplateAction
		{
			List<T> rewards = new List<T>();
			if (actions == null)
			{
				return rewards.ToArray();
			}
			float totalWeight = 0f;
			List<float> upperBounds = new List<float>();
			List<T> weighted = new List<T>();
			foreach (T current in actions)
			{
				if (current.Weight == null)
				{
					rewards.Add(current);
				}
				else
				{
					float upperBound = totalWeight + current.Weight.Value;
					upperBounds.Add(upperBound);
					weighted.Add(current);
					totalWeight = upperBound;
				}
			}
			if (upperBounds.Count > 0)
			{
				float roll = UnityEngine.Random.Range(0f, totalWeight);
				int i = 0;
				while (roll > upperBounds[i])
				{
					i++;
				}
				rewards.Add(weighted[i]);
			}
			return rewards.ToArray();
		}
		/// <summary>
		/// Produces the rewards to hand out. For a card offer, interval 0 is read and marked
		/// claimed first. When interval 0 has no rewards, the selected offer's current interval is
		/// read and claimed instead, and CheckCard falls back to earlier intervals. Other offers
		/// draw with RandomReward from SelectedOffer's simple rewards when it has any, otherwise
		/// from its valuable rewards. The drawn actions are then sorted back into items, money and
		/// pets by type. The non-card path reads SelectedOffer, not the offer argument.
		/// </summary>
		public void GetGoodsCollections(Offer offer, out ShopTemplateActionsItems[] items, out ShopTemplateActionsMoney[] moneys, out ShopTemplateActionsPet[] pets)
		{
			Debug.Log(offer.Name);
            if (offer.Card != null)
			{
				OfferChecker.Instance.CheckCard(offer, 0, out items, out moneys, out pets);
				OfferChecker.Instance.ClaimCard(offer, 0);
				if (!items.Any<ShopTemplateActionsItems>() && !moneys.Any<ShopTemplateActionsMoney>() && !pets.Any<ShopTemplateActionsPet>())
				{
					int interval = OfferChecker.Instance.GetInterval();
					OfferChecker.Instance.CheckCard(offer, interval, out items, out moneys, out pets);
					OfferChecker.Instance.ClaimCard(offer, interval);
				}
			}
			else
			{
				ShopTemplateAction[] drawnRewards;
				if (this.CheckBuySimple())
				{
					// The three arrays are merged into one pool, so a single weighted pick spans
					// items, money and pets.
					List<ShopTemplateAction> itemActions = (OfferChecker.Instance.SelectedOffer.Value.SimpleRewards.Items == null) ? new List<ShopTemplateAction>() : new List<ShopTemplateAction>(OfferChecker.Instance.SelectedOffer.Value.SimpleRewards.Items);
					List<ShopTemplateAction> moneyActions = (OfferChecker.Instance.SelectedOffer.Value.SimpleRewards.Money == null) ? new List<ShopTemplateAction>() : new List<ShopTemplateAction>(OfferChecker.Instance.SelectedOffer.Value.SimpleRewards.Money);
					List<ShopTemplateAction> petActions = (OfferChecker.Instance.SelectedOffer.Value.SimpleRewards.Pet == null) ? new List<ShopTemplateAction>() : new List<ShopTemplateAction>(OfferChecker.Instance.SelectedOffer.Value.SimpleRewards.Pet);
					drawnRewards = this.RandomReward<ShopTemplateAction>(itemActions.Union(moneyActions).Union(petActions).ToArray<ShopTemplateAction>());
				}
				else
				{
					List<ShopTemplateAction> itemActions = (OfferChecker.Instance.SelectedOffer.Value.ValuableRewards?.Items == null) ? new List<ShopTemplateAction>() : new List<ShopTemplateAction>(OfferChecker.Instance.SelectedOffer.Value.ValuableRewards.Items);
					List<ShopTemplateAction> moneyActions = (OfferChecker.Instance.SelectedOffer.Value.ValuableRewards?.Money == null) ? new List<ShopTemplateAction>() : new List<ShopTemplateAction>(OfferChecker.Instance.SelectedOffer.Value.ValuableRewards.Money);
					List<ShopTemplateAction> petActions = (OfferChecker.Instance.SelectedOffer.Value.ValuableRewards?.Pet == null) ? new List<ShopTemplateAction>() : new List<ShopTemplateAction>(OfferChecker.Instance.SelectedOffer.Value.ValuableRewards.Pet);
					drawnRewards = this.RandomReward<ShopTemplateAction>(itemActions.Union(moneyActions).Union(petActions).ToArray<ShopTemplateAction>());
				}
				List<ShopTemplateActionsPet> petRewards = new List<ShopTemplateActionsPet>();
				List<ShopTemplateActionsItems> itemRewards = new List<ShopTemplateActionsItems>();
				List<ShopTemplateActionsMoney> moneyRewards = new List<ShopTemplateActionsMoney>();
				foreach (ShopTemplateAction current in drawnRewards)
				{
					if (current is ShopTemplateActionsItems)
					{
						itemRewards.Add(current as ShopTemplateActionsItems);
					}
					if (current is ShopTemplateActionsMoney)
					{
						moneyRewards.Add(current as ShopTemplateActionsMoney);
					}
					if (current is ShopTemplateActionsPet)
					{
						petRewards.Add(current as ShopTemplateActionsPet);
					}
				}
				items = itemRewards.ToArray();
				moneys = moneyRewards.ToArray();
				pets = petRewards.ToArray();
			}
		}
		/// <summary>
		/// Handles a finished ad view for the selected offer. It draws the rewards, reports to
		/// Analytics, starts the next ad delay and uses up one ad count, then shows the reward
		/// panel and refreshes the buy panel. The offer argument is used only for the reward draw.
		/// </summary>
		public void OnAdsShow(Offer offer)
		{
			this.GetGoodsCollections(offer, out ShopTemplateActionsItems[] shopTemplateActionsItems, out ShopTemplateActionsMoney[] shopTemplateActionsMoney, out ShopTemplateActionsPet[] shopTemplateActionsPet);
			Analytics.OfferStatistic("ADS", OfferChecker.Instance.SelectedOffer.Value.Name);
			Analytics.ShowAds("Offer", OfferChecker.Instance.SelectedOffer.Value.Name);
			OfferChecker.Instance.AdsPropertyDelayCountSets(OfferChecker.Instance.SelectedOffer.Value);
			// The spend and implement actions use the island player's position, so they are
			// recorded only while SceneIsland.instance exists.
			if (SceneIsland.instance != null)
			{
				AtomicSpend atomicSpend = new AtomicSpend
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
				AtomicActionChecker.AddAction(atomicSpend);
				AtomicImplement atomicImplement = new AtomicImplement
				{
					Time = MyNetworkTime.Instance.GetTimeUTC(),
					Position = new Coordinate
					{
						X = SceneIsland.instance.player.position.x,
						Z = SceneIsland.instance.player.position.z
					},
					What = new ActionEntityWhatOffer
					{
						Amount = 1f,
						Name = OfferChecker.Instance.SelectedOffer.Value.Name
					}
				};
				AtomicActionChecker.AddAction(atomicImplement);
			}
			this.OfferPanel.RewardPanel.Show(shopTemplateActionsItems, shopTemplateActionsMoney, shopTemplateActionsPet, OfferChecker.Instance.SelectedOffer.Value.Currency, new ActionEntityWhereFromOffer
			{
				Name = OfferChecker.Instance.SelectedOffer.Value.Name
			});
			this.OfferPanel.UpdateBuyOffer();
		}
		/// <summary>
		/// Adds config offers the player has no entry for yet: new timed offers, subscriptions and
		/// auto collections, then new auto offers inside each cached collection whose name exists
		/// in the config. Except returns distinct elements, so two config entries with the same
		/// name add only one offer.
		/// </summary>
		private void AddNewOffersToCache()
		{
			// Offers that are already cached, running or not, are excluded by name, so a saved
			// offer is not added to the cache a second time.
			IEnumerable<TimedOffer> enumerable = ParseObjects.instance.Offers.CommonDateOffers.Except<TimedOffer>(ParseObjects.instance.CurrentUserOffers.CachedTimedOffers, new OfferChecker.TimedOfferNameComparer());
			foreach (TimedOffer current in enumerable)
			{
				this.CachedTimedOffers.Add(current);
			}
			IEnumerable<Subscription> enumerable2 = ParseObjects.instance.Offers.Subscriptions.Except<Subscription>(ParseObjects.instance.CurrentUserOffers.CachedSubscriptions, new OfferChecker.SubscriptionNameComparer());
			foreach (Subscription current2 in enumerable2)
			{
				this.CachedSubscriptions.Add(current2);
			}
			IEnumerable<IndividualOffersCollection> enumerable3 = ParseObjects.instance.Offers.AutoOfferLists.Except<IndividualOffersCollection>(ParseObjects.instance.CurrentUserOffers.CachedAutoOfferLists, new IndividualOffersCollectionComparer());
			foreach (IndividualOffersCollection current3 in enumerable3)
			{
				this.CachedAutoOfferLists.Add(current3);
			}
			foreach (IndividualOffersCollection current4 in this.CachedAutoOfferLists)
			{
				// The config is looked up by collection name; when the lookup gives null, the
				// cached collection is left unchanged.
				IndividualOffersCollection individualOffersCollection = ParseObjects.instance.Offers[current4.Name];
				if (individualOffersCollection != null)
				{
					IEnumerable<AutoOffer> enumerable4 = individualOffersCollection.IndividualAutoOffers.Except<AutoOffer>(current4.IndividualAutoOffers, new OfferChecker.AutoOfferNameComparer());
					foreach (AutoOffer current5 in enumerable4)
					{
						current4.IndividualAutoOffers.Add(current5);
					}
				}
			}
		}
		/// <summary>
		/// Refreshes cached offers from the config with UpdateOfferVersion: first timed offers
		/// found in CommonDateOffers, then auto offers found in the config collection of the same
		/// name. Running timed and auto offers are updated afterwards from the refreshed cache
		/// entries, so the cache must be updated first. Subscriptions are not touched here.
		/// </summary>
		private void UpdateOffersInCache()
		{
			IEnumerable<TimedOffer> enumerable = this.CachedTimedOffers.Intersect(ParseObjects.instance.Offers.CommonDateOffers, new OfferChecker.TimedOfferNameComparer());
			foreach (TimedOffer offer in enumerable)
			{
				offer.UpdateOfferVersion(ParseObjects.instance.Offers.CommonDateOffers.ToList<TimedOffer>().Find((TimedOffer x) => x.Name == offer.Name));
			}
			foreach (IndividualOffersCollection current in this.CachedAutoOfferLists)
			{
				IndividualOffersCollection individualOffersCollection = ParseObjects.instance.Offers[current.Name];
				if (individualOffersCollection != null)
				{
					IEnumerable<AutoOffer> enumerable2 = current.IndividualAutoOffers.Intersect(individualOffersCollection.IndividualAutoOffers, new OfferChecker.AutoOfferNameComparer());
					foreach (AutoOffer offer2 in enumerable2)
					{
						offer2.UpdateOfferVersion(ParseObjects.instance.Offers[current.Name].IndividualAutoOffers.Find((AutoOffer x) => x.Name == offer2.Name));
					}
				}
			}
			using (List<TimedOffer>.Enumerator enumerator4 = this.CurrentTimedOffers.GetEnumerator())
			{
				while (enumerator4.MoveNext())
				{
					TimedOffer offer3 = enumerator4.Current;
					offer3.UpdateOfferVersion(this.CachedTimedOffers.Find((TimedOffer x) => x.Name == offer3.Name));
				}
			}
			List<AutoOffer> autoOffers = new List<AutoOffer>();
			foreach (IndividualOffersCollection current2 in this.CachedAutoOfferLists)
			{
				autoOffers.AddRange(current2.IndividualAutoOffers);
			}
			using (List<AutoOffer>.Enumerator enumerator6 = this.ActiveAutoOffers.GetEnumerator())
			{
				while (enumerator6.MoveNext())
				{
					AutoOffer offer = enumerator6.Current;
					offer.UpdateOfferVersion(autoOffers.Find((AutoOffer x) => x.Name == offer.Name));
				}
			}
		}
		/// <summary>
		/// Copies the saved lists from ParseObjects into new lists on this component. The offer
		/// objects inside are shared, so per-offer changes show up in the saved arrays, while list
		/// changes reach them only through SaveAllOffers. FirstLaunch is stamped with network time
		/// on the first run. The cache is merged with the config only when
		/// CurrentUserOffers.CheckVersion returns true.
		/// </summary>
		private void LoadOffers()
		{
			CurrentUserOffers currentUserOffers = ParseObjects.instance.CurrentUserOffers;
			this.BuyedOffers = new ReactiveCollection<Offer>(currentUserOffers.BuyedOffers);
			this.LookedOffers = new List<Offer>(currentUserOffers.LookedOffers);
			this.ActiveAutoOffers = new List<AutoOffer>(currentUserOffers.ActiveAutoOffers);
			this.CachedAutoOfferLists = new List<IndividualOffersCollection>(currentUserOffers.CachedAutoOfferLists);
			this.CachedTimedOffers = new List<TimedOffer>(currentUserOffers.CachedTimedOffers);
			this.CachedSubscriptions = new List<Subscription>(currentUserOffers.CachedSubscriptions);
			this.ExpiredOffers = new List<Offer>(currentUserOffers.ExpiredOffers);
			this.CurrentTimedOffers = new List<TimedOffer>(currentUserOffers.CurrentTimedOffers);
			this.CurrentSubscriptions = new List<Subscription>(currentUserOffers.CurrentSubscriptions);
			if (currentUserOffers.FirstLaunch == DateTime.MinValue)
			{
				currentUserOffers.FirstLaunch = MyNetworkTime.Instance.GetTimeUTC();
			}
			this.FirstTimeLaunch = currentUserOffers.FirstLaunch;
			if (CurrentUserOffers.CheckVersion(ParseObjects.instance.CurrentUserOffers, ParseObjects.instance.Offers))
			{
				this.AddNewOffersToCache();
				this.UpdateOffersInCache();
			}
		}
		/// <summary>
		/// Starts a new ad period when Period is positive and ResetTime has passed: SetTime becomes
		/// now, ResetTime moves Period seconds ahead, and CurrentCount refills to Count. Example:
		/// Period 3600 with Count 3 allows three ad views per hour. With Period 0 the count never
		/// refills.
		/// </summary>
		private void SetAds(Offer offer, DateTime now)
		{
			if (offer.AdsProperty == null)
			{
				return;
			}
			if (offer.AdsProperty.Period > float.Epsilon && now > offer.AdsProperty.ResetTime)
			{
				offer.AdsProperty.SetTime = now;
				offer.AdsProperty.ResetTime = now.AddSeconds((double)offer.AdsProperty.Period);
				offer.AdsProperty.CurrentCount = offer.AdsProperty.Count;
			}
		}
		/// <summary>
		/// Starts the pause before the next ad. DelayStop is now plus Delay, or plus a random value
		/// between Delay and DelayMax when DelayMax is positive. CurrentCount drops by one only
		/// while it is above 0.
		/// </summary>
		public void AdsPropertyDelayCountSets(Offer offer)
		{
			if (offer.AdsProperty == null)
			{
				return;
			}
			DateTime timeUTC = MyNetworkTime.Instance.GetTimeUTC();
			float delay = (offer.AdsProperty.DelayMax > float.Epsilon) ? UnityEngine.Random.Range(offer.AdsProperty.Delay, offer.AdsProperty.DelayMax) : offer.AdsProperty.Delay;
			offer.AdsProperty.DelayStop = timeUTC.AddSeconds((double)delay);
			if (offer.AdsProperty.CurrentCount > 0f)
			{
				offer.AdsProperty.CurrentCount -= 1f;
			}
		}
		/// <summary>
		/// True while the selected offer's ad cannot be watched: either its count is used up, or
		/// more than one second of delay remains. False when the offer has no ads property or Count
		/// is not positive. Example: DelayStop 30 seconds ahead gives true; 0.5 seconds ahead gives
		/// false.
		/// </summary>
		public bool CheckDelayDuration()
		{
			if (this.SelectedOffer.Value.AdsProperty == null)
			{
				return false;
			}
			else if (this.SelectedOffer.Value.AdsProperty.Count > 0f)
			{
				if (this.SelectedOffer.Value.AdsProperty.CurrentCount < 1f)
				{
					return true;
				}
				else if (this.SelectedOffer.Value.AdsProperty.DelayStop - MyNetworkTime.Instance.GetTimeUTC() < TimeSpan.FromSeconds(1.0))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// Drops active offers in five passes: offers expired by DurationCheck, ad offers with no
		/// views left unless ViewOffer is set, offers out of stock, no-ads offers after ads were
		/// removed, and one-buy offers already bought that have no card. Each removal clears
		/// ActiveNow and restarts the auto collection timer. The loops run from the end of the
		/// list, so RemoveAt does not skip the next entry.
		/// </summary>
		private void CheckRemoveOffers<T>(List<T> offerList, DateTime now) where T : Offer
		{
			for (int i = offerList.Count - 1; i > -1; i--)
			{
				if (!this.DurationCheck(offerList[i], now))
				{
					this.ResetAutoOfferList(offerList[i]);
					offerList[i].ActiveNow = false;
					offerList.RemoveAt(i);
				}
			}
			for (int j = offerList.Count - 1; j > -1; j--)
			{
				if (offerList[j].AdsProperty != null && !offerList[j].AdsProperty.ViewOffer && offerList[j].AdsProperty.Count > 0f && offerList[j].AdsProperty.CurrentCount < 1f)
				{
					this.ResetAutoOfferList(offerList[j]);
					offerList[j].ActiveNow = false;
					offerList.RemoveAt(j);
				}
			}
			for (int k = offerList.Count - 1; k > -1; k--)
			{
				// Out-of-stock offers with an ads property stay listed and only get a new ad
				// delay; the others are removed.
				if (!this.InstockCheck(offerList[k]))
				{
					if (offerList[k].AdsProperty != null)
					{
						this.AdsPropertyDelayCountSets(offerList[k]);
					}
					else
					{
						this.ResetAutoOfferList(offerList[k]);
						offerList[k].ActiveNow = false;
						offerList.RemoveAt(k);
					}
				}
			}
			for (int l = offerList.Count - 1; l > -1; l--)
			{
				if (Balance.noAds && offerList[l].IsNoAds)
				{
					this.ResetAutoOfferList(offerList[l]);
					offerList[l].ActiveNow = false;
					offerList.RemoveAt(l);
				}
			}
			for (int m = offerList.Count - 1; m > -1; m--)
			{
				// Card offers are kept by this pass, so a bought card stays listed while its
				// intervals are claimed.
				if (offerList[m].OneBuy && this.BuyedOffers.Contains(offerList[m], new OfferChecker.OfferNameComparer()) && offerList[m].Card == null)
				{
					this.ResetAutoOfferList(offerList[m]);
					offerList[m].ActiveNow = false;
					offerList.RemoveAt(m);
				}
			}
		}
		/// <summary>
		/// Chooses the selected offer's button: Buy without a card or before purchase. For a bought
		/// card it gives Locked when the current interval is already claimed, Buy once the interval
		/// number reaches Quantity, and Claim otherwise. Example: Quantity 7 gives Buy on an
		/// unclaimed interval 7 and Claim on interval 4. The claimed test comes first, so a claimed
		/// last interval shows Locked.
		/// </summary>
		public ClaimButtonState ClaimButtonStateCheck()
		{
			if (this.SelectedOffer.Value.Card == null)
			{
				return ClaimButtonState.Buy;
			}
			else if (this.BuyedOffers.Contains(this.SelectedOffer.Value, new OfferChecker.OfferNameComparer()))
			{
				this.CheckCardInterval();
				if (this.SelectedOffer.Value.Card.ClaimedIntervals.Contains(this.CardIntervalNum.Value))
				{
					return ClaimButtonState.Locked;
				}
				else if (this.SelectedOffer.Value.Card.Quantity != null && this.CardIntervalNum.Value >= this.SelectedOffer.Value.Card.Quantity.Value)
				{
					return ClaimButtonState.Buy;
				}
				else
				{
					return ClaimButtonState.Claim;
				}
			}
			else
			{
				return ClaimButtonState.Buy;
			}
		}
        /// <summary>
        /// Runs the whole offer cycle, and does nothing until network time is available. Activation
        /// runs before removal, so an offer that starts and fails in the same pass never reaches
        /// the presented list. Subscriptions are presented but never removed here, and they do not
        /// set HasOffers. The unions use default equality, then OfferSortComparer orders the
        /// result.
        /// </summary>
        public void CheckOffers()
        {
            if (!MyNetworkTime.Instance.isNetworkTime)
            {
                return;
            }
            DateTime now = MyNetworkTime.Instance.GetTimeUTC();
            this.TimedOfferCheck();
            this.AutoOfferCheck();
            this.SubscriptionsCheck();
            this.CheckRemoveOffers<TimedOffer>(this.CurrentTimedOffers, now);
            this.CheckRemoveOffers<AutoOffer>(this.ActiveAutoOffers, now);
            this.HasOffers.Value = (this.ActiveAutoOffers.Any<AutoOffer>() || this.CurrentTimedOffers.Any<TimedOffer>());
            List<Offer> timedOffers = new List<Offer>();
            foreach (TimedOffer current in this.CurrentTimedOffers)
            {
                timedOffers.Add(current);
            }
            List<Offer> autoOffers = new List<Offer>();
            foreach (AutoOffer current2 in this.ActiveAutoOffers)
            {
                autoOffers.Add(current2);
            }
            List<Offer> subscriptions = new List<Offer>();
            foreach (Subscription current3 in this.CurrentSubscriptions)
            {
                subscriptions.Add(current3);
            }
            // Not-looked is decided by name, so a reloaded copy of a looked offer still counts as
            // looked.
            IEnumerable<Offer> notLookedOffers = timedOffers.Union(autoOffers).Union(subscriptions).Except(this.LookedOffers, new OfferChecker.OfferNameComparer());
            this._notLookedOffers.Value = notLookedOffers.Any<Offer>();
            // Ad periods are refreshed only for offers that survived the removal passes.
            foreach (AutoOffer current4 in this.ActiveAutoOffers)
            {
                this.SetAds(current4, now);
            }
            foreach (TimedOffer current5 in this.CurrentTimedOffers)
            {
                this.SetAds(current5, now);
            }
            // The subscription of the previous call is replaced, so each purchase triggers
            // CheckChain once, at the time of the purchase.
            this._chainSubscription.Clear();
            this.BuyedOffers.ObserveAdd().Subscribe(delegate (CollectionAddEvent<Offer> x)
            {
                this.CheckChain(MyNetworkTime.Instance.GetTimeUTC(), x.Value);
            }).AddTo(this._chainSubscription);
            List<Offer> sortedOffers = autoOffers.Union(timedOffers).Union(subscriptions).ToList<Offer>();
            sortedOffers.Sort(new OfferChecker.OfferSortComparer());
            this.PresentedOffers = sortedOffers.ToReactiveCollection<Offer>();
            if (this.PresentedOffers.Count > 0)
            {
                // If the selected offer is gone, the selection falls back to the first entry.
                // OfferIndex may already be 0, and UniRx raises no change for an equal value, so
                // SelectedOffer is also set directly.
                if (!this.PresentedOffers.Contains(this.SelectedOffer.Value, new OfferChecker.OfferNameComparer()))
                {
                    this.OfferIndex.Value = 0;
                    this.SelectedOffer.Value = this.PresentedOffers[this.OfferIndex.Value];
                }
            }
            else
            {
                this.HasOffers.Value = false;
            }
            this.OfferPanel.UpdateOfferScroll();
        }
        private void OfferButtonShow(bool show)
		{
			this.OfferButtonObject.SetActive(show);
		}
		/// <summary>
		/// Menu variant of Init: the same setup order, but with no UI subscriptions and no timer,
		/// so CheckOffers runs once. LoadOffers must run before CheckOffers, and OfferPanel must be
		/// assigned because CheckOffers refreshes its scroll.
		/// </summary>
		public void MenuInit()
		{
			OfferChecker.Instance = this;
			this._notLookedOffers = new BoolReactiveProperty(false);
			this.HasOffers = new BoolReactiveProperty();
			this.LoadOffers();
			this.SelectedOffer = new ReactiveProperty<Offer>();
			if (this.OfferIndex == null)
			{
				this.OfferIndex = new IntReactiveProperty();
			}
			this.PresentedOffers = new ReactiveCollection<Offer>();
			this.CheckOffers();
		}
		/// <summary>
		/// In-game setup. The reactive properties are created and subscribed before LoadOffers and
		/// the first CheckOffers, so their first values already drive the UI. UniRx also delivers
		/// each current value on subscribe, which hides the indicator and the button at start.
		/// </summary>
		public void Init()
		{
			OfferChecker.Instance = this;
			this._notLookedOffers = new BoolReactiveProperty(false);
			this._notLookedOffers.Subscribe(delegate (bool x)
			{
				this.OfferIndicatorObject.SetActive(x);
				if (x)
				{
					// DOKill stops the previous pulse, so repeated true values do not stack
					// tweens. The loop never ends, swings between full and 0.8 scale, and ignores
					// time scale through SetUpdate(true).
					Transform indicator = this.OfferIndicatorObject.GetComponent<Transform>();
					indicator.DOKill();
					indicator.localScale = Vector3.one;
					indicator.DOScale(new Vector3(0.8f, 0.8f, -1f), 0.35f).SetLoops(-1, LoopType.Yoyo).SetUpdate(true).SetEase(Ease.InOutBounce);
				}
			});
			this.HasOffers = new BoolReactiveProperty();
			this.HasOffers.Subscribe(delegate (bool x)
			{
				this.OfferButtonShow(x);
			});
			this.LoadOffers();
			this.SelectedOffer = new ReactiveProperty<Offer>();
			this.SelectedOffer.Subscribe(delegate (Offer x)
			{
				this.OfferPanel.UpdateSelectOffer();
			});
			if (this.OfferIndex == null)
			{
				this.OfferIndex = new IntReactiveProperty();
			}
			this.PresentedOffers = new ReactiveCollection<Offer>();
			// This handler also fires at once with the current index, while PresentedOffers is
			// still empty, so the guard skips that first call.
			this.OfferIndex.Subscribe(delegate (int x)
			{
				if (this.PresentedOffers != null && this.PresentedOffers.Count >= 1 && this.PresentedOffers.Count > x && x >= 0)
				{
					this.OfferPanel.ScrollNextButtonSwitch(true);
					this.OfferPanel.ScrollPrevButtonSwitch(true);
					if (x == this.PresentedOffers.Count - 1)
					{
						this.OfferPanel.ScrollNextButtonSwitch(false);
					}
					if (x == 0)
					{
						this.OfferPanel.ScrollPrevButtonSwitch(false);
					}
					this.SelectedOffer.Value = this.PresentedOffers[x];
					using (List<OfferBox>.Enumerator enumerator = this.OfferPanel.OffersScroll.OfferBoxesList.GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							OfferBox current = enumerator.Current;
							current.Selected.Value = false;
						}
					}
					OfferBox offerBox = this.OfferPanel.OffersScroll.OfferBoxesList.Find((OfferBox y) => y.Index == x);
					if (offerBox != null)
					{
						offerBox.Selected.Value = true;
						offerBox.Looked.Value = true;
					}
					this.CheckOffers();
					this.OfferPanel.OffersScroll.ScrollTo(x + 1, 1.0f);
					ClickSound.instance.PlayClick1();
				}
			});
			this.CheckOffers();
			// Card interval changes redraw the selected offer. The timer after this runs
			// CheckOffers every second on the main thread regardless of time scale, until
			// OnApplicationQuit clears it.
			this.CardIntervalNum.Subscribe(delegate (int x)
			{
				this.OfferPanel.UpdateSelectOffer();
			});
			(from x in Observable.Interval(TimeSpan.FromSeconds(1.0), Scheduler.MainThreadIgnoreTimeScale)
			select x).Subscribe(delegate (long x)
			{
				this.CheckOffers();
			}).AddTo(this._disposables);
		}
		/// <summary>
		/// Looks up an offer by name among all cached timed offers, subscriptions and the auto
		/// offers of every cached collection, running or not. Returns null when no name matches.
		/// Timed offers are searched first, so when names repeat across kinds the timed offer is
		/// returned.
		/// </summary>
		public Offer GetOffer(string name)
		{
			List<Offer> timedOffers = new List<Offer>();
			foreach (TimedOffer current in this.CachedTimedOffers)
			{
				timedOffers.Add(current);
			}
			List<Offer> subscriptions = new List<Offer>();
			foreach (Subscription current2 in this.CachedSubscriptions)
			{
				subscriptions.Add(current2);
			}
			List<Offer> offers = timedOffers.Union(subscriptions).ToList<Offer>();
			using (List<IndividualOffersCollection>.Enumerator enumerator = this.CachedAutoOfferLists.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IndividualOffersCollection collection = enumerator.Current;
					List<Offer> autoOffers = new List<Offer>();
					foreach (AutoOffer autoOffer in collection.IndividualAutoOffers)
					{
						autoOffers.Add(autoOffer);
					}
					offers = offers.Union(autoOffers).ToList<Offer>();
				}
				return offers.Find((Offer item) => item.Name == name);
			}
		}
		/// <summary>
		/// Builds a new CurrentUserOffers from the current lists, stamped with the config Version,
		/// and replaces ParseObjects.instance.CurrentUserOffers with it. The arrays are new, but
		/// they hold the same offer objects as the lists here.
		/// </summary>
		public void SaveAllOffers()
		{
			CurrentUserOffers currentUserOffers = new CurrentUserOffers
			{
				Version = ParseObjects.instance.Offers.Version
			};
			List<Offer> offers = new List<Offer>(this.BuyedOffers.Count);
			for (int i = 0; i < this.BuyedOffers.Count; i++)
			{
				offers.Add(this.BuyedOffers[i]);
			}
			currentUserOffers.BuyedOffers = offers.ToArray();
			offers = new List<Offer>(this.LookedOffers.Count);
			for (int j = 0; j < this.LookedOffers.Count; j++)
			{
				offers.Add(this.LookedOffers[j]);
			}
			currentUserOffers.LookedOffers = offers.ToArray();
			List<AutoOffer> autoOffers = new List<AutoOffer>(this.ActiveAutoOffers.Count);
			for (int k = 0; k < this.ActiveAutoOffers.Count; k++)
			{
				autoOffers.Add(this.ActiveAutoOffers[k]);
			}
			currentUserOffers.ActiveAutoOffers = autoOffers.ToArray();
			offers = new List<Offer>(this.ExpiredOffers.Count);
			for (int l = 0; l < this.ExpiredOffers.Count; l++)
			{
				offers.Add(this.ExpiredOffers[l]);
			}
			currentUserOffers.ExpiredOffers = offers.ToArray();
			List<TimedOffer> timedOffers = new List<TimedOffer>(this.CurrentTimedOffers.Count);
			for (int m = 0; m < this.CurrentTimedOffers.Count; m++)
			{
				timedOffers.Add(this.CurrentTimedOffers[m]);
			}
			currentUserOffers.CurrentTimedOffers = timedOffers.ToArray();
			List<IndividualOffersCollection> collections = new List<IndividualOffersCollection>(this.CachedAutoOfferLists.Count);
			for (int n = 0; n < this.CachedAutoOfferLists.Count; n++)
			{
				collections.Add(this.CachedAutoOfferLists[n]);
			}
			currentUserOffers.CachedAutoOfferLists = collections.ToArray();
			timedOffers = new List<TimedOffer>(this.CachedTimedOffers.Count);
			for (int i = 0; i < this.CachedTimedOffers.Count; i++)
			{
				timedOffers.Add(this.CachedTimedOffers[i]);
			}
			currentUserOffers.CachedTimedOffers = timedOffers.ToArray();
			List<Subscription> subscriptions = new List<Subscription>(this.CachedSubscriptions.Count);
			for (int i = 0; i < this.CachedSubscriptions.Count; i++)
			{
				subscriptions.Add(this.CachedSubscriptions[i]);
			}
			currentUserOffers.CachedSubscriptions = subscriptions.ToArray();
			subscriptions = new List<Subscription>(this.CurrentSubscriptions.Count);
			for (int i = 0; i < this.CurrentSubscriptions.Count; i++)
			{
				subscriptions.Add(this.CurrentSubscriptions[i]);
			}
			currentUserOffers.CurrentSubscriptions = subscriptions.ToArray();
			currentUserOffers.FirstLaunch = this.FirstTimeLaunch;
			ParseObjects.instance.CurrentUserOffers = currentUserOffers;
		}
		/// <summary>
		/// Unity calls this on quit: the state is copied to ParseObjects and the one-second timer
		/// is disposed.
		/// </summary>
		private void OnApplicationQuit()
		{
			this.SaveAllOffers();
			this._disposables.Clear();
		}
	}
}
