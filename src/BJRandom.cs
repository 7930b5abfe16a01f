/// <summary>
/// Seeded random numbers that come out the same for the same seed on every machine (the seed is
/// sent to the server with the result). A 64-bit linear congruential generator (Knuth's MMIX
/// constants); NextDouble takes the top 53 bits of the next state.
/// </summary>
public class BJRandom
{
    private ulong state_;

    public BJRandom(ulong seed)
    {
        state_ = seed;
    }

    /// <summary>A number in [0, 1).</summary>
    public double NextDouble()
    {
        unchecked
        {
            state_ = state_ * 6364136223846793005UL + 1442695040888963407UL;
        }
        return (state_ >> 11) * (1.0 / 9007199254740992.0);
    }
}
