/*
 * Read-only light-emitting object that also exposes area, shape and photometry, plus an operation
 * that derives the shape.
 */
using Dial.PhotometrySuite.Core.BaseFormat;

namespace Dial.PhotometrySuite.Core.Public;

public interface ILightEmittingObjectImmutable : ILightEmittingObject
{
    public double Area { get; }
    public LightEmittingObjectShape LightEmittingObjectShape { get; }
    public IPhotometryImmutable Photometry { get; }

    public void DetermineShape();
}
