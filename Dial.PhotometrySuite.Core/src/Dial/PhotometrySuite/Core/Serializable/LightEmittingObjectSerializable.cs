/*
 * Flat, settable copy of a light-emitting object for serialization, holding its area, length,
 * width, four side heights, shape and photometry. The photometry is always wrapped in its own
 * serializable form.
 */
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Serializable;

public sealed class LightEmittingObjectSerializable
{
    public LightEmittingObjectSerializable() { }

    public LightEmittingObjectSerializable(ILightEmittingObjectImmutable source)
    {
        Area = source.Area;
        // Dimensions are read through ILightEmittingObject, so a source that does not also
        // implement that interface throws InvalidCastException here.
        Length = ((ILightEmittingObject)source).Length;
        Width = ((ILightEmittingObject)source).Width;
        HeightC0 = ((ILightEmittingObject)source).HeightC0;
        HeightC90 = ((ILightEmittingObject)source).HeightC90;
        HeightC180 = ((ILightEmittingObject)source).HeightC180;
        HeightC270 = ((ILightEmittingObject)source).HeightC270;
        LightEmittingObjectShape = source.LightEmittingObjectShape;
        Photometry = new(source.Photometry);
    }

    public double Area { get; set; }

    public double Length { get; set; }

    public double Width { get; set; }

    public double HeightC0 { get; set; }

    public double HeightC90 { get; set; }

    public double HeightC180 { get; set; }

    public double HeightC270 { get; set; }

    public LightEmittingObjectShape LightEmittingObjectShape { get; set; }

    public PhotometrySerializable Photometry { get; set; }
}
