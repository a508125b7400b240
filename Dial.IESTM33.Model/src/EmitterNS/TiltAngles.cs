using Dial.IESTM33.Model.IESTM.EmitterNS.TiltAnglesNS;

namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the tilt angle count and the tilt details.
/// </summary>
public class TiltAngles
{
    private int? _numberAngles;
    private Tilt _tilt;

    public TiltAngles()
    {
        // Created here because ShouldSerializeTilt dereferences it. Assigning null makes that
        // check throw.
        _tilt = new Tilt();
    }

    /// <summary>
    /// Conditional serialization check for Number of Angles
    /// </summary>
    public bool ShouldSerializeNumberAngles()
    {
        // A null NumberAngles is left out of the output.
        return NumberAngles.HasValue;
    }

    /// <summary>
    /// The number of tilt angles included in the luminous intensity measurements
    /// </summary>
    public int? NumberAngles
    {
        get { return _numberAngles; }
        set { _numberAngles = value; }
    }

    /// <summary>
    /// Conditional serialization check for Tilt
    /// </summary>
    public bool ShouldSerializeTilt()
    {
        // Tilt is written if either its value or its angle has a value.
        return Tilt.ShouldSerializeValue() || Tilt.ShouldSerializeangle();
    }

    /// <summary>
    /// Details of the tilt angles measured with lamps positioned such that their reference axes are in the vertical plane
    /// </summary>
    public Tilt Tilt
    {
        get { return _tilt; }
        set { _tilt = value; }
    }
}
