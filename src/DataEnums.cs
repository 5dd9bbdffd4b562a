// An item's subtype is its template type (PlayerItemsColection.GetSubtypeCountByTemplateSubtype takes a WeaponType).
global using ItemSubtype = WeaponType;

/// <summary>
/// Money kinds: the XML "currency" attributes and the analytics names use these names.
/// </summary>
public enum Currency
{
    GOLD,
    CRYSTAL_EGG,
    ANCILLARY,
    REAL,
    ADS
}

/// <summary>
/// Item type (items.xml "type"); also the tool a resource needs and an item's subtype. none = no type.
/// </summary>
public enum WeaponType
{
    none,
    Hand,
    Axe,
    Pickaxe,
    Sword,
    Spear,
    Bow,
    Arrow,
    Helmet,
    Armor,
    Boots,
    Resources,
    Food,
    Other,
    BuildingsWood,
    BuildingsStone,
    BuildingsInterior,
    BuildingsOther
}

public enum StatEnum
{
    HP,
    MAX_HP,
    FOOD,
    MAX_FOOD,
    OXYGEN,
    MAX_OXYGEN,
    ATTACK,
    ATTACK_SPEED,
    ATTACK_RANGE,
    DEFENSE
}

public enum EquipedSlot
{
    Inventory,
    RightArm,
    LeftArm,
    BothArm,
    Head,
    Body
}

public enum ItemInventoryType
{
    Weapons,
    Clothes,
    Resources,
    Buildings,
    Other
}

public enum ItemGlobalPropertiesListType
{
    armor,
    weapon
}

public enum ResourcesTypeHP
{
    hp
}

public enum ShopCategory
{
    Resources,
    Instruments,
    Weapons,
    Clothes,
    Buildings,
    CRYSTAL_EGG,
    GOLD
}

public enum ShopItemType
{
    ITEM,
    GOLD,
    EGG
}

public enum ShopRibbon
{
    none,
    hit,
    sale,
    best
}
