/*
 * Checks the sale cycle run by SalesChecker. Start builds the scene the checker needs, gives the
 * option and shop panels their groups, then calls Init. From there each test either drives time
 * with Engine.Run or sets the sale state and calls CheckSales directly. The three tests cover one
 * sale's down time, activity, reload and expiry, then a weighted draw that opens the shop, then
 * prices under each sale kind.
 */
using System.Linq;
using Survival.Interface.Game.Sales;
using UnityEngine;
using Xunit;

public class SaleTests
{
    /// <summary>The sales checker started as the game starts it, with the shop panel of the option panel.</summary>
    private static SalesChecker Start()
    {
        // TestScene.Build begins with TestEnv.Fresh, so each test gets its own data folder and new
        // singletons.
        var all = TestScene.Build(typeof(SceneIsland), typeof(SceneController), typeof(SceneQuest), typeof(SceneOption), typeof(SalesChecker));
        // ParseObjects is dropped after the build so its tables and user state are read again from
        // the new folder.
        TestEnv.Reset(typeof(ParseObjects));
        var option = all.Get<SceneOption>();
        // The shop tab and the ITEM, GOLD and EGG type groups are set before Init; the draw test
        // expects the gold sale to select GOLD.
        option.panelOption.Groups = new[] { new GameObject("ShopTab") };
        option.panelShop.TypeGroups = new[] { new GameObject("ITEM"), new GameObject("GOLD"), new GameObject("EGG") };
        // The option panel starts hidden so the draw test can see that choosing the sale opens it.
        option.panelOption.gameObject.SetActive(false);
        var sales = all.Get<SalesChecker>();
        sales.Init();
        return sales;
    }

    /// <summary>
    /// First throws when no auto sale has the name.
    /// </summary>
    private static Sale Sale(string name) => ParseObjects.instance.Sales.AutoSales.First(s => s.Name == name);

    [Fact]
    public void ASaleStartsAfterItsDownTimeEndsAfterItsDurationAndIsKeptOverARestart()
    {
        var s = Start();
        var state = s.CurrentSale;
        // A null sale with a five-second down time starting now makes the next sale due five
        // seconds later.
        state.ActiveSale = null;
        state.CurrentDownTime = 5;
        state.CurrentDownTimeStart = MyNetworkTime.Instance.GetTimeUTC();
        // At 3.5 seconds the down time has not run out; three more seconds, 6.5 in all, pass it.
        Engine.Run(3.5f);
        Assert.Null(state.ActiveSale);
        Assert.False(s.SalesButton.gameObject.activeSelf);
        Engine.Run(3);
        var sale = state.ActiveSale;
        Assert.NotNull(sale);
        Assert.True(s.SalesButton.gameObject.activeSelf);

        // Dropping ParseObjects after the save makes it reread the user's sale state from disk, so
        // name and start time prove the save.
        s.SaveAllSales();
        TestEnv.Reset(typeof(ParseObjects));
        Assert.Equal(sale.Name, ParseObjects.instance.CurrentUserSale.ActiveSale.Name);
        Assert.Equal(sale.StartTime, ParseObjects.instance.CurrentUserSale.ActiveSale.StartTime);

        // A one-second duration ends the running sale within 3.1 seconds, and a new down time
        // between 1800 and 3600 is drawn.
        sale.Duration = 1;
        Engine.Run(3.1f);
        Assert.Null(state.ActiveSale);
        Assert.InRange(state.CurrentDownTime, 1800, 3600);
        Assert.False(s.SalesButton.gameObject.activeSelf);
    }

    [Fact]
    public void TheSaleButtonOpensTheShopOnTheTabOfTheDrawnSaleAndWeightsDecideTheDraw()
    {
        var s = Start();
        Assert.True(s.SalesButton.gameObject.activeSelf);
        // With every weight but sale_gold's at 0 the draw has one outcome; zero down time lets
        // CheckSales start it at once.
        foreach (var sale in ParseObjects.instance.Sales.AutoSales) sale.Weight = sale.Name == "sale_gold" ? 5 : 0;
        s.CurrentSale.ActiveSale = null;
        s.CurrentSale.CurrentDownTime = 0;
        s.CheckSales();
        Assert.Equal("sale_gold", s.CurrentSale.ActiveSale.Name);
        s.SalesGroopChoose();
        Assert.True(SceneOption.instance.panelOption.gameObject.activeSelf);
        Assert.Equal(ShopItemType.GOLD, SceneOption.instance.panelShop.SelectType);
        Assert.Contains("x150 10 CRYSTAL_EGG SALE", SceneOption.instance.panelShop.ListText.text);
    }

    [Fact]
    public void EachSaleKindChangesOnlyItsOwnItems()
    {
        var s = Start();
        // Each row is sale, item, on sale, cost and bonus: shop_arrows costs 24 under sale_weapons
        // but 30 with a bonus of 10 under sale_arrows, and shop_wood reports false, 20 and 0.
        foreach (var (sale, item, onSale, cost, bonus) in new[]
        {
            ("sale_weapons", "shop_arrows", true, 24, 0), ("sale_weapons", "shop_wood", false, 20, 0), ("sale_gold", "shop_gold_100", true, 10, 50),
            ("sale_stone_axe", "shop_stone_axe", true, 30, 0), ("sale_arrows", "shop_arrows", true, 30, 10), ("sale_arrows", "shop_sword", false, 20, 0),
        })
        {
            // Only the active sale changes between rows.
            s.CurrentSale.ActiveSale = Sale(sale);
            Assert.Equal(onSale, s.GetCurrentCostAmount(ParseObjects.instance.shop.GetTemplate(item), out var newCost, out var add));
            Assert.Equal((cost, bonus), (newCost, add));
        }
    }
}
