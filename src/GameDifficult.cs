public enum Difficult
{
    EASY,
    HARD
}

/// <summary>
/// Difficulty of the current game. On HARD, dying costs the pet and every item not equipped.
/// </summary>
public class GameDifficult
{
    public Difficult difficult = Difficult.EASY;
}
