/*
 * Models a luminous area by its length, width, four side heights, derived shape, area and an
 * attached photometry. Its constructors fill these fields from an interface copy, a serializable
 * form, raw dimensions plus a light distribution, or another object's dimensions with a given
 * photometry. The light-distribution properties are read through the current photometry on every
 * access. DetermineShape classifies the dimensions, and GetProjectedArea picks a box, sphere or
 * cylinder formula to return the area seen from a C/gamma direction.
 */
using System.Linq;
using static System.Math;

using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Core.Serializable;
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Core.BaseFormat;

internal sealed class LightEmittingObject :
    ILightEmittingObjectMutable,
    ILightEmittingObjectImmutable
{
    #region Fields
    private double _area;
    private double _leoHeightC0;
    private double _leoHeightC180;
    private double _leoHeightC270;
    private double _leoHeightC90;
    private double _leoLength;
    private LightEmittingObjectShape _leoShape;
    private double _leoWidth;
    /// <summary>
    /// Replacing this through the mutable Photometry setter changes what every light-distribution
    /// property below returns.
    /// </summary>
    private IPhotometryMutable _photometry;
    #endregion Fields

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    public LightEmittingObject(IPhotometryMutable photometry) => _photometry = photometry;

    public LightEmittingObject(ILightEmittingObjectImmutable source)
    {
        _area = source.Area;

        _leoLength = source.Length;
        _leoWidth = source.Width;
        _leoHeightC0 = source.HeightC0;
        _leoHeightC90 = source.HeightC90;
        _leoHeightC180 = source.HeightC180;
        _leoHeightC270 = source.HeightC270;
        _leoShape = source.LightEmittingObjectShape;

        // The source photometry is wrapped in a new Photometry instead of storing the source's
        // reference.
        _photometry = new Photometry(source.Photometry);
    }

    public LightEmittingObject(LightEmittingObjectSerializable source)
    {
        _area = source.Area;

        _leoLength = source.Length;
        _leoWidth = source.Width;
        _leoHeightC0 = source.HeightC0;
        _leoHeightC90 = source.HeightC90;
        _leoHeightC180 = source.HeightC180;
        _leoHeightC270 = source.HeightC270;
        _leoShape = source.LightEmittingObjectShape;

        _photometry = new Photometry(source.Photometry);
    }

    public LightEmittingObject(ILightDistribution ld, double length, double width,
        double heightC0, double heightC90, double heightC180, double heightC270)
    {
        _leoLength = length;
        _leoWidth = width;
        _leoHeightC0 = heightC0;
        _leoHeightC90 = heightC90;
        _leoHeightC180 = heightC180;
        _leoHeightC270 = heightC270;

        ((ILightEmittingObjectImmutable)this).DetermineShape();

        // For rotational symmetry, length is treated as a diameter and width is ignored: length
        // 0.2 gives PI * 0.04 / 4 ≈ 0.0314. Otherwise the area is length times width.
        _area = ld.LdtSymmetry == LdtSymmetry.Rotation ? PI * (_leoLength * _leoLength / 4.0)
            : _leoLength * _leoWidth;

        _photometry = new Photometry(ld);
    }

    public LightEmittingObject(IPhotometryMutable photometry, ILightEmittingObject lightEmittingObject)
    {
        // The given photometry reference is stored as is, while the dimensions are copied through
        // the mutable setters below.
        _photometry = photometry;

        ((ILightEmittingObjectMutable)this).Length = lightEmittingObject.Length;
        ((ILightEmittingObjectMutable)this).Width = lightEmittingObject.Width;
        ((ILightEmittingObjectMutable)this).HeightC0 = lightEmittingObject.HeightC0;
        ((ILightEmittingObjectMutable)this).HeightC90 = lightEmittingObject.HeightC90;
        ((ILightEmittingObjectMutable)this).HeightC180 = lightEmittingObject.HeightC180;
        ((ILightEmittingObjectMutable)this).HeightC270 = lightEmittingObject.HeightC270;
    }
    #endregion Constructors

    #region Output string
    /// <summary>
    /// String with light emitting object
    /// </summary>
    public override string ToString()
        => $"{_leoShape}: L{_leoLength} m x W{_leoWidth} m = {_area:F2} m²";
    #endregion Output string

    #region ILightDistribution
    /// <summary>
    /// Each property here reads through _photometry when it is accessed, so no values are cached.
    /// </summary>
    public LdtSymmetry LdtSymmetry => _photometry.LightDistribution.LdtSymmetry;

    public bool IsAbsolutePhotometry => _photometry.LightDistribution.IsAbsolutePhotometry;

    public double LdcTypeThreshold => _photometry.LightDistribution.LdcTypeThreshold;

    public double TotalFlux => _photometry.LightDistribution.TotalFlux;

    public double[] CAngles => _photometry.LightDistribution.CAngles;

    public double[] GAngles => _photometry.LightDistribution.GAngles;

    public double[] IValues => _photometry.LightDistribution.IValues;

    public double CIncrement => _photometry.LightDistribution.CIncrement;

    public double GIncrement => _photometry.LightDistribution.GIncrement;

    public IMessageHandler MsgHandler => _photometry.LightDistribution.MsgHandler;

    #endregion ILightDistribution

    #region ILightEmittingObjectMutable
    /// <summary>
    /// These setters only store values, and shape and area are not recalculated when they run.
    /// </summary>
    double ILightEmittingObjectMutable.Length { get => _leoLength; set => _leoLength = value; }

    double ILightEmittingObjectMutable.Width { get => _leoWidth; set => _leoWidth = value; }

    double ILightEmittingObjectMutable.HeightC0 { get => _leoHeightC0; set => _leoHeightC0 = value; }

    double ILightEmittingObjectMutable.HeightC90 { get => _leoHeightC90; set => _leoHeightC90 = value; }

    double ILightEmittingObjectMutable.HeightC180 { get => _leoHeightC180; set => _leoHeightC180 = value; }

    double ILightEmittingObjectMutable.HeightC270 { get => _leoHeightC270; set => _leoHeightC270 = value; }

    double ILightEmittingObjectMutable.Area { get => _area; set => _area = value; }

    LightEmittingObjectShape ILightEmittingObjectMutable.LightEmittingObjectShape
    { get => _leoShape; set => _leoShape = value; }

    IPhotometryMutable ILightEmittingObjectMutable.Photometry
    { get => _photometry; set => _photometry = value; }
    #endregion ILightEmittingObjectMutable

    #region ILightEmittingObject
    double ILightEmittingObject.Length => _leoLength;

    double ILightEmittingObject.Width => _leoWidth;

    double ILightEmittingObject.HeightC0 => _leoHeightC0;

    double ILightEmittingObject.HeightC90 => _leoHeightC90;

    double ILightEmittingObject.HeightC180 => _leoHeightC180;

    double ILightEmittingObject.HeightC270 => _leoHeightC270;
    #endregion ILightEmittingObject

    #region ILightEmittingObjectImmutable
    double ILightEmittingObjectImmutable.Area => _area;

    LightEmittingObjectShape ILightEmittingObjectImmutable.LightEmittingObjectShape => _leoShape;

    IPhotometryImmutable ILightEmittingObjectImmutable.Photometry => _photometry;

    /// <summary>
    /// Determines the shape of the LEO based on dimensions.
    /// </summary>
    void ILightEmittingObjectImmutable.DetermineShape()
    {
        var width = _leoWidth;
        var height = _leoLength;
        // The largest of the four side heights stands for the depth, so a single positive side
        // height counts as a positive depth.
        var depth = new[] { _leoHeightC0, _leoHeightC90, _leoHeightC180, _leoHeightC270 }.Max();

        // The order of checks decides overlapping cases. Length 0.2, width 0 and all heights 0
        // gives Circular. The same length with HeightC0 exactly 0.2 gives Sphere. With HeightC0
        // 0.1 it gives VerticalCylinder. With a positive width, zero heights give Rectangular and
        // any positive height gives RectangularWithLuminousSides.
        _leoShape = height.IsPositive() && width.IsZero() && depth.IsZero()
            ? LightEmittingObjectShape.Circular
            // A sphere is indicated by a height = diameter, which suffices as by definition height = width = depths for a sphere
            // The epsilons have been removed to prevent accepting cylinders that are too short for sphere
            : height.IsPositive() && width.IsZero() && _leoHeightC0.IsPositive() && height.Equals(_leoHeightC0)
            ? LightEmittingObjectShape.Sphere
            : height.IsPositive() && width.IsZero() && depth.IsPositive()
                ? LightEmittingObjectShape.VerticalCylinder
                : height.IsPositive() && width.IsPositive() && depth.IsZero()
                    ? LightEmittingObjectShape.Rectangular
                    : height.IsPositive() && width.IsPositive() && depth.IsPositive()
                        ? LightEmittingObjectShape.RectangularWithLuminousSides
                        : LightEmittingObjectShape.Unknown;
    }
    #endregion ILightEmittingObjectImmutable

    #region Projected surface
    /// <summary>
    /// direction in horizontal angle (C)
    /// direction in vertical angle (phi)
    /// </summary>
    public double GetProjectedArea(double cInDegree, double gInDegree)
    {
        // The formula is chosen from the current width and heights, not from _leoShape. A
        // zero-width object whose length differs from HeightC0 uses the cylinder formula, so a
        // flat disc gets only its footprint term.
        var projArea = HasBoxShape()
            ? GetProjectedAreaForBoxShape(cInDegree, gInDegree)
            : HasSphereShape() ? GetProjectedAreaForSphereShape() : GetProjectedAreaForCylinderShape(gInDegree);

        // Due to numerical issues, sometime calculated projected area for tilted luminaires becomes negative
        return projArea < 0.001 ? 0.0 : projArea;
    }

    /// <summary>
    /// v points along azimuth C at gamma measured from straight down, so G=0 gives (0,0,-1). Each
    /// face area is weighted by its scalar product with v. Example: length 1, width 0.5, HeightC0
    /// 0.1, C=0, G=60 gives v ≈ (0.866, 0, -0.5), so 0.5*0.5 + 0.1*0.866 ≈ 0.337.
    /// </summary>
    private double GetProjectedAreaForBoxShape(double cInDegree, double gInDegree)
    {
        // Source:
        // https://stackoverflow.com/questions/33642399/how-to-calculate-cos-between-vectors-which-equal-to-zero
        var vX = new Vector3D(1, 0, 0);
        var vY = new Vector3D(0, 1, 0);
        var vXNeg = new Vector3D(-1, 0, 0);
        var vYNeg = new Vector3D(0, -1, 0);
        // This normal points downward, matching v at gamma 0.
        var vZ = new Vector3D(0, 0, -1);

        // calculate surfaces
        var xSurface = _leoLength * _leoHeightC0;
        // The sides facing C90 and C270 span the width, and the sides facing C0 and C180 span the
        // length.
        var ySurface = _leoWidth * _leoHeightC90;
        var xNegSurface = _leoLength * _leoHeightC180;
        var yNegSurface = _leoWidth * _leoHeightC270;
        var zSurface = _leoWidth * _leoLength;

        double projArea = 0;
        var cInRad = cInDegree.ToRadian();
        var gInRad = gInDegree.ToRadian();

        var v = new Vector3D(Cos(cInRad) * Sin(gInRad), Sin(cInRad) * Sin(gInRad), -Cos(gInRad));
        // Calculate projected surface for z-dimension to be added
        var dotP = vZ * v;
        // Abs counts the horizontal face from above and below alike, while side faces only add
        // when they face the viewer.
        projArea += zSurface * Abs(dotP);

        // Calculate projected surface for x-dimension to be added
        if (!xSurface.IsZero())
        {
            dotP = vX * v;
            // Max clips negative products, so a side turned away from the direction adds nothing.
            projArea += xSurface * Max(dotP, 0);
        }

        // Calculate projected surface for y-dimension to be added
        if (!ySurface.IsZero())
        {
            dotP = vY * v;
            projArea += ySurface * Max(dotP, 0);
        }

        // Calculate projected surface for x-negative-dimension to be added
        if (!xNegSurface.IsZero())
        {
            dotP = vXNeg * v;
            projArea += xNegSurface * Max(dotP, 0);
        }

        // Calculate projected surface for y-negative-dimension to be added
        if (!yNegSurface.IsZero())
        {
            dotP = vYNeg * v;
            projArea += yNegSurface * Max(dotP, 0);
        }

        return projArea;
    }

    /// <summary>
    /// Length is taken as the diameter and HeightC0 as the cylinder height. Example: length 0.2 and
    /// HeightC0 0.5 give ≈ 0.0314 at G=0 and 0.1 at G=90.
    /// </summary>
    private double GetProjectedAreaForCylinderShape(double gInDegree)
    {
        // Determine roof area
        var cylinderRoofSurface = _leoLength * _leoHeightC0;

        // Determine (horizontal) footprint surface using diameter
        return _leoLength * _leoLength * PI / 4.0 * Abs(Cos(gInDegree.ToRadian()))
            + (cylinderRoofSurface * Abs(Sin(gInDegree.ToRadian())));
    }

    /// <summary>
    /// The result is the same from every direction, so no angles are needed.
    /// </summary>
    private double GetProjectedAreaForSphereShape()
    {
        // Determine (horizontal) footprint surface using diameter
        return PI * (_leoLength * _leoLength) / 4.0;
    }

    /// <summary>
    /// double.Epsilon is the smallest positive double, so any positive width selects the box
    /// formula.
    /// </summary>
    private bool HasBoxShape()
        => _leoWidth > double.Epsilon;

    /// <summary>
    /// A zero-width object counts as a sphere when length matches HeightC0. An object with zero
    /// length and zero HeightC0 also matches and gets zero area.
    /// </summary>
    private bool HasSphereShape()
        => _leoLength.IsEqual(_leoHeightC0, double.Epsilon)
        && !HasBoxShape();
    #endregion Projected surface
}
