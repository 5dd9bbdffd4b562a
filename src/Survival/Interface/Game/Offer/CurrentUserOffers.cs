using System;
using System.Xml.Serialization;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// The player's offer state: what was bought, looked at and expired, the running offers and the
    /// cached offer definitions with their progress, the offers version and the first launch.
    /// </summary>
    [XmlType("current_user_offers")]
    public class CurrentUserOffers
    {
        [XmlAttribute("version")]
        public int Version;

        [XmlAttribute("first_launch")]
        public DateTime FirstLaunch;

        [XmlArray("buyed")]
        public Offer[] BuyedOffers = new Offer[0];

        [XmlArray("looked")]
        public Offer[] LookedOffers = new Offer[0];

        [XmlArray("expired")]
        public Offer[] ExpiredOffers = new Offer[0];

        [XmlArray("active_auto")]
        public AutoOffer[] ActiveAutoOffers = new AutoOffer[0];

        [XmlArray("cached_auto_lists")]
        public IndividualOffersCollection[] CachedAutoOfferLists = new IndividualOffersCollection[0];

        [XmlArray("cached_timed")]
        public TimedOffer[] CachedTimedOffers = new TimedOffer[0];

        [XmlArray("current_timed")]
        public TimedOffer[] CurrentTimedOffers = new TimedOffer[0];

        [XmlArray("cached_subscriptions")]
        public Subscription[] CachedSubscriptions = new Subscription[0];

        [XmlArray("current_subscriptions")]
        public Subscription[] CurrentSubscriptions = new Subscription[0];

        /// <summary>
        /// True when the offers file has another version than the one the save was merged with, so
        /// its new and changed offers must be merged into the save.
        /// </summary>
        public static bool CheckVersion(CurrentUserOffers saved, OffersCollections server)
        {
            return saved.Version != server.Version;
        }
    }
}
