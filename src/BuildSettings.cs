global using TargetMarket = Market;

/// <summary>
/// The store the build is made for. GPGSLogin and GPGSBtn name it TargetMarket.
/// </summary>
public enum Market
{
    GooglePlayStore,
    AMAZON
}

public static class BuildSettings
{
    public static bool isDebug = false;

    public static Market Market { get; set; } = Market.AMAZON;
}
