/*
 * Loads the shipped data through ParseObjects.instance after TestEnv.Fresh and checks each
 * collection, item and recipe lookups, localized texts, durability scaling by the default factors,
 * craft checks against inventory, and weighted reward draws.
 */
using System.Linq;
using Survival;
using Xunit;

public class DataTests
{
    [Fact]
    public void EveryShippedTableLoadsThroughItsCollection()
    {
        TestEnv.Fresh();
        var data = ParseObjects.instance;
        Assert.NotEmpty(data.items.Items);
        Assert.NotEmpty(data.recipes.Recipes);
        Assert.Contains(data.npcs.GetTame(), n => n.name == "Galimim");
        Assert.NotEmpty(data.shop.Templates);
        Assert.NotNull(data.resources);
        Assert.NotNull(data.quests);
        Assert.NotNull(data.rewardChest);
        Assert.NotNull(data.Offers);
        Assert.NotNull(data.Sales);
        Assert.NotEmpty(data.news.News);
        var quests = data.incendent.Incindents.SelectMany(l => l.Incindents).Select(i => i.Name).ToList();
        // Except leaves the expected quest names that no incident list contains, so an empty
        // result means all five are present.
        Assert.Empty(new[] { "quest_001", "quest_002", "quest_003", "quest_006", "quest_007" }.Except(quests));
        Assert.NotNull(data.roulette.GetAwardType(Currency.CRYSTAL_EGG));
        // Clearing the roulette must still leave gold a daily maximum above zero.
        data.ClearRoulette();
        Assert.True(data.roulette.GetAwardType(Currency.GOLD).GetDaylyCountMax() > 0);
        Assert.Equal("Gold", Balance.GetNameLocalization(Currency.GOLD));
    }

    [Fact]
    public void ItemLookupsByNameAndIdMeetAndUnknownsGiveTheEmptyAnswers()
    {
        TestEnv.Fresh();
        var items = ParseObjects.instance.items;
        var torch = items.GetTemplate("Torch");
        Assert.Same(torch, items.GetTemplate(torch.itemId));
        Assert.Equal("Torch", items.GetNameById(items.GetIdByName("Torch")));
        // Unknown names and ids give null, 0 and an empty string rather than throwing.
        Assert.Null(items.GetTemplate("NoSuchItem"));
        Assert.Equal(0, items.GetIdByName("NoSuchItem"));
        Assert.Equal(string.Empty, items.GetNameById(-5));
        Assert.Equal("StoneAxe", ParseObjects.instance.recipes.GetRecipe("StoneAxe").itemInfo.itemName);
    }

    [Fact]
    public void ItemInfoTextIsLocalized()
    {
        TestEnv.Fresh();
        var axe = ParseObjects.instance.items.GetTemplate("StoneAxe");
        Assert.Equal("Stone axe", axe.GetNameLocalization());
        // The info text joins the description, the attack line and the durability line with
        // newlines.
        Assert.Equal("Chops trees.\nAttack 10\nDurability 100", axe.GetInfoLocalization());
    }

    [Fact]
    public void AnExtraStatForAllItemsOrANamedItemShowsInTheStats()
    {
        TestEnv.Fresh();
        var extra = new ItemStatModify { name = StatEnum.ATTACK, value = 0.25f };
        var item = new ItemTemplate { stats_modify = new[] { extra } };
        // A modifier with no item name applies to all items and is shown as a percentage: 0.25
        // becomes 25%.
        Assert.Equal("Attack 25%\n", item.GetExtraLocalization());
        extra.modify = "StoneAxe";
        // Naming an item adds its localized name in brackets.
        Assert.Equal("Attack 25% (Stone axe)\n", item.GetExtraLocalization());
    }

    [Fact]
    public void DurabilityScalesByTheArmorOrWeaponK()
    {
        TestEnv.Fresh();
        var data = ParseObjects.instance;
        // The shared factors are saved here and put back in finally, so a failed assertion does
        // not leave them changed for other tests.
        float armorK = data.defaultValue.ArmorK, weaponK = data.defaultValue.WeaponK;
        try
        {
            data.defaultValue.ArmorK = 1.5f;
            data.defaultValue.WeaponK = 0.5f;
            // Armour is scaled by ArmorK: 300 x 1.5 = 450.
            Assert.Equal(450, data.items.GetTemplate("LeatherArmor").durability);
            // Weapons are scaled by WeaponK: 100 x 0.5 = 50, matching the 100 shown in the axe's
            // info text at factor 1.
            Assert.Equal(50, data.items.GetTemplate("StoneAxe").durability);
            // The torch keeps 300 whatever the factors are.
            Assert.Equal(300, data.items.GetTemplate("Torch").durability);
            Assert.Equal("Durability 100/300", data.items.GetTemplate("LeatherArmor").GetDurabilityLocalization(150));
        }
        finally
        {
            data.defaultValue.ArmorK = armorK;
            data.defaultValue.WeaponK = weaponK;
        }
    }

    [Fact]
    public void CraftCheckSumsEveryStackAgainstTheScaledIngredients()
    {
        TestEnv.Fresh();
        var items = new PlayerItemsColection();
        var ids = ParseObjects.instance.items;
        items.AddItem(1, ids.GetIdByName("Wood"), 1);
        items.AddItem(2, ids.GetIdByName("Wood"), 1);
        items.AddItem(3, ids.GetIdByName("Stone"), 3);
        // The two single Wood stacks are summed, 1 + 1, together with 3 Stone, which is enough for
        // one axe.
        Assert.True(items.CheckCraft("StoneAxe", 1));
        // Two axes double every ingredient, so the same stacks are too few.
        Assert.False(items.CheckCraft("StoneAxe", 2));
        Assert.False(items.CheckCraft("Kirk", 1));
        Assert.False(items.CheckCraft("NoSuchRecipe", 1));
    }

    [Fact]
    public void WeightedDrawsMergeRepeatsAndReachTheLastWeightUnit()
    {
        TestEnv.Fresh();
        var wheel = new RouletteAwardsTemplate
        {
            items = new[] { new RouletteAwardsItems { name = "Wood", amount = 2, weight = 3 }, new RouletteAwardsItems { name = "Stone", amount = 1, weight = 1 } },
            money = new RouletteAwardsMoney[0]
        };
        var awards = wheel.GetAwards(200);
        // Wood draws give 2 each and Stone draws 1, so halving the Wood amount and adding the
        // Stone amount counts the draws: 200. Single also shows repeats are merged into one entry
        // per name.
        Assert.Equal(200, awards.items.Single(i => i.name == "Wood").amount / 2 + awards.items.Single(i => i.name == "Stone").amount);
        Assert.Empty(wheel.GetAwards(0).items);
        var list = new ResourcesAddItemList { items = new[] { new ResourcesActionAddItem { item_name = "Leaf", weight = 3, amount = 2 }, new ResourcesActionAddItem { item_name = "Apple", weight = 1, amount = 1 } } };
        // Apple holds only the last 1 of 4 weight units; over 200 calls it must come up at least
        // once.
        Assert.Contains(Enumerable.Range(0, 200).SelectMany(_ => list.GetReward().items), i => i.name == "Apple");
    }
}
