/// <summary>
/// Teams; Blue and Red index the two team shops as value - 1.
/// </summary>
public enum TeamType
{
    Neutral = 0,
    Blue = 1,
    Red = 2
}
