/*
 * Computes the average new and maintained illuminance on the workplane for a luminaire arrangement
 * in a room, either for a given luminaire count or by searching for the count that meets a target.
 * RunForArrangement and RunForSuggestion both clamp luminaire heights into the room, move the
 * arrangement to the room origin, place the luminaires and store the results. GetResults returns
 * those stored values only while the cache flag is set; otherwise it recalculates from the stored
 * count. The room's NeedToBeRecalculated event clears the flag, and the flag is set only when the
 * maintained illuminance exceeds 1. Each illuminance evaluation sets the room's suspension height
 * for every luminaire type before calling UtilizationCalcMethod.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.Calculation;
using Dial.PhotometrySuite.Core.Infrastructure;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization;

/// <summary>
/// Pairs the average illuminance computed with new fluxes and with maintenance-factor fluxes.
/// </summary>
[DebuggerStepThrough]
internal struct IlluminanceResultPair
{
    public double NewValue;
    public double MaintenanceValue;

    public override string ToString()
    {
        return $"E(new) = {NewValue}, E(maint.) = {MaintenanceValue}";
    }
}

internal class ArrangementCalculator
{
    private readonly IArrangement _arrangement;
    private readonly List<UtilizationLeo> _leos = [];
    private readonly IRoom _room;

    /// <summary>
    /// True while the stored results below match the room; the room event resets it.
    /// </summary>
    private bool _isSceneCalculated;
    private double _lxMaintenanceResult;
    private double _lxNewResult;
    /// <summary>
    /// Luminaire count placed last; GetResults reuses it when the cache flag is clear.
    /// </summary>
    private int _requiredLuminaires;

    /// <summary>
    /// Throws when leos is empty, then keeps only entries that have a light distribution or a flux
    /// code; later steps read _leos[0] for the height and the maintenance factor.
    /// </summary>
    public ArrangementCalculator(IRoom room, IArrangement arrangement, List<UtilizationLeo> leos)
    {
        _room = room;
        _arrangement = arrangement;
        _room.NeedToBeRecalculated += Room_NeedToBeRecalculated;
        _isSceneCalculated = false;
        // When the room uses the effective reflectance, its workplane reflectance is replaced by
        // the effective floor cavity reflectance before any calculation.
        if (room.UseRhoEffectiveForWorkplane) room.SetReflectionWorkplane(UtilizationCalcMethod.GetEffectiveFloorCavityReflectance(room));

        if (!leos.Any())
            throw new ArgumentOutOfRangeException(nameof(leos));

        _leos.Clear();
        _leos.AddRange(leos.Where(l => l.LightDistribution is not null || l.FluxCodeLeo.HasValue));
    }

    private void Room_NeedToBeRecalculated(object sender, ValueEventArgs<bool> e)
    {
        _isSceneCalculated = false;
    }

    /// <summary>
    /// Uses the arrangement's current LuminaireCount as given. A single arrangement records one
    /// luminaire and leaves the cache flag clear, so GetResults computes its values.
    /// </summary>
    public void RunForArrangement()
    {
        CorrectLeoHeightsIfNecessary(_room, _leos);
        _arrangement.Move(_room.Origin);
        if (_arrangement is SingleArrangement)
        {
            _requiredLuminaires = 1;
            return;
        }

        _arrangement.CalculatePositions(_arrangement.LuminaireCount, true);
        // All placed luminaires take the height of the first luminaire type.
        _arrangement.SetLeoHeight(_leos[0].Height);
        _requiredLuminaires = _arrangement.LuminaireCount;
        _lxNewResult = GetAvgIlluminanceOnWp(_room, _arrangement, _leos, IlluminanceCalculationType.New, _requiredLuminaires);
        _lxMaintenanceResult = GetAvgIlluminanceOnWp(_room, _arrangement, _leos, IlluminanceCalculationType.Maintenance, _requiredLuminaires);
        // Results of 1 or less are not cached, so GetResults recalculates them.
        if (_lxMaintenanceResult > 1.0)
            _isSceneCalculated = true;
    }

    /// <summary>
    /// On a cache miss this recalculates with _requiredLuminaires but neither stores the values nor
    /// sets the flag; a negative new or maintained value yields 0 for both.
    /// </summary>
    public IlluminanceResultPair GetResults()
    {
        if (_isSceneCalculated)
        {
            return new()
            {
                NewValue = _lxNewResult,
                MaintenanceValue = _lxMaintenanceResult
            };
        }

        CorrectLeoHeightsIfNecessary(_room, _leos);
        _arrangement.CalculatePositions(_requiredLuminaires, true);
        _arrangement.SetLeoHeight(_leos[0].Height);
        var newIlluminance = GetAvgIlluminanceOnWp(_room, _arrangement, _leos, IlluminanceCalculationType.New, _requiredLuminaires);
        var maintIlluminance = GetAvgIlluminanceOnWp(_room, _arrangement, _leos, IlluminanceCalculationType.Maintenance, _requiredLuminaires);
        if (newIlluminance < 0 || maintIlluminance < 0)
            return new()
            {
                NewValue = 0.0,
                MaintenanceValue = 0.0
            };

        return new()
        {
            NewValue = newIlluminance,
            MaintenanceValue = maintIlluminance
        };
    }

    public override string ToString()
    {
        return $"# {_requiredLuminaires}, E(new) {_lxNewResult}[lx], E(maint.) {_lxMaintenanceResult}[lx]";
    }

    /// <summary>
    /// Sums the contribution of each luminaire type. SetSuspensionHeight must run before the flux
    /// calls because they read that room state. A room height of zero uses direct flux divided by
    /// room area; otherwise the branch depends on whether the suspension ratio is zero.
    /// </summary>
    private static double GetAvgIlluminanceOnWp(IRoom room, IArrangement arrangement, IList<UtilizationLeo> leos, IlluminanceCalculationType calcType, int luminaireCount)
    {
        var avgIlluminanceOnWP = 0.0;
        for (var i = 0; i < leos.Count; i++)
        {
            room.SetSuspensionHeight(leos[i].Height);
            var fluxes = calcType == IlluminanceCalculationType.New
                ? leos[i].FluxesNew
                : leos[i].FluxesMultipliedWithMf;
            var totalDirectFlux = UtilizationCalcMethod.GetDirectFluxOnWorkplane(room, arrangement, fluxes, luminaireCount);
            if (room.Height.IsZero())
                avgIlluminanceOnWP += totalDirectFlux / room.Area;
            else if (room.GetSuspensionRatio().IsZero())
                avgIlluminanceOnWP += UtilizationCalcMethod.GetTotalFluxOnWpWhenSuspensionIsZero(room, fluxes,
                    totalDirectFlux, luminaireCount);
            else
                avgIlluminanceOnWP += UtilizationCalcMethod.GetTotalFluxOnWpWhenSuspensionIsNotZero(room, fluxes,
                    totalDirectFlux, luminaireCount);
        }

        return avgIlluminanceOnWP;
    }

    /// <summary>
    /// Clamps each height on the shared objects, in place, to at most 0.01 below the room height
    /// and at least 0.01. With room height 3, a height of 3.0 becomes 2.99 and -0.5 becomes 0.01;
    /// values within 0.01 of a bound are moved as well.
    /// </summary>
    private static void CorrectLeoHeightsIfNecessary(IRoom room, IList<UtilizationLeo> leos)
    {
        foreach (var leo in leos)
        {
            if (leo.Height > room.Height || leo.Height.IsEqual(room.Height, 0.01))
                leo.Height = room.Height - 0.01;
            if (leo.Height < 0 || leo.Height.IsEqual(0, 0.01))
                leo.Height = 0.01;
        }
    }

    /// <summary>
    /// Ceiling of room area divided by luminaire footprint, at least 1: area 20 and footprint 1.44
    /// give 13.89, so 14.
    /// </summary>
    private static int GetCountOfMaxPossibleLuminaires(IRoom room, IArrangement arrangement)
    {
        var cl = Convert.ToInt32(
            Math.Ceiling(room.Area / arrangement.LuminaireArea));
        if (cl <= 0)
            cl = 1;

        return cl;
    }

    /// <summary>
    /// Initial estimate of target times area divided by flux, at least 1: target 500, area 20 and
    /// flux 3000 give 3.33, so 4.
    /// </summary>
    private static int GetCountOfRequiredLuminaires(IRoom room, double targetAvgIlluminance,
        double totalLuminousFlux)
    {
        var crl = (int)Math.Ceiling(targetAvgIlluminance * room.Area / totalLuminousFlux);
        if (crl <= 0)
            crl = 1;

        return crl;
    }

    /// <summary>
    /// Searches for the luminaire count that reaches the target maintained illuminance. The room's
    /// existing maintained illuminance is subtracted from the target first.
    /// </summary>
    public void RunForSuggestion(double targetAvgIlluminance)
    {
        CorrectLeoHeightsIfNecessary(_room, _leos);
        _arrangement.Move(_room.Origin);
        if (_arrangement is SingleArrangement)
        {
            _requiredLuminaires = 1;
            return;
        }

        targetAvgIlluminance -= _room.ExisitingIlluminanceMaintenance;
        var maintenanceFactor = _leos[0].MaintenanceFactor;
        var totalFluxOfPrototype = GetTotalFluxForLuminairePrototype(_leos);
        // A zero total flux or a zero maintenance factor skips the search and leaves one luminaire
        // with a maintained result of 0, which is not cached.
        if (totalFluxOfPrototype.IsZero() || maintenanceFactor.IsZero())
        {
            _requiredLuminaires = 1;
            _lxMaintenanceResult = 0.0;
        }
        else
        {
            // Sums the maintenance-factor fluxes of all types; its Fc4 is passed as the
            // upperHemisphereFlux argument.
            var zonalFluxesMfAppliedCumulatively = GetZonalFluxesForLuminairePrototype(IlluminanceCalculationType.Maintenance, _leos);
            _lxMaintenanceResult = GetOptimalArrangementAndAvgIlluminance(IlluminanceCalculationType.Maintenance, targetAvgIlluminance, totalFluxOfPrototype, zonalFluxesMfAppliedCumulatively.Fc4);
        }

        // Places the found count again and computes only the new illuminance; the maintained value
        // comes from the search.
        _arrangement.CalculatePositions(_requiredLuminaires, true);
        _arrangement.SetLeoHeight(_leos[0].Height);
        _lxNewResult = GetAvgIlluminanceOnWp(_room, _arrangement, _leos, IlluminanceCalculationType.New, _requiredLuminaires);
        if (_lxMaintenanceResult > 1.0)
            _isSceneCalculated = true;
    }

    /// <summary>
    /// Runs at most 101 passes and scales the count by target divided by result. It stops when the
    /// result has crossed the target once in each direction or when the placed count stops
    /// changing. Returns the last average, or 0 on a negative value or when the pass limit is
    /// exceeded, and leaves the placed count in _requiredLuminaires.
    /// </summary>
    private double GetOptimalArrangementAndAvgIlluminance(IlluminanceCalculationType calcType, double targetAvgIlluminance, double totalLuminousFlux, double upperHemisphereFlux)
    {
        _requiredLuminaires = 0;
        var wasIlluminanceTooHigh = false;
        var wasIlluminanceTooLow = false;
        var isEnough = false;
        var avgIlluminanceOnWp = 0.0;
        var requiredLuminaires = GetCountOfRequiredLuminaires(_room, targetAvgIlluminance, totalLuminousFlux);
        var maxPossibleLuminaires = GetCountOfMaxPossibleLuminaires(_room, _arrangement);
        var iCount = 0;
        do
        {
            if (iCount > 100)
                return 0.0;
            // Exceeding the area-based cap or the arrangement cap returns the previous average,
            // which is 0 on the first pass.
            if (requiredLuminaires > maxPossibleLuminaires || requiredLuminaires > _arrangement.MaxLuminaireCount)
                return avgIlluminanceOnWp;

            var calculatedCount = _arrangement.CalculatePositions(requiredLuminaires, false);
            // An unchanged placed count means the scaling has converged.
            if (_requiredLuminaires == calculatedCount)
                return avgIlluminanceOnWp;

            _requiredLuminaires = calculatedCount;
            avgIlluminanceOnWp = GetAvgIlluminanceOnWp(_room, _arrangement, _leos, calcType, _requiredLuminaires);
            if (avgIlluminanceOnWp < 0)
                return 0.0;

            if (double.IsNaN(avgIlluminanceOnWp))
                return avgIlluminanceOnWp;

            // With zero Fc4 and zero room height, the first result is accepted without adjustment.
            if (upperHemisphereFlux.IsZero() && _room.Height.IsZero())
                return avgIlluminanceOnWp;

            if (avgIlluminanceOnWp <= targetAvgIlluminance)
            {
                if (!wasIlluminanceTooHigh)
                {
                    // Scales up proportionally while no overshoot has happened: target 500 and a
                    // result of 400 at 8 luminaires give ceil(10) = 10.
                    requiredLuminaires = (int)Math.Ceiling(targetAvgIlluminance / avgIlluminanceOnWp * _arrangement.LuminaireCount);
                    wasIlluminanceTooLow = true;
                }
                else
                {
                    // Having already come down from an overshoot, it adds one luminaire,
                    // recalculates and stops.
                    isEnough = true;
                    requiredLuminaires++;
                    _requiredLuminaires = _arrangement.CalculatePositions(requiredLuminaires, false);
                    avgIlluminanceOnWp = GetAvgIlluminanceOnWp(_room, _arrangement, _leos, calcType, _requiredLuminaires);
                }
            }
            else
            {
                if (!wasIlluminanceTooLow)
                {
                    // A single requested luminaire that already exceeds the target is accepted.
                    if (requiredLuminaires == 1)
                    {
                        isEnough = true;
                    }
                    else
                    {
                        // Scales down with floor while no undershoot has happened: target 500 and
                        // a result of 625 at 10 luminaires give 8, with a minimum of 1.
                        requiredLuminaires = (int)Math.Floor(targetAvgIlluminance / avgIlluminanceOnWp * _arrangement.LuminaireCount);
                        if (requiredLuminaires < 1)
                            requiredLuminaires = 1;
                        wasIlluminanceTooHigh = true;
                    }
                }
                else
                {
                    // Overshooting after an undershoot stops the search with this above-target
                    // result.
                    isEnough = true;
                }
            }

            iCount++;
        } while (!isEnough);

        return avgIlluminanceOnWp;
    }

    /// <summary>
    /// Sum of the total fluxes of all types; 0 for an empty list.
    /// </summary>
    private double GetTotalFluxForLuminairePrototype(IList<UtilizationLeo> leos)
    {
        double Func(UtilizationLeo l) => l.TotalLuminousFlux;

        return leos.Sum(Func);
    }

    /// <summary>
    /// Sums each zonal flux over all types, using the maintenance-factor fluxes for Maintenance and
    /// the new fluxes otherwise.
    /// </summary>
    private CieFluxes GetZonalFluxesForLuminairePrototype(IlluminanceCalculationType calcType, IList<UtilizationLeo> leos)
    {
        double func(UtilizationLeo leo) => leo.FluxesMultipliedWithMf.Fc;
        double func1(UtilizationLeo leo) => leo.FluxesMultipliedWithMf.Fc1;
        double func2(UtilizationLeo leo) => leo.FluxesMultipliedWithMf.Fc2;
        double func3(UtilizationLeo leo) => leo.FluxesMultipliedWithMf.Fc3;
        double func4(UtilizationLeo leo) => leo.FluxesMultipliedWithMf.Fc4;
        double func5(UtilizationLeo leo) => leo.FluxesNew.Fc;
        double func6(UtilizationLeo leo) => leo.FluxesNew.Fc1;
        double func7(UtilizationLeo leo) => leo.FluxesNew.Fc2;
        double func8(UtilizationLeo leo) => leo.FluxesNew.Fc3;
        double func9(UtilizationLeo leo) => leo.FluxesNew.Fc4;

        if (calcType == IlluminanceCalculationType.Maintenance)
            return new()
            {
                Fc = leos.Sum(func), Fc1 = leos.Sum(func1), Fc2 = leos.Sum(func2), Fc3 = leos.Sum(func3),
                Fc4 = leos.Sum(func4)
            };

        return new()
        {
            Fc = leos.Sum(func5), Fc1 = leos.Sum(func6), Fc2 = leos.Sum(func7), Fc3 = leos.Sum(func8),
            Fc4 = leos.Sum(func9)
        };
    }
}
