namespace QuavaNix
{
    /// <summary>
    /// Marker for MinomexTest's type check.
    /// </summary>
    public interface ITest
    {
    }
}
