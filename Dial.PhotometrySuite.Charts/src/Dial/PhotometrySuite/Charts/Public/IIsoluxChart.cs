namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The isolux lines of one luminaire on a plane below it.
    /// </summary>
    public interface IIsoluxChart : IPhotometryChart
    {
    }
}
