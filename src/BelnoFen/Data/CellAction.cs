namespace BelnoFen.Data
{
    /// <summary>
    /// Which layer of a cell a queued load fills.
    /// </summary>
    public enum CellAction
    {
        LOAD_STATIC,
        LOAD_UNIQUE,
        LOAD_ANIMAL
    }
}
