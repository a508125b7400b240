namespace Dial.PhotometrySuite.Charts.Public
{
    /// <summary>
    /// A chart laid out as a table of text cells.
    /// </summary>
    public interface IDataTableChart : IChart
    {
    }
}
