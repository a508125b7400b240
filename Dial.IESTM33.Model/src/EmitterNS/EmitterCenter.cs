namespace Dial.IESTM33.Model.IESTM.EmitterNS;

/// <summary>
/// Holds the origin offsets along the three axes. Each offset is written only when it has a value.
/// </summary>
public class EmitterCenter
{
    private decimal? _lengthOffset;
    private decimal? _widthOffset;
    private decimal? _heightOffset;

    /// <summary>
    /// Conditional serialization check for Length Offset
    /// </summary>
    public bool ShouldSerializeLengthOffset()
    {
        // A zero offset still has a value and is written. Only null is left out.
        return LengthOffset.HasValue;
    }

    /// <summary>
    /// Offset of the software conventional origin from the geometric center of the emitter in the emitter length direction
    /// </summary>
    public decimal? LengthOffset
    {
        get { return _lengthOffset; }
        set { _lengthOffset = value; }
    }

    /// <summary>
    /// Conditional serialization check for Width Offset
    /// </summary>
    public bool ShouldSerializeWidthOffset()
    {
        // Returns false only when WidthOffset is null; zero is still written.
        return WidthOffset.HasValue;
    }

    /// <summary>
    /// Offset of the software conventional origin from the geometric center of the emitter in the emitter width direction
    /// </summary>
    public decimal? WidthOffset
    {
        get { return _widthOffset; }
        set { _widthOffset = value; }
    }

    /// <summary>
    /// Conditional serialization check for Height Offset
    /// </summary>
    public bool ShouldSerializeHeightOffset()
    {
        // Returns false only when HeightOffset is null; zero is still written.
        return HeightOffset.HasValue;
    }

    /// <summary>
    /// Offset of the software conventional origin from the geometric center of the emitter in the emitter height direction
    /// </summary>
    public decimal? HeightOffset
    {
        get { return _heightOffset; }
        set { _heightOffset = value; }
    }

}
