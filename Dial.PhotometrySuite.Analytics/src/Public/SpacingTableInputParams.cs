/*
 * Input for the emergency spacing table method: two minimum values, a maximum diversity as long,
 * and route width.
 */
namespace Dial.PhotometrySuite.Analytics.Public;
using CIE.Utilization;
using Core.Public;

public struct SpacingTableInputParams
{
    public double EMinCenterLine { get; set; }  
    public double EMinHalfWidth { get; set; }   
    public long MaxDiversity { get; set; }
    public double EscapeRouteWidth { get; set; }
}
