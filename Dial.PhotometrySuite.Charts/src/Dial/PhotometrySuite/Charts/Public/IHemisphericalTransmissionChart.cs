namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The transmission of the 145 Tregenza sky patches over the hemisphere.
    /// </summary>
    public interface IHemisphericalTransmissionChart : IChart
    {
    }
}
