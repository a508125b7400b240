/*
 * Lists the in-place edits to a light distribution: symmetrizing about C planes, replacing the
 * total flux or the absolute flag, rotating about Z, scaling the intensity table and
 * recalculating. PhotometryData scales the table through MultiplyITableWithFactor when it converts
 * relative data to absolute.
 */
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Core.Public;

public interface IChangeableLightDistribution : IMessageable
{
    void                   SymmetrizeInC0();
    void                   SymmetrizeInC090();
    void                   SymmetrizeInC0180();
    void                   SymmetrizeInC90270();
    void                   SetNewTotalFlux(double flux);
    void                   SetAbsoluteIndicator(bool value);
    void                   RotateZAxisBy(double rotationInDegree);
    void                   MultiplyITableWithFactor(double factor);
    bool                   DoesIdOmegaDifferFromLampFlux(double range = 0.005);
    double                 CorrectITableInCaseOfAbsPhotometry(double range = 0.005);
    void                   RecalculateLightDistribution(bool doFastInterpolation = false);
}
