/*
 * Puts a single observer in the middle of a square viewport whose side is twice Radius plus
 * LabelMargin. With the base values, Radius = (55 - 10) * 10 = 450 and LabelMargin = 450 / 4 = 112
 * (integer division), so Width = Height = 1124 chart units and Center = (562, 562). The XML form
 * is the base attributes plus an optional Observer element.
 */
using System.Xml.Linq;
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.DataImpl.GlareRatingChart;

/// <summary>
/// One observer in the middle of a square chart: its circle plus room for the angle labels.
/// </summary>
public class GlareRatingPointChartSettings : GlareRatingChartSettings, IGlareRatingPointChartSettings
{
    public GlareRatingPointChartSettings(IGlareRatingObserverData observer, int targetSize, double refCoordSysZRotation, double buildingRotation)
        : base(targetSize, refCoordSysZRotation, buildingRotation)
    {
        Observer = observer;
    }

    public IGlareRatingObserverData Observer { get; set; }

    public Point2D Center => new(Width / 2, Height / 2);

    public override int Width => 2 * (Radius + LabelMargin);
    public override int Height => Width;

    public override XElement ToXml()
    {
        var element = base.ToXml();
        if (Observer != null)
            element.Add(Observer.ToXml());
        return element;
    }

    public override void FromXml(XElement elem)
    {
        base.FromXml(elem);
        var observer = elem.Element("Observer");
        // When the element has no Observer child, the current Observer is kept; it is not reset to
        // null.
        if (observer != null)
            Observer = GlareRatingObserverData.FromXml(observer);
    }
}
