/*
 * Root of the offer configuration loaded from XML. It holds a version, an after_start value, named
 * lists of automatic offers, an array read from common_date_offer, and subscriptions.
 * LoadFromTextAsset deserializes a Resources text asset with the "offer_collections" root, and the
 * string indexer picks an auto-offer list by its Name. NewTestCollections builds a sample
 * configuration in code and writes it with the same serializer settings under
 * Application.persistentDataPath.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using System.IO;

namespace Survival.Interface.Game.Offer
{
    [XmlType("offer_collections")]
    public class OffersCollections
    {
        [XmlAttribute("version")] public int Version;
        [XmlAttribute("after_start")] public float AfterStart;
        /// <summary>
        /// With XmlArray, each array is read from a wrapper element of the given name whose
        /// children are the entries.
        /// </summary>
        [XmlArray("auto_offers")] public IndividualOffersCollection[] AutoOfferLists;
        [XmlArray("common_date_offer")] public TimedOffer[] CommonDateOffers;
        [XmlArray("subscriptions")] public Subscription[] Subscriptions;

        public OffersCollections()
        {
        }

        public IndividualOffersCollection this[string Name]
        {
            get
            {
                // The array is copied into a new list for each call. The first list whose Name
                // equals the key is returned, or null when no name matches.
                return AutoOfferLists.ToList().Find(x => x.Name == Name);
            }
        }

        static private void NewTestCollections(string path)
        {
            var collections = new OffersCollections();
            collections.AfterStart = 700;

            // Both auto-offer lists are filled with one offer each, built with the same values.
            collections.AutoOfferLists = new IndividualOffersCollection[2];
            collections.AutoOfferLists[0] = new IndividualOffersCollection();

            collections.AutoOfferLists[0].IndividualAutoOffers = new List<AutoOffer>(1);
            var list = collections.AutoOfferLists[0].IndividualAutoOffers;
            var offer = new AutoOffer();
            offer.Cost = 10;
            offer.Currency = Currency.ADS;
            // The sample offer is paid through Currency.ADS, so it also gets an AdsProperty block
            // with count, delay and period values.
            offer.AdsProperty = new AdsProperty()
            {
                Count = 5,
                Delay = 105324,
                Period = 464854
            };

            offer.InterfaceParams = new InterfaceParams
            {
                AwardsUi = AwardInterfaceType.Base,
                ImagePath = "kirk",
                OfferText = "#BLABLABLA",
            };
            // This constructor form of ShopTemplateActionsItems takes a name, an amount and a
            // flag; the timed offer below uses initializers that also set Weight.
            offer.ValuableRewards = new RewardCollection
            {
                Items = new ShopTemplateActionsItems[2]
                {
                    new ShopTemplateActionsItems("kirk", 2, false),
                    new ShopTemplateActionsItems("hammer", 2, false)
                }
            };
            offer.OneVision = true;
            offer.OneBuy = true;
            offer.OldCost = 700;
            offer.Weight = 1;
            offer.Name = "Offer1";

            list.Add(offer);

            collections.AutoOfferLists[1] = new IndividualOffersCollection();
            collections.AutoOfferLists[1].IndividualAutoOffers = new List<AutoOffer>(1);
            var list1 = collections.AutoOfferLists[1].IndividualAutoOffers;
            offer = new AutoOffer();
            offer.Cost = 10;
            offer.Currency = Currency.ADS;
            offer.AdsProperty = new AdsProperty()
            {
                Count = 5,
                Delay = 105324,
                Period = 464854
            };

            offer.InterfaceParams = new InterfaceParams
            {
                AwardsUi = AwardInterfaceType.Base,
                ImagePath = "kirk",
                OfferText = "#BLABLABLA",
            };
            offer.ValuableRewards = new RewardCollection
            {
                Items = new ShopTemplateActionsItems[2]
                {
                    new ShopTemplateActionsItems("kirk", 2, false),
                    new ShopTemplateActionsItems("hammer", 2, false)
                }
            };
            offer.OneVision = true;
            offer.OneBuy = true;
            offer.OldCost = 700;
            offer.Weight = 1;
            offer.Name = "Offer1";

            list1.Add(offer);

            collections.CommonDateOffers = new TimedOffer[1];
            // The single timed offer is paid in GOLD and has no AdsProperty, unlike the auto
            // offers above.
            collections.CommonDateOffers[0] = new TimedOffer
            {
                Cost = 10,
                Currency = Currency.GOLD,
                InterfaceParams = new InterfaceParams
                {
                    AwardsUi = AwardInterfaceType.Base,
                    ImagePath = "kirk",
                    OfferText = "BLABLABLA",
                },
                ValuableRewards = new RewardCollection
                {
                    Items = new ShopTemplateActionsItems[2]
                    {
                        new ShopTemplateActionsItems {amount = 2, name = "kirk", Weight = 3},
                        new ShopTemplateActionsItems {amount = 2, name = "hammer", Weight = 3}
                    }
                },
                OneVision = true,
                OneBuy = true,
                OldCost = 700,
                Weight = 1,
                Name = "Offer2",
            };

            var serializer = new XmlSerializer(typeof(OffersCollections), new XmlRootAttribute("offer_collections"));

            // The folder persistentDataPath + "sdata" is created when missing. The file is written
            // at persistentDataPath + "s" + path, so a path starting with "data/" puts it in that
            // folder.
            var dinfo = new DirectoryInfo(Application.persistentDataPath + "sdata");
            if (!dinfo.Exists)
            {
                dinfo.Create();
            }

            // The false argument overwrites any existing file instead of appending to it.
            TextWriter textWriter = new StreamWriter(Application.persistentDataPath + "s" + path, false);

            serializer.Serialize(textWriter, collections);

            // Closing the writer flushes the buffered XML to disk and releases the file.
            textWriter.Close();
        }

        public static OffersCollections LoadFromTextAsset(string path)
        {
            // path must name a TextAsset under a Resources folder, given without extension. The
            // "as" cast yields null if the result is not an OffersCollections.
            var txt = Resources.Load<TextAsset>(path);
            var serializer = new XmlSerializer(typeof(OffersCollections), new XmlRootAttribute("offer_collections"));
            return serializer.Deserialize(new StringReader(txt.text)) as OffersCollections;
        }
    }
}
