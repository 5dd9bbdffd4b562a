using Survival.Save;
using UnityEngine;

/// <summary>
/// The player's money and the no-ads purchase. Values live in data/balance.xml through
/// BalanceDataCollection; every change is saved and raises EventUpdateBalance.
/// </summary>
public static class Balance
{
    private static BalanceDataCollection _data;

    private static BalanceDataCollection Data
    {
        get
        {
            if (_data == null)
                _data = BalanceDataCollection.LoadFromPersistentData(Application.persistentDataPath + "/data");
            return _data;
        }
    }

    public static float golds
    {
        get { return Data.Golds; }
        set { Data.Golds = value; Changed(Currency.GOLD); }
    }

    public static float crystalEgg
    {
        get { return Data.CrystalEggs; }
        set { Data.CrystalEggs = value; Changed(Currency.CRYSTAL_EGG); }
    }

    public static float ancillary
    {
        get { return Data.Ancillary; }
        set { Data.Ancillary = value; Changed(Currency.ANCILLARY); }
    }

    public static bool noAds
    {
        get { return Data.NoAds; }
        // set by a paid no-ads purchase only (MyIAP), not by the host or a setting
        internal set { Data.NoAds = value; BalanceDataCollection.SaveCurrentBalance(Data); }
    }

    public static bool showAds
    {
        get { return !noAds; }
    }

    /// <summary>
    /// Only GOLD, CRYSTAL_EGG and ANCILLARY are kept; REAL and ADS read 0.
    /// </summary>
    public static float Get(Currency currency)
    {
        switch (currency)
        {
            case Currency.GOLD:
                return golds;
            case Currency.CRYSTAL_EGG:
                return crystalEgg;
            case Currency.ANCILLARY:
                return ancillary;
            default:
                return 0;
        }
    }

    /// <summary>
    /// A negative amount spends.
    /// </summary>
    public static void Add(Currency currency, float amount)
    {
        switch (currency)
        {
            case Currency.GOLD:
                golds += amount;
                break;
            case Currency.CRYSTAL_EGG:
                crystalEgg += amount;
                break;
            case Currency.ANCILLARY:
                ancillary += amount;
                break;
        }
    }

    public static void Add(ShopTemplateActionsMoney[] money)
    {
        if (money == null)
            return;

        foreach (ShopTemplateActionsMoney m in money)
        {
            Add(m.currency, m.amount);
        }
    }

    public static string GetNameLocalization(Currency currency)
    {
        return Localization.GetText("#Currency_" + currency);
    }

    private static void Changed(Currency currency)
    {
        BalanceDataCollection.SaveCurrentBalance(Data);
        WorldEvents.UpdateBalance(currency);
    }
}
