using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Core.Public;

/// <summary>
/// Total, lower-hemisphere and upper-hemisphere flux, stored either in lm or relative to
/// Std.ReferenceFlux. The properties convert between the two forms through _fluxFactor.
/// </summary>
public struct IntegratedFluxes
{
    private readonly bool _isAbsolute;
    private readonly double _fluxFactor;
    private readonly double _integratedSum;
    private readonly double _integratedBelow;
    private readonly double _integratedAbove;

    public IntegratedFluxes(double totalFlux, double sum, double below, double above, bool isAbsolute, double ldcTypeThreshold = 0.05)
    {
        _integratedSum = sum;
        _integratedBelow = below;
        _integratedAbove = above;

        // This runs while _isAbsolute is still false, so the shares use the raw integrals and
        // never divide by _fluxFactor. Upward share at or above the threshold and downward share
        // above it gives TotalLuminaire, upward alone gives Uplight, otherwise Downlight. With
        // 0.05, above 3 of 100 gives 0.03, so Downlight.
        LdcType = GetUpwardPercentage() >= ldcTypeThreshold
            ? GetDownwardPercentage() > ldcTypeThreshold
                ? LdcType.TotalLuminaire
                : LdcType.Uplight
            : LdcType.Downlight;

        _isAbsolute = isAbsolute;
        // Zero total flux gives factor 0. Relative values then scale to 0, and the normalized
        // values of absolute data become infinite or NaN.
        if (totalFlux.Equals(0))
        {
            _fluxFactor = 0;
        }
        else
        {
            _fluxFactor = totalFlux / Std.ReferenceFlux;
        }
    }

    /// <summary>
    ///     Liefert den Gesamtfluss in lm basierend auf `_fluxFactor`.
    /// </summary>
    public double Sum => _isAbsolute ? _integratedSum : _integratedSum * _fluxFactor;

    /// <summary>
    ///     Liefert den Gesamtfluss der unteren Hälfte in lm basierend auf `_fluxFactor`.
    /// </summary>
    public double Below => _isAbsolute ? _integratedBelow : _integratedBelow * _fluxFactor;

    /// <summary>
    ///     Liefert den Gesamtfluss der oberen Hälfte in lm basierend auf `_fluxFactor`.
    /// </summary>
    public double Above => _isAbsolute ? _integratedAbove : _integratedAbove * _fluxFactor;

    /// <summary>
    ///     Liefert den _normalisierter_ in lm basierend auf `_fluxFactor`.
    /// </summary>
    public double NormalizedSum => _isAbsolute ? _integratedSum / _fluxFactor : _integratedSum;

    /// <summary>
    /// Normalized values are relative to the reference flux. Absolute data is divided by
    /// _fluxFactor and relative data is returned as stored.
    /// </summary>
    public double NormalizedBelow => _isAbsolute ? _integratedBelow / _fluxFactor : _integratedBelow;

    public double NormalizedAbove => _isAbsolute ? _integratedAbove / _fluxFactor : _integratedAbove;

    public LdcType LdcType { get; }

    /// <summary>
    ///     Berechnet den Anteil des Flusse in der oberen Halbkugel (als Anteil).
    /// </summary>
    /// <returns>
    ///     Anteil des Flusses.
    /// </returns>
    public double GetUpwardPercentage() => NormalizedAbove / NormalizedSum;

    /// <summary>
    ///     Berechnet den Anteil des Flusse in der unteren Halbkugel (als Anteil).
    /// </summary>
    /// <returns>
    ///     Anteil des Flusses.
    /// </returns>
    public double GetDownwardPercentage() => NormalizedBelow / NormalizedSum;

    /// <summary>
    /// F0 rounds to whole lumens and P0 prints the share as a whole percent, so 0.03 prints as 3 %.
    /// </summary>
    public override string ToString() =>
        $"Summe: {Sum:F0} lm > Unterer: {Below:F0} lm ({GetDownwardPercentage():P0}) > " +
        $"Oberer: {Above:F0} lm ({GetUpwardPercentage():P0})";
}
