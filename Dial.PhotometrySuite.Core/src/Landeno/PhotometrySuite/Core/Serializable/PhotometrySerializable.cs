/*
 * Flattens an IPhotometryImmutable into one settable object. ConversionFactor and the Elx values
 * come from the photometry itself, and the distribution data comes from its LightDistribution.
 */
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Serializable;

public sealed class PhotometrySerializable
{
    /// <summary>
    /// Leaves the arrays null and the numbers zero until the setters are used.
    /// </summary>
    public PhotometrySerializable()
    {
    }

    public PhotometrySerializable(IPhotometryImmutable source)
    {
        this.ConversionFactor = source.ConversionFactor;
        this.ElxSymmetry = source.ElxSymmetry;
        this.ElxFluxDistribution = source.ElxFluxDistribution;
        this.ElxLuminanceDistribution = source.ElxLuminanceDistribution;

        // source.LightDistribution must be non-null. CAngles, GAngles and IValues are assigned
        // without copying, so this object refers to whatever arrays the distribution's getters
        // return, and edits through either side reach the same elements.
        this.LdcTypeThreshold = source.LightDistribution.LdcTypeThreshold;
        this.TotalFlux = source.LightDistribution.TotalFlux;
        this.CAngles = source.LightDistribution.CAngles;
        this.GAngles = source.LightDistribution.GAngles;
        this.IValues = source.LightDistribution.IValues;
        this.CIncrement = source.LightDistribution.CIncrement;
        this.GIncrement = source.LightDistribution.GIncrement;
        this.LdtSymmetry = source.LightDistribution.LdtSymmetry;
        this.IsAbsolutePhotometry = source.LightDistribution.IsAbsolutePhotometry;
    }

    public double ConversionFactor { get; set; }
    public ElxSymmetry ElxSymmetry { get; set; }
    public ElxFluxDistribution ElxFluxDistribution { get; set; }
    public ElxLuminanceDistribution ElxLuminanceDistribution { get; set; }
    public double LdcTypeThreshold { get; set; }
    public double TotalFlux { get; set; }
    public double[] CAngles { get; set; }
    public double[] GAngles { get; set; }
    public double[] IValues { get; set; }
    public double CIncrement { get; set; }
    public double GIncrement { get; set; }
    public LdtSymmetry LdtSymmetry { get; set; }
    public bool IsAbsolutePhotometry { get; set; }
}
