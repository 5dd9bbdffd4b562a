using System;
using System.Xml;

/// <summary>
/// Text forms of optional XML attributes: XmlSerializer takes no nullable [XmlAttribute], so a
/// string attribute property stands beside the nullable field; null text means "absent".
/// </summary>
public static class XmlNullable
{
    public static string Text(float? value) => value.HasValue ? XmlConvert.ToString(value.Value) : null;

    public static string Text(int? value) => value.HasValue ? XmlConvert.ToString(value.Value) : null;

    public static float? Float(string text) => string.IsNullOrEmpty(text) ? (float?) null : XmlConvert.ToSingle(text);

    public static int? Int(string text) => string.IsNullOrEmpty(text) ? (int?) null : XmlConvert.ToInt32(text);

    public static T? Enum<T>(string text) where T : struct, System.Enum =>
        string.IsNullOrEmpty(text) ? (T?) null : System.Enum.Parse<T>(text);
}
