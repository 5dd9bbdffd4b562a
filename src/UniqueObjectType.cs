/// <summary>
/// Layer of unique world objects streamed by a cell: resources and other unique items, or animals.
/// </summary>
public enum UniqueObjectType
{
    Unique,
    Animal
}
