using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where rolled goods (essences) come from.
/// </summary>
public enum EssenceSourceEnum
{
    gold_gacha,
    crystal_gacha
}

/// <summary>
/// Packs the goods a source gives into the ShopTemplate the reward panel shows, adding the bonus
/// set for that source as extra entries flagged Bonus.
/// </summary>
public class EssencesBonusManager : MonoBehaviour
{
    [Serializable]
    public class EssenceBonus
    {
        public EssenceSourceEnum source;
        /// <summary>
        /// A multiplier on quantity, e.g. 1.5 adds a bonus entry of 5 to 10 units.
        /// </summary>
        public float quantity = 1;
    }

    public static EssencesBonusManager Instance;

    public EssenceBonus[] bonuses = new EssenceBonus[0];

    void Awake()
    {
        Instance = this;
    }

    public ShopTemplate CheckForBonus(ShopTemplateActionsItems[] items, ShopTemplateActionsMoney[] money,
        ShopTemplateActionsPet[] pets, EssenceSourceEnum source)
    {
        float coef = 1;
        foreach (EssenceBonus bonus in bonuses)
            if (bonus.source == source)
                coef *= bonus.quantity;

        List<ShopTemplateActionsItems> outItems = new List<ShopTemplateActionsItems>();
        foreach (ShopTemplateActionsItems item in items ?? new ShopTemplateActionsItems[0])
        {
            outItems.Add(new ShopTemplateActionsItems(item.name, item.amount, item.Bonus));
            int extra = Mathf.RoundToInt(item.amount * (coef - 1));
            if (extra > 0)
                outItems.Add(new ShopTemplateActionsItems(item.name, extra, true));
        }

        List<ShopTemplateActionsMoney> outMoney = new List<ShopTemplateActionsMoney>();
        foreach (ShopTemplateActionsMoney m in money ?? new ShopTemplateActionsMoney[0])
        {
            outMoney.Add(new ShopTemplateActionsMoney(m.name, m.currency, m.amount, m.Bonus));
            int extra = Mathf.RoundToInt(m.amount * (coef - 1));
            if (extra > 0)
                outMoney.Add(new ShopTemplateActionsMoney(m.name, m.currency, extra, true));
        }

        ShopTemplate result = new ShopTemplate();
        result.items = outItems.ToArray();
        result.money = outMoney.ToArray();
        result.pet = pets ?? new ShopTemplateActionsPet[0];
        return result;
    }
}
