using Dial.PhotometrySuite.Charts.Public;

// In the Charts namespace itself: EmergencySpacingTable.cs names it without importing Charts.Public.
namespace Dial.PhotometrySuite.Charts
{
    /// <summary>
    /// The spacing table of an emergency luminaire over its mounting heights.
    /// </summary>
    public interface IEmergencySpacingTable : IDataTableChart
    {
    }
}
