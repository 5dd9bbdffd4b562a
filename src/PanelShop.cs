using System.Text;
using Survival.Interface.Game.Sales;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop tab: lists the shop templates of the selected type (items, gold or eggs) with their
/// price and amount, both changed by the running sale.
/// </summary>
public class PanelShop : MonoBehaviour
{
    /// <summary>
    /// Indexed by ShopItemType.
    /// </summary>
    public GameObject[] TypeGroups;
    public Text ListText;
    public ShopItemType SelectType;

    public void SetSelectType(ShopItemType type)
    {
        SelectType = type;
        for (var i = 0; i < TypeGroups.Length; i++)
            TypeGroups[i].SetActive(i == (int)type);

        var sales = SalesChecker.Instance;
        var text = new StringBuilder();
        foreach (var template in ParseObjects.instance.shop.GetTemplatesType(type))
        {
            int cost = (int)template.cost;
            int addAmount = 0;
            var onSale = sales != null && sales.CurrentSale != null && sales.GetCurrentCostAmount(template, out cost, out addAmount);
            var amount = template.items.Length == 0 && template.money.Length > 0 ? template.money[0].amount : template.GetCount();
            text.Append(template.GetName()).Append(" x").Append(amount + addAmount)
                .Append(' ').Append(onSale ? cost : template.cost).Append(' ').Append(template.currency);
            if (onSale)
                text.Append(" SALE");
            text.AppendLine();
        }
        ListText.text = text.ToString();
    }
}
