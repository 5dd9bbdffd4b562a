namespace Survival.Interface.Game.Sales
{
    /// <summary>
    /// The shop tab a sale belongs to, which also picks the sale button's sprite.
    /// </summary>
    public enum SaleType
    {
        Item,
        Gold,
        Egg
    }
}
