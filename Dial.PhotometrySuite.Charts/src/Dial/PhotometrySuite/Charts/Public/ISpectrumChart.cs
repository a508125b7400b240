namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The relative spectral distribution of the first equipment's spectrum.
    /// </summary>
    public interface ISpectrumChart : IPhotometryChart
    {
    }
}
