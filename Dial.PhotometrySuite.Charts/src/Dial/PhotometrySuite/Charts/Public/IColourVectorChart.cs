namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The TM-30 colour vector graphic (gamut of test and reference source).
    /// </summary>
    public interface IColourVectorChart : IPhotometryChart
    {
    }
}
