namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// Which award layout the offer panel uses for an offer.
    /// </summary>
    public enum AwardInterfaceType
    {
        Base,
        Standart,
        Retro_Rays,
        Base_Dino,
        ViewAdsBig,
        ViewAdsSmall,
        NoAds,
        FirstPurchase_01,
        FirstPurchase_02,
        FirstPurchase_03
    }
}
