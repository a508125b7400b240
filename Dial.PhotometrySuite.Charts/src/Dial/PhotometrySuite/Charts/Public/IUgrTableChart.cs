namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// The UGR table after CIE 117 (both table layouts).
    /// </summary>
    public interface IUgrTableChart : IChart
    {
    }
}
