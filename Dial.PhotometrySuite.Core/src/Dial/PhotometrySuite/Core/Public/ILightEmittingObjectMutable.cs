/*
 * Writable light-emitting object: new redeclares the dimensions, area, shape and photometry with
 * setters.
 */
using Dial.PhotometrySuite.Core.BaseFormat;

namespace Dial.PhotometrySuite.Core.Public;

public interface ILightEmittingObjectMutable : ILightEmittingObjectImmutable
{
    public new double Length { get; set; }
    public new double Width { get; set; }
    public new double HeightC0 { get; set; }
    public new double HeightC90 { get; set; }
    public new double HeightC180 { get; set; }
    public new double HeightC270 { get; set; }
    public new double Area { get; set; }
    public new LightEmittingObjectShape LightEmittingObjectShape { get; set; }
    /// <summary>
    /// Photometry is narrowed to IPhotometryMutable, so its fields can be edited through this view
    /// as well.
    /// </summary>
    public new IPhotometryMutable Photometry { get; set; }
}
