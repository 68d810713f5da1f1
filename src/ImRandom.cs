/// <summary>
/// Seeded randomizer of a run, so the same seed picks the same levels, tiles and decorations.
/// </summary>
public class ImRandom
{
    private readonly System.Random random;

    public ImRandom(int seed)
    {
        random = new System.Random(seed);
    }

    /// <summary>
    /// Returns a value from min up to max - 1, e.g. Range(0, 2) gives 0 or 1.
    /// </summary>
    public int Range(int min, int max)
    {
        return random.Next(min, max);
    }
}
