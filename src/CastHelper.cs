/// <summary>
/// Type test and cast in one call; false for null or for an object of another type.
/// </summary>
public static class CastHelper
{
    public static bool Cast<T>(object source, out T result)
    {
        if (source is T cast)
        {
            result = cast;
            return true;
        }

        result = default(T);
        return false;
    }
}
