namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The cone diagram: beam diameters and illuminances at several distances.
    /// </summary>
    public interface IConeChart : IPhotometryChart
    {
    }
}
