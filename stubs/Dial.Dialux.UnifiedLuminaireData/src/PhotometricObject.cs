// Stands in for the photometric object (light distribution table) of a light-emitting object in the host's luminaire-data library.
namespace Dial.Dialux.UnifiedLuminaireData;

public class PhotometricObject
{
    public int NrCPlanes => CPlane.Length;

    public int NrGAngles => GAngle.Length;

    /// <summary>
    /// C plane angles in degrees, the full circle.
    /// </summary>
    public double[] CPlane { get; internal set; } = Array.Empty<double>();

    /// <summary>
    /// Gamma angles in degrees.
    /// </summary>
    public double[] GAngle { get; internal set; } = Array.Empty<double>();

    /// <summary>
    /// Intensity (cd/klm) in C plane i at gamma angle j.
    /// </summary>
    public double[,] I2Value { get; internal set; } = new double[0, 0];

    /// <summary>
    /// Light output ratio in percent.
    /// </summary>
    public double EtaA { get; set; }

    /// <summary>
    /// Downward flux fraction in percent.
    /// </summary>
    public double EtaB { get; set; }
}
