using BelnoFen.Utility;

/// <summary>
/// Game analytics: every event is written to the debug log as "name key=value ...".
/// </summary>
public static class Analytics
{
    private static long sessionStart;

    public static void StartSession()
    {
        sessionStart = MyUtils.getTimeSec();
        LogEvent("SessionStart");
    }

    /// <summary>
    /// Reports the session length in seconds.
    /// </summary>
    public static void EndSession()
    {
        LogEvent("SessionEnd", "seconds", (MyUtils.getTimeSec() - sessionStart).ToString());
    }

    public static void DinoTame(string name)
    {
        LogEvent("DinoTame", "name", name);
    }

    public static void DinoColor(string name, NPCColorEnum color)
    {
        LogEvent("DinoColor", "name", name, "color", color.ToString());
    }

    public static void DinoResurrect(string name)
    {
        LogEvent("DinoResurrect", "name", name);
    }

    public static void QuestStart(string name)
    {
        LogEvent("QuestStart", "name", name);
    }

    public static void QuestComplete(string name)
    {
        LogEvent("QuestComplete", "name", name);
    }

    public static void SpinRoulette(Currency currency, int count)
    {
        LogEvent("SpinRoulette", "currency", currency.ToString(), "count", count.ToString());
    }

    /// <summary>
    /// One event per award of the spin.
    /// </summary>
    public static void RouletteAwards(Currency currency, RouletteAwards awards)
    {
        foreach (ShopTemplateActionsItems item in awards.items)
        {
            LogEvent("RouletteAward", "currency", currency.ToString(), "item", item.name, "amount", item.amount.ToString());
        }
        foreach (ShopTemplateActionsMoney money in awards.moneys)
        {
            LogEvent("RouletteAward", "currency", currency.ToString(), "money", money.currency.ToString(), "amount", money.amount.ToString());
        }
    }

    /// <summary>
    /// An offer taken, by how it was paid: "REAL", "ADS" or a currency name.
    /// </summary>
    public static void OfferStatistic(string payment, string offerName)
    {
        LogEvent("Offer", "payment", payment, "name", offerName);
    }

    public static void ShowAds(string placement, string name)
    {
        LogEvent("ShowAds", "placement", placement, "name", name);
    }

    private static void LogEvent(string name, params string[] parameters)
    {
        string line = name;
        for (int i = 0; i + 1 < parameters.Length; i += 2)
        {
            line += " " + parameters[i] + "=" + parameters[i + 1];
        }
        MyDebug.Log("Analytics " + line);
    }
}
