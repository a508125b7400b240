using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Import;

/// <summary>
/// What a reader took from a file, before it becomes photometry data. Planes hold only the measured
/// C planes in cd/klm of TotalFlux; a NaN TotalFlux (absolute IES) means the planes are in cd and the
/// flux is integrated from them. Lengths are in mm, ratios are fractions.
/// </summary>
internal sealed class RawPhotometry
{
    public string Manufacturer = string.Empty;
    public string ProductName = string.Empty;
    public string ProductNumber = string.Empty;
    public string ReportNumber = string.Empty;
    public string Laboratory = string.Empty;
    public string Filename = string.Empty;
    public string DateAndOperator = string.Empty;
    public string MeasuringDate = string.Empty;
    public LdtGeometry Geometry;
    public LdtSymmetry Symmetry;
    public double Length, Width, Height;
    public double LeoLength, LeoWidth, LeoHeightC0, LeoHeightC90, LeoHeightC180, LeoHeightC270;
    public double? DownwardFluxFraction;
    public double? LightOutputRatio;
    public double ConversionFactor = 1.0;
    public double Tilt;
    public bool IsAbsolute;
    public double TotalFlux;
    public List<LampSet> LampSets = new();
    public double[] DirectRatios = new double[10];
    public List<Halfplane> Planes = new();
    public double[] GAngles = Array.Empty<double>();
    /// <summary>
    /// C angles a rotationally symmetric plane is copied to; null gives 24 planes in 15° steps.
    /// </summary>
    public double[]? RotationGrid;
    public Dictionary<string, List<string>> RawInformation = new();
    /// <summary>
    /// Line where the intensity table starts, for messages raised while building.
    /// </summary>
    public int DataRow;
}
