using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// One offer of the offers file or of the player's offer save. An offer is known by its Name,
    /// which is also the store product id and the analytics name.
    /// </summary>
    [XmlType("offer")]
    [XmlInclude(typeof(TimedOffer))]
    [XmlInclude(typeof(AutoOffer))]
    [XmlInclude(typeof(Subscription))]
    public abstract class Offer
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlIgnore]
        public int? Sort;

        [XmlAttribute("sort")]
        public int SortXml { get { return Sort.GetValueOrDefault(); } set { Sort = value; } }

        [XmlIgnore]
        public bool SortXmlSpecified { get { return Sort.HasValue; } }

        [XmlAttribute("currency")]
        public Currency Currency;

        [XmlAttribute("cost")]
        public float Cost;

        [XmlAttribute("old_cost")]
        public float OldCost;

        [XmlAttribute("weight")]
        public float Weight;

        [XmlAttribute("one_buy")]
        public bool OneBuy;

        [XmlAttribute("one_vision")]
        public bool OneVision;

        [XmlAttribute("no_ads")]
        public bool IsNoAds;

        [XmlAttribute("active_now")]
        public bool ActiveNow;

        [XmlElement("time")]
        public OfferTimeParams TimeParams = new OfferTimeParams();

        [XmlElement("interface")]
        public InterfaceParams InterfaceParams = new InterfaceParams();

        [XmlElement("ads")]
        public AdsProperty AdsProperty;

        [XmlElement("valuable_rewards")]
        public RewardCollection ValuableRewards;

        [XmlElement("simple_rewards")]
        public RewardCollection SimpleRewards;

        /// <summary>
        /// Null for an offer that is not a card of interval rewards.
        /// </summary>
        [XmlElement("card")]
        public OfferCard Card;

        [XmlElement("chain")]
        public OfferChainParams ChainParams;

        /// <summary>
        /// Takes the settings of a newer version of this offer and keeps the player's progress:
        /// start times, ad counters, card start and claimed intervals, chain time.
        /// </summary>
        public void UpdateOfferVersion(Offer newer)
        {
            if (newer == null || ReferenceEquals(newer, this))
                return;

            Sort = newer.Sort;
            Currency = newer.Currency;
            Cost = newer.Cost;
            OldCost = newer.OldCost;
            Weight = newer.Weight;
            OneBuy = newer.OneBuy;
            OneVision = newer.OneVision;
            IsNoAds = newer.IsNoAds;
            InterfaceParams = newer.InterfaceParams;
            ValuableRewards = newer.ValuableRewards;
            SimpleRewards = newer.SimpleRewards;
            TimeParams.AfterStart = newer.TimeParams.AfterStart;
            TimeParams.StartTime = newer.TimeParams.StartTime;
            TimeParams.EndTime = newer.TimeParams.EndTime;
            TimeParams.Duration = newer.TimeParams.Duration;

            if (AdsProperty == null || newer.AdsProperty == null)
                AdsProperty = newer.AdsProperty;
            else
                AdsProperty.UpdateSettings(newer.AdsProperty);

            if (Card == null || newer.Card == null)
                Card = newer.Card;
            else
                Card.UpdateSettings(newer.Card);

            if (ChainParams == null || newer.ChainParams == null)
                ChainParams = newer.ChainParams;
            else
            {
                ChainParams.ChainName = newer.ChainParams.ChainName;
                ChainParams.TimeMin = newer.ChainParams.TimeMin;
                ChainParams.TimeMax = newer.ChainParams.TimeMax;
            }
        }

        /// <summary>
        /// Offers are the same offer when their names match, so a reloaded copy can be removed from
        /// a list that holds the copy loaded beside it.
        /// </summary>
        public override bool Equals(object obj)
        {
            var offer = obj as Offer;
            return offer != null && offer.Name == Name;
        }

        public override int GetHashCode()
        {
            return Name != null ? Name.GetHashCode() : 0;
        }
    }

    /// <summary>
    /// Times in seconds. Without Duration the offer runs from StartTime to EndTime; with it, for
    /// Duration seconds from ActualStartTime, and a Duration of 0 never ends.
    /// </summary>
    public class OfferTimeParams
    {
        [XmlAttribute("after_start")]
        public float AfterStart;

        [XmlAttribute("start_time")]
        public DateTime StartTime = DateTime.MinValue;

        [XmlAttribute("end_time")]
        public DateTime EndTime = DateTime.MaxValue;

        [XmlIgnore]
        public float? Duration;

        [XmlAttribute("duration")]
        public float DurationXml { get { return Duration.GetValueOrDefault(); } set { Duration = value; } }

        [XmlIgnore]
        public bool DurationXmlSpecified { get { return Duration.HasValue; } }

        [XmlAttribute("actual_start_time")]
        public DateTime ActualStartTime;
    }

    /// <summary>
    /// The offer follows the purchase of the offer named ChainName, TimeMin..TimeMax seconds later.
    /// </summary>
    public class OfferChainParams
    {
        [XmlAttribute("name")]
        public string ChainName = string.Empty;

        [XmlAttribute("time_min")]
        public float TimeMin;

        [XmlAttribute("time_max")]
        public float TimeMax;

        [XmlAttribute("current_chain_time")]
        public DateTime CurrentChainTime;
    }

    /// <summary>
    /// A bought card gives the rewards of each interval (IntervalDuration seconds, counted from 1;
    /// interval 0 is given at purchase) once, Quantity intervals long, or over the offer's window
    /// when Quantity is not set.
    /// </summary>
    public class OfferCard : RewardCollection
    {
        [XmlIgnore]
        public int? Quantity;

        [XmlAttribute("quantity")]
        public int QuantityXml { get { return Quantity.GetValueOrDefault(); } set { Quantity = value; } }

        [XmlIgnore]
        public bool QuantityXmlSpecified { get { return Quantity.HasValue; } }

        [XmlAttribute("interval_duration")]
        public float IntervalDuration;

        [XmlAttribute("card_start")]
        public DateTime CardStart;

        [XmlArray("claimed")]
        [XmlArrayItem("interval")]
        public List<int> ClaimedIntervals = new List<int>();

        public void UpdateSettings(OfferCard newer)
        {
            Quantity = newer.Quantity;
            IntervalDuration = newer.IntervalDuration;
            Items = newer.Items;
            Money = newer.Money;
            Pet = newer.Pet;
        }
    }

    public class RewardCollection
    {
        [XmlElement("add_item")]
        public ShopTemplateActionsItems[] Items;

        [XmlElement("add_money")]
        public ShopTemplateActionsMoney[] Money;

        [XmlElement("add_pet")]
        public ShopTemplateActionsPet[] Pet;
    }
}
