namespace Dial.PhotometrySuite.Analytics.Public;

using Core.MathFunctions;
using System.Diagnostics;

[DebuggerStepThrough]
public struct CieFluxes
{
    /// <summary>
    /// Short time dimming
    /// </summary>
    public double Fc { get; set; }
    /// <summary>
    /// Long time dimming
    /// </summary>
    public double Fc1 { get; set; }
    /// <summary>
    /// Web contamination with regular cleaning
    /// </summary>
    public double Fc2 { get; set; }
    /// <summary>
    /// Very sensitive environment with bad cleaning
    /// </summary>
    public double Fc3 { get; set; }
    /// <summary>
    /// Luminaire cleaning effects
    /// </summary>
    public double Fc4 { get; set; }

    /// <summary>
    /// Fc is printed last, which matches the order of the flux code text.
    /// </summary>
    public override string ToString() => $"{Fc1}, {Fc2}, {Fc3}, {Fc4}, {Fc} [lm]";

    public FluxCode GetFluxCode(double flux, bool isAbsolute)
    {
        return new FluxCode(this, flux, isAbsolute);
    }

    /// <summary>
    /// This turns a relative flux code back into lumens. The Fc1..Fc3 parts nest inside Fc4, which
    /// nests inside Fc. For example, 1000 lm at a factor of 0.8 with Fc=0.9, Fc4=0.5 and Fc1=0.4
    /// gives Fc4 = 360 lm and Fc1 = 144 lm.
    /// </summary>
    public static CieFluxes GetFromFluxCode(FluxCode fluxCode, double totalFlux, double maintenanceFactor)
    {
        var flux = totalFlux * maintenanceFactor;
        return new CieFluxes
        {
            Fc = flux * fluxCode.Fc,
            Fc1 = flux * fluxCode.Fc1 * fluxCode.Fc4 * fluxCode.Fc,
            Fc2 = flux * fluxCode.Fc2 * fluxCode.Fc4 * fluxCode.Fc,
            Fc3 = flux * fluxCode.Fc3 * fluxCode.Fc4 * fluxCode.Fc,
            Fc4 = flux * fluxCode.Fc4 * fluxCode.Fc
        };
    }

}
