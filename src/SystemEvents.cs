/// <summary>
/// Raisers of the system (platform service) events.
/// </summary>
public static class SystemEvents
{
    public static void GPGSLogin(bool authenticated)
    {
        Events.instance.Raise(new EventGPGSLogin { authenticated = authenticated });
    }
}
