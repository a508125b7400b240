namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The intensity or luminance values of a light distribution as a table.
    /// </summary>
    public interface ILightDistributionDataTableChart : IDataTableChart
    {
    }
}
