using Dial.IESTM33.Model.IESTM.EmitterNS.DataGenerationNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Describes how the data was produced. Empty members are left out of the XML.
/// </summary>
public class DataGeneration
{
    private bool? _simulation;
    private Laboratory _laboratory;
    private bool? _intensityScaling;
    private bool? _angleInterpolation;

    public DataGeneration()
    {
        // The Laboratory is created up front because ShouldSerializeLaboratory dereferences it. If
        // the setter is given null, that check throws a NullReferenceException during
        // serialization.
        _laboratory = new Laboratory();
    }

    /// <summary>
    /// Conditional serialization check for Simulation
    /// </summary>
    public bool ShouldSerializeSimulation()
    {
        return Simulation.HasValue;
    }

    /// <summary>
    /// True if the data described in this report was simulated
    /// </summary>
    public bool? Simulation
    {
        get { return _simulation; }
        set { _simulation = value; }
    }

    /// <summary>
    /// Conditional serialization check for Laboratory
    /// </summary>
    public bool ShouldSerializeLaboratory()
    {
        // The Laboratory element is written only if at least one of its own members would be
        // written. A laboratory with all fields empty is left out entirely.
        return Laboratory.ShouldSerializeCertification() || Laboratory.ShouldSerializeApprovalBody() || Laboratory.ShouldSerializeApprovalScope() || Laboratory.ShouldSerializeMeasUncertainty();
    }

    /// <summary>
    /// Details about the laboratory that performed testing
    /// </summary>
    public Laboratory Laboratory
    {
        get { return _laboratory; }
        set { _laboratory = value; }
    }

    /// <summary>
    /// Conditional serialization check for Intensity Scaling
    /// </summary>
    public bool ShouldSerializeIntensityScaling()
    {
        // A null IntensityScaling is left out; both true and false are written.
        return IntensityScaling.HasValue;
    }

    /// <summary>
    /// A single number that was used to multiply all intensity values (e.g. lux) in the photometric description in IESTM33 to match the expected measured luminous flux or used to normalize all intensity values as directed by IESTM33
    /// </summary>
    public bool? IntensityScaling
    {
        get { return _intensityScaling; }
        set { _intensityScaling = value; }
    }

    /// <summary>
    /// Conditional serialization check for Angle Interpolation
    /// </summary>
    public bool ShouldSerializeAngleInterpolation()
    {
        // A null AngleInterpolation is left out; both true and false are written.
        return AngleInterpolation.HasValue;
    }

    /// <summary>
    /// TRUE if the photometric description used non-zero angular increments; FALSE if the photometric description utilizes zero angular increment
    /// </summary>
    public bool? AngleInterpolation
    {
        get { return _angleInterpolation; }
        set { _angleInterpolation = value; }
    }

}
