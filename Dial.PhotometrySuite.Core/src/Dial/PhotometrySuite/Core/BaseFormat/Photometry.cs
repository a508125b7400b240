/*
 * Holds one luminous-intensity photometry. A conversion factor and three classification values are
 * stored directly, and every light distribution query is forwarded to a wrapped
 * ILightDistribution. The mutable and immutable interfaces are implemented explicitly over the
 * same fields. A value set through IPhotometryMutable, including a replaced distribution, is
 * therefore what IPhotometryImmutable and the forwarded properties return next. Instances are
 * built empty, from another photometry or its serialized form, or around an existing distribution.
 */
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using System.Diagnostics;

namespace Dial.PhotometrySuite.Core.BaseFormat;

/// <summary>
/// The debugger line reads from the wrapped distribution, so it shows the symmetry, flux and
/// absolute flag of whichever distribution is currently assigned.
/// </summary>
[DebuggerDisplay("{_lightDistribution.LdtSymmetry}, {_lightDistribution.TotalFlux} lm, Absolute {_lightDistribution.IsAbsolutePhotometry}")]
internal sealed class Photometry : IPhotometryMutable, IPhotometryImmutable, ILightDistribution, IMessageable
{
    #region Fields

    private double _conversionFactor;
    private ElxFluxDistribution _elxFluxDistribution;
    private ElxLuminanceDistribution _elxLuminanceDistribution;
    private ElxSymmetry _elxSymmetry;
    /// <summary>
    /// Every forwarded member dereferences this field, so it must hold a distribution whenever
    /// those members are read.
    /// </summary>
    private ILightDistribution _lightDistribution;

    #endregion
    
    #region Ctors

    public Photometry()
    {
        // Starts with a placeholder distribution. The other fields stay at zero, so ElxSymmetry is
        // None, both distribution classes are Undefined and the conversion factor is 0.
        _lightDistribution = new LightDistribution(null, 0.0, false, Std.PercentageTreshold);
    }

    public Photometry(IPhotometryImmutable source)
    {
        _conversionFactor           = source.ConversionFactor;
        _elxSymmetry                = source.ElxSymmetry;
        _elxFluxDistribution        = source.ElxFluxDistribution;
        _elxLuminanceDistribution   = source.ElxLuminanceDistribution;
        // Builds a new LightDistribution from the source's one, so the two photometries do not
        // share a distribution object.
        _lightDistribution          = new LightDistribution(source.LightDistribution);
    }

    public Photometry(Serializable.PhotometrySerializable source)
    {
        _conversionFactor           = source.ConversionFactor;
        _elxSymmetry                = source.ElxSymmetry;
        _elxFluxDistribution        = source.ElxFluxDistribution;
        _elxLuminanceDistribution   = source.ElxLuminanceDistribution;
        _lightDistribution          = new LightDistribution(source);
    }

    public Photometry(ILightDistribution lightDistribution)
    {
        // Keeps the given distribution by reference, so changes made through it are seen here. The
        // conversion factor and the classification fields stay at their zero defaults.
        _lightDistribution = lightDistribution;
    }

    #endregion

    #region Properties

    public List<Halfplane> HalfPlanes { get; } = [];

    #endregion
    
    #region ILightDistribution implementation

    /// <summary>
    /// Each of these reads the current field on every call, so replacing the distribution through
    /// IPhotometryMutable.LightDistribution changes their results at once.
    /// </summary>
    public LdtSymmetry LdtSymmetry => _lightDistribution.LdtSymmetry;
    public bool IsAbsolutePhotometry => _lightDistribution.IsAbsolutePhotometry;
    public double LdcTypeThreshold => _lightDistribution.LdcTypeThreshold;
    public double TotalFlux => _lightDistribution.TotalFlux;
    public double[] CAngles => _lightDistribution.CAngles;
    public double[] GAngles => _lightDistribution.GAngles;
    public double[] IValues => _lightDistribution.IValues;
    public double CIncrement => _lightDistribution.CIncrement;
    public double GIncrement => _lightDistribution.GIncrement;
    public IMessageHandler? MsgHandler => _lightDistribution.MsgHandler;

    #endregion
    
    #region IPhotometryMutable implementation

    /// <summary>
    /// These setters are explicit, so they are reachable only through an IPhotometryMutable
    /// reference.
    /// </summary>
    double IPhotometryMutable.ConversionFactor
    {
        get => _conversionFactor;
        set => _conversionFactor = value;
    }
    ElxSymmetry IPhotometryMutable.ElxSymmetry
    {
        get => _elxSymmetry;
        set => _elxSymmetry = value;
    }
    ElxFluxDistribution IPhotometryMutable.ElxFluxDistribution
    {
        get => _elxFluxDistribution;
        set => _elxFluxDistribution = value;
    }
    ElxLuminanceDistribution IPhotometryMutable.ElxLuminanceDistribution
    {
        get => _elxLuminanceDistribution;
        set => _elxLuminanceDistribution = value;
    }
    ILightDistribution IPhotometryMutable.LightDistribution
    {
        get => _lightDistribution;
        set => _lightDistribution = value;
    }

    #endregion

    #region IPhotometryImmutable implementation

    double IPhotometryImmutable.ConversionFactor                    => _conversionFactor;
    ElxSymmetry IPhotometryImmutable.ElxSymmetry                    => _elxSymmetry;
    ElxFluxDistribution IPhotometryImmutable.ElxFluxDistribution    => _elxFluxDistribution;
    ElxLuminanceDistribution IPhotometryImmutable.ElxLuminanceDistribution => _elxLuminanceDistribution;
    ILightDistribution IPhotometryImmutable.LightDistribution => _lightDistribution;

    #endregion
}
