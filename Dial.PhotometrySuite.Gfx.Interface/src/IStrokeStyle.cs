using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// The pen of open shapes: width, colour and an optional dash pattern.
/// </summary>
public interface IStrokeStyle
{
    double Width { get; }

    DialColorWrapper StrokeColor { get; set; }

    IDashArray DashArray { get; set; }

    object Transform();
}
