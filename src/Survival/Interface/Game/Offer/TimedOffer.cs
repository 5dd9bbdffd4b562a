using System.Xml.Serialization;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// An offer of the common calendar: shown inside its time window, or after its chain parent.
    /// </summary>
    [XmlType("timed_offer")]
    public class TimedOffer : Offer
    {
    }

    /// <summary>
    /// An offer drawn by weight from its IndividualOffersCollection.
    /// </summary>
    [XmlType("auto_offer")]
    public class AutoOffer : Offer
    {
    }

    /// <summary>
    /// A store subscription offer; it is always sold for real money.
    /// </summary>
    [XmlType("subscription")]
    public class Subscription : Offer
    {
    }
}
