/*
 * Describes one glare rating observer: its position, its computed result, a critical and a minimum
 * value, and a validity flag. Every property can be set, and the observer can be written as an XML
 * element.
 */
using System.Xml.Linq;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;

public interface IGlareRatingObserverData
{
    IGlareRatingCalcResult GlareRatingCalcResult { get; set; }
    double                 CriticalValue         { get; set; }
    double                 MinValue              { get; set; }
    Point2D                Position              { get; set; }
    bool                   IsValid               { get; set; }

    XElement ToXml();
}
