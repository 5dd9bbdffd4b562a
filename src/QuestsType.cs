/// <summary>
/// The kind of objective of an old (id-based) quest: the XML "thing" attribute names one of these.
/// </summary>
public enum QuestsType
{
    kill,
    craft,
    build,
    collect,
    tame,
    days
}
