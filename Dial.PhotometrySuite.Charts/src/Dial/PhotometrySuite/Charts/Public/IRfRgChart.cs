namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The TM-30 fidelity index Rf against the gamut index Rg.
    /// </summary>
    public interface IRfRgChart : IPhotometryChart
    {
    }
}
