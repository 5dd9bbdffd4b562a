using UnityEngine;

/// <summary>
/// Opens the game's outside links and returns the URL opened. With app true the link targets the
/// installed app (store, social network); MyOpenURL falls back to the web form (app false) when
/// the app did not take focus.
/// </summary>
public static class GameURL
{
    /// <summary>
    /// Developer name from the bundle identifier, e.g. "com.company.game" gives "company".
    /// </summary>
    private static string developer
    {
        get
        {
            string[] parts = Application.identifier.Split('.');
            return parts.Length > 1 ? parts[1] : parts[0];
        }
    }

    private static string Open(string url)
    {
        Application.OpenURL(url);
        return url;
    }

    public static string urlMoreApps(bool app)
    {
        return Open((app ? "market://" : "https://play.google.com/store/") + "search?q=pub:" + developer);
    }

    public static string urlReview(bool app)
    {
        return Open((app ? "market://" : "https://play.google.com/store/apps/") + "details?id=" + Application.identifier);
    }

    public static string urlHelp(bool app)
    {
        return Open("mailto:support@" + developer + ".com?subject=" + Application.productName + " " + Application.version);
    }

    public static string urlVK(bool app)
    {
        return Open((app ? "vk://vk.com/" : "https://vk.com/") + developer);
    }

    public static string urlFB(bool app)
    {
        return Open((app ? "fb://facewebmodal/f?href=https://www.facebook.com/" : "https://www.facebook.com/") + developer);
    }
}
