using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// A named list of auto offers that shows one of them at a time; after one ends the list waits
    /// DownTimeMin..DownTimeMax seconds (NextStart) before the next draw.
    /// </summary>
    [XmlType("offer_list")]
    public class IndividualOffersCollection
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("down_time_min")]
        public float DownTimeMin;

        [XmlAttribute("down_time_max")]
        public float DownTimeMax;

        [XmlAttribute("next_start")]
        public DateTime NextStart;

        [XmlArray("offers")]
        public List<AutoOffer> IndividualAutoOffers = new List<AutoOffer>();
    }

    public class IndividualOffersCollectionComparer : IEqualityComparer<IndividualOffersCollection>
    {
        public bool Equals(IndividualOffersCollection x, IndividualOffersCollection y)
        {
            if (x == null || y == null)
                return false;
            return x.Name == y.Name;
        }

        public int GetHashCode(IndividualOffersCollection collection)
        {
            if (collection == null || collection.Name == null)
                return 0;
            return collection.Name.GetHashCode();
        }
    }
}
