/*
 * Places the glare rating observers on a rotated grid and keeps them placed. The constructor,
 * every setter of a count, an adjust flag or the rotation, and FromXml all end in PlaceObservers.
 * That method writes each observer's Position from Width, Height, the borders and the spacings,
 * which are all derived from these values. ToXml and FromXml round-trip the grid together with the
 * observers' own XML.
 */
using System.Globalization;
using System.Xml.Linq;
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.DataImpl.GlareRatingChart;

/// <summary>
/// Observers on a PointCountX x PointCountY grid, row by row from the lower left, turned by
/// Rotation (radians) about the chart centre. The settings place the observers: observer i stands
/// in column i % PointCountX, row i / PointCountX. Along an axis with its adjust flag set the
/// points are spread so that neighbouring observer circles just clear each other, and the chart
/// keeps one spacing beyond the outer points for the frame; otherwise the given spacing (chart
/// units) is used.
/// </summary>
public class GlareRatingGridChartSettings : GlareRatingChartSettings, IGlareRatingGridChartSettings
{
    /// <summary>
    /// The constructor and FromXml write these fields directly, so placement runs only once, after
    /// all of them are set. The two distances keep the spacing as given even while an adjust flag
    /// overrides it.
    /// </summary>
    private double _pointDistanceX;
    private double _pointDistanceY;
    private bool _adjustOnX;
    private bool _adjustOnY;
    private int _pointCountX;
    private int _pointCountY;
    private double _rotation;

    public GlareRatingGridChartSettings(IList<IGlareRatingObserverData> observers, int pointCountX, int pointCountY,
        double pointDistanceX, double pointDistanceY, bool adjustOnX, bool adjustOnY, double rotationRad, int targetSize,
        double refCoordSysZRotation, double buildingRotation) : base(targetSize, refCoordSysZRotation, buildingRotation)
    {
        Observers = observers;
        _pointCountX = pointCountX;
        _pointCountY = pointCountY;
        _pointDistanceX = pointDistanceX;
        _pointDistanceY = pointDistanceY;
        _adjustOnX = adjustOnX;
        _adjustOnY = adjustOnY;
        _rotation = rotationRad;
        PlaceObservers();
    }

    public IList<IGlareRatingObserverData> Observers { get; }

    /// <summary>
    /// Changing any of these moves every observer at once, because the spacings, borders and chart
    /// size depend on them.
    /// </summary>
    public bool AdjustOnX { get => _adjustOnX; set { _adjustOnX = value; PlaceObservers(); } }
    public bool AdjustOnY { get => _adjustOnY; set { _adjustOnY = value; PlaceObservers(); } }
    public int PointCountX { get => _pointCountX; set { _pointCountX = value; PlaceObservers(); } }
    public int PointCountY { get => _pointCountY; set { _pointCountY = value; PlaceObservers(); } }
    public double Rotation { get => _rotation; set { _rotation = value; PlaceObservers(); } }

    public int PointDistanceX => AdjustOnX ? AdjustedDistance : (int)Math.Round(_pointDistanceX);
    public int PointDistanceY => AdjustOnY ? AdjustedDistance : (int)Math.Round(_pointDistanceY);

    /// <summary>
    /// Example with adjust on: Radius is (55 - 10) * 10 = 450, LabelMargin is 112 and the spacing
    /// is 1124, so BorderX is 1686. Three columns then give 2 * 1124 + 2 * 1686 = 5620.
    /// </summary>
    public override int Width => Math.Max(PointCountX - 1, 0) * PointDistanceX + 2 * BorderX;
    public override int Height => Math.Max(PointCountY - 1, 0) * PointDistanceY + 2 * BorderY;

    private int AdjustedDistance => 2 * (Radius + LabelMargin);
    private int BorderX => Radius + LabelMargin + (AdjustOnX ? PointDistanceX : 0);
    private int BorderY => Radius + LabelMargin + (AdjustOnY ? PointDistanceY : 0);

    private void PlaceObservers()
    {
        // Positions are taken relative to the chart centre, rotated, and shifted back. With
        // Rotation 0 and the 5620 example, observer 1 lands at 1686 + 1124 = 2810, the centre.
        var centreX = Width / 2.0;
        var centreY = Height / 2.0;
        var cos = Math.Cos(Rotation);
        var sin = Math.Sin(Rotation);
        // The PointCountX > 0 test keeps the modulo and division below from failing on an empty
        // grid.
        for (var i = 0; i < Observers.Count && PointCountX > 0; i++)
        {
            var x = BorderX + i % PointCountX * PointDistanceX - centreX;
            var y = BorderY + i / PointCountX * PointDistanceY - centreY;
            Observers[i].Position = new Point2D((int)Math.Round(centreX + x * cos - y * sin), (int)Math.Round(centreY + x * sin + y * cos));
        }
    }

    public override XElement ToXml()
    {
        var element = base.ToXml();
        // The given distances are saved, not the adjusted ones, so turning an adjust flag off
        // after reading restores the original spacing.
        element.Add(new XAttribute(nameof(PointCountX), PointCountX),
            new XAttribute(nameof(PointCountY), PointCountY),
            new XAttribute("PointDistanceXGiven", _pointDistanceX.ToString("R", CultureInfo.InvariantCulture)),
            new XAttribute("PointDistanceYGiven", _pointDistanceY.ToString("R", CultureInfo.InvariantCulture)),
            new XAttribute(nameof(AdjustOnX), AdjustOnX),
            new XAttribute(nameof(AdjustOnY), AdjustOnY),
            new XAttribute(nameof(Rotation), Rotation.ToString("R", CultureInfo.InvariantCulture)),
            Observers.Select(o => o.ToXml()));
        return element;
    }

    /// <summary>
    /// Reads the grid and the observers ToXml wrote.
    /// </summary>
    public override void FromXml(XElement elem)
    {
        base.FromXml(elem);
        // The observers read here replace the current ones in the same list, so Observers must be
        // a list that can change.
        Observers.Clear();
        foreach (var observer in elem.Elements("Observer"))
            Observers.Add(GlareRatingObserverData.FromXml(observer));
        _pointCountX = (int)elem.Attribute(nameof(PointCountX));
        _pointCountY = (int)elem.Attribute(nameof(PointCountY));
        _pointDistanceX = (double)elem.Attribute("PointDistanceXGiven");
        _pointDistanceY = (double)elem.Attribute("PointDistanceYGiven");
        _adjustOnX = (bool)elem.Attribute(nameof(AdjustOnX));
        _adjustOnY = (bool)elem.Attribute(nameof(AdjustOnY));
        _rotation = (double)elem.Attribute(nameof(Rotation));
        PlaceObservers();
    }
}
