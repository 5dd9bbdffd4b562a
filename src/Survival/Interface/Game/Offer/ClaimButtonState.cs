namespace Survival.Interface.Game.Offer
{
    /// <summary>
    /// The card's claim button. Locked (OfferChecker's name) and Wait (the panel's name) are one
    /// state: this interval is claimed, the button waits for the next one.
    /// </summary>
    public enum ClaimButtonState
    {
        Buy,
        Claim,
        Wait,
        Locked = Wait
    }
}
