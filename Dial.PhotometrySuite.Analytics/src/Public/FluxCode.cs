namespace Dial.PhotometrySuite.Analytics.Public;

using Core.MathFunctions;

/// <summary>
///     Stores the flux code
/// </summary>
public struct FluxCode
{
    public FluxCode(CieFluxes cie, double flux, bool isAbsolute) : this(
        cie.Fc1, cie.Fc2, cie.Fc3, cie.Fc4, cie.Fc, flux, isAbsolute)
    { }

    /// <summary>
    /// Each part is made relative to the level that contains it: Fc1..Fc3 to Fc4, and Fc4 to Fc.
    /// The order matters, because Fc4 must still be absolute while Fc1..Fc3 are divided.
    /// </summary>
    public FluxCode(double fc1, double fc2, double fc3, double fc4, double fc, double flux, bool isAbsolute)
    {
        Fc = fc * flux;
        Fc1 = fc1 * flux;
        Fc2 = fc2 * flux;
        Fc3 = fc3 * flux;
        Fc4 = fc4 * flux;

        Fc1 = GetPart(Fc1, Fc4);
        Fc2 = GetPart(Fc2, Fc4);
        Fc3 = GetPart(Fc3, Fc4);
        Fc4 = GetPart(Fc4, Fc);
        // For relative input, Fc is the fraction of flux against the scaled reference flux. For
        // absolute input it is fixed at 1.
        Fc = isAbsolute ? 1 : GetPart(Fc, flux * Std.ReferenceFlux);

        // In tests were as well the flux code on 100 % not exists
        // We just stayed by this for flux code calculation
        if (Fc > 1.0)
            Fc = 1.0;
    }

    /// <summary>
    /// This stores already-relative parts unchanged, with no scaling or clamping. n5 is Fc.
    /// </summary>
    public FluxCode(double n1, double n2, double n3, double n4, double n5)
    {
        Fc = n5;
        Fc1 = n1;
        Fc2 = n2;
        Fc3 = n3;
        Fc4 = n4;
    }

    /// <summary>
    ///     Long time dimming + Cleaning (LOR for groups = flux of all LEDs / sum of all LEDs)
    /// </summary>
    public double Fc1 { get; set; }

    /// <summary>
    ///     Sensive environment with bad cleaning (LOR for groups = flux of all LEDs / sum of all LEDs)
    /// </summary>
    public double Fc2 { get; set; }

    /// <summary>
    ///     Very Sensive environment with bad cleaning (LOR for groups = flux of all LEDs / sum of all LEDs)
    /// </summary>
    public double Fc3 { get; set; }

    /// <summary>
    ///     To complete calculation with one figure (LOR of luminaire)
    /// </summary>
    public double Fc4 { get; set; }

    /// <summary>
    ///     Short time dimming
    /// </summary>
    public double Fc { get; set; }

    public override string ToString() => $"{Fc1 * 100:f0} {Fc2 * 100:f0} {Fc3 * 100:f0} {Fc4 * 100:f0} {Fc * 100:f0}";

    /// <summary>
    /// 0/0 gives 0. A non-zero value divided by 0 still returns infinity.
    /// </summary>
    private double GetPart(double fcX, double fc)
    {
        fcX /= fc;

        if (!fcX.Equals(double.NaN))
            return fcX;
        return 0.0;
    }
}
