using System.Globalization;
using System.Xml.Linq;
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.DataImpl.GlareRatingChart;

/// <summary>
/// One observer of a glare rating chart: its result, where it stands (in chart units; the grid
/// settings place their observers themselves) and the limits drawn with it. An observer is drawn
/// only once it is marked valid; the critical value 50 is the usual GR limit for outdoor areas.
/// </summary>
public class GlareRatingObserverData : IGlareRatingObserverData
{
    public IGlareRatingCalcResult GlareRatingCalcResult { get; set; }
    public double CriticalValue { get; set; } = 50;
    public double MinValue { get; set; } = 10;
    public Point2D Position { get; set; } = new Point2D(0, 0);
    public bool IsValid { get; set; }

    public XElement ToXml()
    {
        var element = new XElement("Observer",
            new XAttribute("CriticalValue", CriticalValue.ToString(CultureInfo.InvariantCulture)),
            new XAttribute("MinValue", MinValue.ToString(CultureInfo.InvariantCulture)),
            new XAttribute("X", Position.X),
            new XAttribute("Y", Position.Y),
            new XAttribute("IsValid", IsValid));
        if (GlareRatingCalcResult != null)
        {
            element.Add(new XElement("Result",
                new XAttribute("MaxValueIndex", GlareRatingCalcResult.MaxValueIndex),
                GlareRatingCalcResult.GlareRatingValues.Zip(GlareRatingCalcResult.Directions, (value, direction) =>
                    new XElement("Value",
                        new XAttribute("Direction", direction.ToString("R", CultureInfo.InvariantCulture)),
                        value.ToString("R", CultureInfo.InvariantCulture)))));
        }

        return element;
    }

    /// <summary>
    /// Reads what ToXml writes.
    /// </summary>
    public static GlareRatingObserverData FromXml(XElement element)
    {
        var observer = new GlareRatingObserverData
        {
            CriticalValue = (double)element.Attribute("CriticalValue"),
            MinValue = (double)element.Attribute("MinValue"),
            Position = new Point2D((int)element.Attribute("X"), (int)element.Attribute("Y")),
            IsValid = (bool)element.Attribute("IsValid")
        };
        var result = element.Element("Result");
        if (result != null)
        {
            var values = result.Elements("Value").ToList();
            observer.GlareRatingCalcResult = new GlareRatingCalcResult(
                values.Select(v => (double)v),
                values.Select(v => (double)v.Attribute("Direction")),
                (int)result.Attribute("MaxValueIndex"));
        }

        return observer;
    }
}
