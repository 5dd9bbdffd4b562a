/// <summary>
/// Role of the player's pet; a pet guards the player.
/// </summary>
public enum PlayerPetType
{
    GUARD
}
