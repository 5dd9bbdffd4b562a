/*
 * Defines the entities that quest actions and logged atomic actions name: what was handled, what
 * it was done with and where it came from. Each family is an abstract base with one subclass per
 * kind. The XmlInclude lists let the serializer write and read the subclass where a field is typed
 * as the base, as the atomic actions' What, With and From fields are. Subclasses without members
 * carry their kind only through their type.
 */
using System.Xml.Serialization;

namespace Survival.Incendent
{
    /// <summary>
    /// A named thing an action is about. An empty Name matches by kind (subtype) instead of name.
    /// </summary>
    public abstract class ActionEntity
    {
        /// <summary>
        /// Defaults to empty rather than null, so an entity written without a name attribute falls
        /// into the match-by-kind case.
        /// </summary>
        [XmlAttribute("name")] public string Name = string.Empty;
    }

    /// <summary>
    /// What was got, spent, destroyed...; Amount is how many (logged actions add it up).
    /// </summary>
    [XmlInclude(typeof(ActionEntityWhatItem)), XmlInclude(typeof(ActionEntityWhatCurrency)), XmlInclude(typeof(ActionEntityWhatDino)), XmlInclude(typeof(ActionEntityWhatIncendent))]
    [XmlInclude(typeof(ActionEntityWhatOffer)), XmlInclude(typeof(ActionEntityWhatDailyReward)), XmlInclude(typeof(ActionEntityWhatCrystalGacha)), XmlInclude(typeof(ActionEntityWhatGoldGacha))]
    public abstract class ActionEntityWhat : ActionEntity
    {
        /// <summary>
        /// For a logged deed this is the quantity handled at once, for example 3 when three stones
        /// are picked up together; these amounts are summed across the log.
        /// </summary>
        [XmlAttribute("amount")] public float Amount;
    }

    public class ActionEntityWhatItem : ActionEntityWhat
    {
        /// <summary>
        /// With an empty Name, this subtype decides which items match.
        /// </summary>
        [XmlAttribute("subtype")] public ItemSubtype Subtype;
    }

    public class ActionEntityWhatCurrency : ActionEntityWhat
    {
        /// <summary>
        /// With an empty Name, this currency kind decides the match.
        /// </summary>
        [XmlAttribute("subtype")] public Currency Subtype;
    }

    /// <summary>
    /// This kind and the other memberless kinds below have no subtype, so their type and Name are
    /// all they carry.
    /// </summary>
    public class ActionEntityWhatDino : ActionEntityWhat
    {
    }

    public class ActionEntityWhatIncendent : ActionEntityWhat
    {
    }

    public class ActionEntityWhatOffer : ActionEntityWhat
    {
    }

    public class ActionEntityWhatDailyReward : ActionEntityWhat
    {
    }

    public class ActionEntityWhatCrystalGacha : ActionEntityWhat
    {
    }

    public class ActionEntityWhatGoldGacha : ActionEntityWhat
    {
    }

    /// <summary>
    /// What the action was done with (a tool, a currency, a pet).
    /// </summary>
    [XmlInclude(typeof(ActionEntityWhereWithInstrument)), XmlInclude(typeof(ActionEntityWhereWithCurrency)), XmlInclude(typeof(ActionEntityWhereWithDino))]
    public abstract class ActionEntityWhereWith : ActionEntity
    {
    }

    public class ActionEntityWhereWithInstrument : ActionEntityWhereWith
    {
        /// <summary>
        /// The tool kind used, for matching by kind when Name is empty.
        /// </summary>
        [XmlAttribute("subtype")] public ItemSubtype Subtype;
    }

    public class ActionEntityWhereWithCurrency : ActionEntityWhereWith
    {
        [XmlAttribute("subtype")] public Currency Subtype;
    }

    public class ActionEntityWhereWithDino : ActionEntityWhereWith
    {
    }

    /// <summary>
    /// Where the thing came from (a quest, an offer, the shop, a gacha...).
    /// </summary>
    [XmlInclude(typeof(ActionEntityWhereFromIncendent)), XmlInclude(typeof(ActionEntityWhereFromDino)), XmlInclude(typeof(ActionEntityWhereFromOffer)), XmlInclude(typeof(ActionEntityWhereFromDailyReward))]
    [XmlInclude(typeof(ActionEntityWhereFromCrystalGacha)), XmlInclude(typeof(ActionEntityWhereFromGoldGacha)), XmlInclude(typeof(ActionEntityWhereFromShop))]
    public abstract class ActionEntityWhereFrom : ActionEntity
    {
    }

    public class ActionEntityWhereFromIncendent : ActionEntityWhereFrom
    {
    }

    public class ActionEntityWhereFromDino : ActionEntityWhereFrom
    {
    }

    public class ActionEntityWhereFromOffer : ActionEntityWhereFrom
    {
    }

    public class ActionEntityWhereFromDailyReward : ActionEntityWhereFrom
    {
    }

    public class ActionEntityWhereFromCrystalGacha : ActionEntityWhereFrom
    {
    }

    public class ActionEntityWhereFromGoldGacha : ActionEntityWhereFrom
    {
    }

    public class ActionEntityWhereFromShop : ActionEntityWhereFrom
    {
    }

    public static class ActionEntityWhatCastHelper
    {
        /// <summary>
        /// Typed wrapper over CastHelper.Cast whose constraint limits the target to ActionEntity
        /// subtypes.
        /// </summary>
        public static bool Cast<T>(ActionEntity src, out T res) where T : ActionEntity
        {
            return CastHelper.Cast(src, out res);
        }
    }
}
