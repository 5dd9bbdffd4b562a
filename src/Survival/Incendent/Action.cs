using System;
using System.Xml.Serialization;

namespace Survival.Incendent
{
    /// <summary>
    /// One thing a quest asks of the player. The class names matter: the checker dispatches on
    /// them and matches them against the logged atomic actions.
    /// </summary>
    public abstract class Action
    {
        /// <summary>
        /// Met (or paid for); kept in the saved quest state.
        /// </summary>
        [XmlAttribute("check")] public bool Check;
        [XmlAttribute("amount")] public float Amount;
        [XmlIgnore] public float? MaxAmount;
        [XmlAttribute("max_amount")] public float MaxAmountXml { get => MaxAmount.GetValueOrDefault(); set => MaxAmount = value; }
        [XmlIgnore] public bool MaxAmountXmlSpecified => MaxAmount.HasValue;
        [XmlAttribute("current_amount")] public float CurrentAmount;
        /// <summary>
        /// The amount to reach: CurrentAmount as drawn at quest start, or Amount where nothing was
        /// drawn (start conditions).
        /// </summary>
        [XmlIgnore] public float Needed => Math.Max(Amount, CurrentAmount);

        /// <summary>
        /// Weighted actions of a condition are alternatives: one of them is drawn at quest start.
        /// </summary>
        [XmlIgnore] public float? Weight;
        [XmlAttribute("weight")] public float WeightXml { get => Weight.GetValueOrDefault(); set => Weight = value; }
        [XmlIgnore] public bool WeightXmlSpecified => Weight.HasValue;

        /// <summary>
        /// Currency the action can be skipped for; null means it cannot be skipped.
        /// </summary>
        [XmlIgnore] public Currency? CurrencySkip;
        [XmlAttribute("currency_skip")] public Currency CurrencySkipXml { get => CurrencySkip.GetValueOrDefault(); set => CurrencySkip = value; }
        [XmlIgnore] public bool CurrencySkipXmlSpecified => CurrencySkip.HasValue;
        [XmlAttribute("switch")] public SkipSwitch Switch;
        [XmlAttribute("cost")] public float Cost;

        [XmlAttribute("icon")] public string Icon;
        [XmlAttribute("text")] public string Text;

        /// <summary>
        /// Where the action must happen; null means anywhere.
        /// </summary>
        [XmlElement("coords")] public RectCoords Coords;
    }

    /// <summary>
    /// An action counted from logged atomic actions. The checker reads these three arrays by their
    /// field names; a null array filters nothing.
    /// </summary>
    public abstract class EntityAction : Action
    {
        [XmlElement("what_item", typeof(ActionEntityWhatItem))]
        [XmlElement("what_currency", typeof(ActionEntityWhatCurrency))]
        [XmlElement("what_dino", typeof(ActionEntityWhatDino))]
        [XmlElement("what_incendent", typeof(ActionEntityWhatIncendent))]
        [XmlElement("what_offer", typeof(ActionEntityWhatOffer))]
        [XmlElement("what_daily_reward", typeof(ActionEntityWhatDailyReward))]
        [XmlElement("what_crystal_gacha", typeof(ActionEntityWhatCrystalGacha))]
        [XmlElement("what_gold_gacha", typeof(ActionEntityWhatGoldGacha))]
        public ActionEntityWhat[] Whats;

        [XmlElement("with_instrument", typeof(ActionEntityWhereWithInstrument))]
        [XmlElement("with_currency", typeof(ActionEntityWhereWithCurrency))]
        [XmlElement("with_dino", typeof(ActionEntityWhereWithDino))]
        public ActionEntityWhereWith[] Withs;

        [XmlElement("from_incendent", typeof(ActionEntityWhereFromIncendent))]
        [XmlElement("from_dino", typeof(ActionEntityWhereFromDino))]
        [XmlElement("from_offer", typeof(ActionEntityWhereFromOffer))]
        [XmlElement("from_daily_reward", typeof(ActionEntityWhereFromDailyReward))]
        [XmlElement("from_crystal_gacha", typeof(ActionEntityWhereFromCrystalGacha))]
        [XmlElement("from_gold_gacha", typeof(ActionEntityWhereFromGoldGacha))]
        [XmlElement("from_shop", typeof(ActionEntityWhereFromShop))]
        public ActionEntityWhereFrom[] Froms;
    }

    /// <summary>
    /// Get something. Accumulate counts pickups logged since the start; otherwise the inventory
    /// is counted as it is now.
    /// </summary>
    public class Get : EntityAction
    {
        [XmlAttribute("accumulate")] public bool Accumulate;
        [XmlAttribute("take_away")] public bool TakeAway;
    }

    public class Use : EntityAction
    {
    }

    public class Destruction : EntityAction
    {
    }

    public class Accustom : EntityAction
    {
    }

    public class Spend : EntityAction
    {
    }

    public class Implement : EntityAction
    {
    }

    public class Resurrect : EntityAction
    {
    }

    public class CallPet : EntityAction
    {
    }

    public class ButtonAction : EntityAction
    {
    }

    /// <summary>
    /// Stay Needed seconds inside Coords (leaving restarts the count). With Accumulate a death
    /// since the quest start fails the quest.
    /// </summary>
    public class Time : Action
    {
        [XmlAttribute("accumulate")] public bool Accumulate;
        [XmlAttribute("guid")] public Guid TimerGuid;
    }

    public static class ActionCastHelper
    {
        public static bool Cast<T>(Action src, out T res) where T : Action
        {
            return CastHelper.Cast(src, out res);
        }
    }
}
