/*
 * Adds a maximum angle and a step mode to the cartesian light distribution chart's settings.
 */
namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface ICartesianLdcSettings : ILdcSettings
{
    double             MaximumAngle      { get; set; }
    CartesianStepSize  CartesianStepSize { get; set; }
}
