/*
 * Holds the settings of the Cartesian light distribution chart: a fixed 800 x 500 px canvas, with
 * the copy constructor adding the maximum angle and step size to what the base copies.
 */
using Dial.PhotometrySuite.Charts.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataImpl;

/// <summary>
/// Cartesian light distribution curve on 800 x 500 px over the full 180°.
/// </summary>
public class CartesianLdcSettings : LdcSettings, ICartesianLdcSettings
{
    public CartesianLdcSettings() : base(800, 500)
    {
    }

    public CartesianLdcSettings(ICartesianLdcSettings other) : base(other)
    {
        MaximumAngle = other.MaximumAngle;
        CartesianStepSize = other.CartesianStepSize;
    }

    public double MaximumAngle { get; set; } = 90;
    public CartesianStepSize CartesianStepSize { get; set; } = CartesianStepSize.Full_180_Degree;
}
