using System;
using System.Xml.Serialization;

namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// Rewarded-ad limits of an offer: Count views per Period seconds, Delay (up to DelayMax)
    /// seconds between views. A fresh offer has all Count views left.
    /// </summary>
    public class AdsProperty
    {
        private float? _currentCount;

        [XmlAttribute("count")]
        public float Count;

        [XmlAttribute("current_count")]
        public float CurrentCount { get { return _currentCount ?? Count; } set { _currentCount = value; } }

        [XmlAttribute("delay")]
        public float Delay;

        [XmlAttribute("delay_max")]
        public float DelayMax;

        [XmlAttribute("period")]
        public float Period;

        /// <summary>
        /// True keeps the offer listed when its views are used up.
        /// </summary>
        [XmlAttribute("view_offer")]
        public bool ViewOffer;

        [XmlAttribute("delay_stop")]
        public DateTime DelayStop;

        [XmlAttribute("reset_time")]
        public DateTime ResetTime;

        [XmlAttribute("set_time")]
        public DateTime SetTime;

        public void UpdateSettings(AdsProperty newer)
        {
            Count = newer.Count;
            Delay = newer.Delay;
            DelayMax = newer.DelayMax;
            Period = newer.Period;
            ViewOffer = newer.ViewOffer;
        }
    }

    /// <summary>
    /// How the offer panel shows the offer: the layout (InterfaceVariant), the rewards layout, the
    /// list icon and the localization key of the text.
    /// </summary>
    public class InterfaceParams
    {
        [XmlAttribute("variant")]
        public string InterfaceVariant = "Common";

        [XmlAttribute("awards_ui")]
        public AwardInterfaceType AwardsUi;

        [XmlAttribute("image")]
        public string ImagePath = string.Empty;

        [XmlAttribute("text")]
        public string OfferText = string.Empty;
    }
}
