/*
 * Describes a luminaire by length, width, height, flux and FluxCode instead of photometric data;
 * ToString prints dimensions to two decimals and flux to whole lumens.
 */
namespace Dial.PhotometrySuite.Analytics.Public;

using System.Diagnostics;

[DebuggerStepThrough]
public struct FluxCodeLeo
{
    public FluxCodeLeo(double length, double width, double height, double flux, FluxCode code)
    {
        Length = length;
        Width = width;
        Height = height;
        Flux = flux;
        FluxCode = code;
    }

    public double Length { get; }
    public double Width { get; }
    public double Height { get; }
    public double Flux { get; }
    public FluxCode FluxCode { get; }

    public override string ToString() => $"{Length:f2} x {Width:f2} x {Height:f2} > {Flux:f0} lm > {FluxCode}";
}
