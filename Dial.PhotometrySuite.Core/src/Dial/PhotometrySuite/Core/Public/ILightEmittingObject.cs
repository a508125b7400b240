/*
 * Light-emitting object: a distribution plus its size, with one height per main C-plane, and the
 * projected area for a C and G direction in degrees.
 */
namespace Dial.PhotometrySuite.Core.Public;

public interface ILightEmittingObject : ILightDistribution
{
    public double Length { get; }
    public double Width { get; }
    public double HeightC0 { get; }
    public double HeightC90 { get; }
    public double HeightC180 { get; }
    public double HeightC270 { get; }

    public double GetProjectedArea(double cInDegree, double gInDegree);
}
