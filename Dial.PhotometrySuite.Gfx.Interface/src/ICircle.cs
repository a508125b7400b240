namespace Dial.PhotometrySuite.Gfx.Interface;

/// <summary>
/// A circle given by its centre and radius.
/// </summary>
public interface ICircle : IDrawable
{
    double X { get; }

    double Y { get; }

    double Radius { get; }
}
