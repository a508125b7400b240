using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// Pen and brush of closed shapes: the fill is a colour or, when Gradient is set, that gradient.
/// </summary>
public interface IStrokeAndFillStyle : IStrokeStyle
{
    DialColorWrapper FillColor { get; }

    ILinearGradient Gradient { get; }
}
