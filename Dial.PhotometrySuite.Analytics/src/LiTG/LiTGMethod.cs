using System;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.LiTG;

/// <summary>
/// LiTG zonal-flux method: the fluxes of the 10° zones of both hemispheres, and the shares of the
/// flux that fall directly on the workplane and on the ceiling of square standard rooms.
/// </summary>
internal sealed class LiTGMethod : ILiTGMethod
{
    /// <summary>
    /// Room indices k = a·b / (h·(a + b)) of the LiTG tables; index 3 is k = 1.25.
    /// </summary>
    internal static readonly double[] RoomIndices = { 0.6, 0.8, 1.0, 1.25, 1.5, 2.0, 2.5, 3.0, 4.0, 5.0 };

    private const int GridCount = 5;
    private const double CStep = 5.0;
    private const double GStep = 1.0;

    /// <summary>
    /// Nine pairs (upper, lower) of normalised zonal fluxes (per 1000 lm): pair j holds the zone
    /// from 10·j° to 10·(j + 1)° off the downward axis and the same zone off the upward axis.
    /// </summary>
    public double[] GetZonalFluxes(IPhotometryData data)
    {
        var calc = data.Calculations;
        var result = new double[18];
        for (var j = 0; j < 9; j++)
        {
            result[2 * j] = calc.GetFluxZone(180.0 - 10 * (j + 1), 180.0 - 10 * j, true);
            result[2 * j + 1] = calc.GetFluxZone(10.0 * j, 10.0 * (j + 1), true);
        }

        return result;
    }

    /// <summary>
    /// For each room index, the flux that reaches the workplane (downward light) and the ceiling
    /// (upward light) directly, from luminaires spread evenly at the height h over a square room
    /// with the side 2·k·h; in the units of IntegratedFluxes.Sum for absolute photometry, of
    /// NormalizedSum for relative photometry.
    /// </summary>
    public DirectLuminousFluxes GetDirectLuminousFluxes(IPhotometryData data)
    {
        var calc = data.Calculations;
        var fluxes = calc.IntegratedFluxes;
        var lampStrength = data.IsAbsolutePhotometry ? fluxes.Sum : fluxes.NormalizedSum;

        var cCount = (int)(360 / CStep);
        var gCount = (int)(180 / GStep) + 1;
        var weights = new double[cCount, gCount];
        var total = 0.0;
        for (var c = 0; c < cCount; c++)
        {
            for (var g = 0; g < gCount; g++)
            {
                var gAngle = g * GStep;
                var band = g == 0 || g == gCount - 1 ? GStep / 2 : GStep;
                var solidAngle = Math.Sin(gAngle.ToRadian()) * band.ToRadian() * CStep.ToRadian();
                weights[c, g] = calc.GetIntensity(InterpolationType.Linear, c * CStep, gAngle, true) * solidAngle;
                total += weights[c, g];
            }
        }

        var workplane = new double[RoomIndices.Length];
        var ceiling = new double[RoomIndices.Length];
        if (total.IsZero())
        {
            return new DirectLuminousFluxes(workplane, ceiling);
        }

        for (var k = 0; k < RoomIndices.Length; k++)
        {
            var side = 2 * RoomIndices[k];
            workplane[k] = DirectShare(weights, side, true) / total * lampStrength;
            ceiling[k] = DirectShare(weights, side, false) / total * lampStrength;
        }

        return new DirectLuminousFluxes(workplane, ceiling);
    }

    /// <summary>
    /// The weighted intensity that hits the square of the given side at the distance 1 below
    /// (or above) the luminaires, averaged over a regular grid of luminaire positions.
    /// </summary>
    private static double DirectShare(double[,] weights, double side, bool downward)
    {
        var sum = 0.0;
        for (var ix = 0; ix < GridCount; ix++)
        {
            for (var iy = 0; iy < GridCount; iy++)
            {
                var x0 = (ix + 0.5) * side / GridCount;
                var y0 = (iy + 0.5) * side / GridCount;
                for (var c = 0; c < weights.GetLength(0); c++)
                {
                    var cRad = (c * CStep).ToRadian();
                    for (var g = 0; g < weights.GetLength(1); g++)
                    {
                        var gAngle = g * GStep;
                        if (downward ? gAngle >= 90 : gAngle <= 90)
                        {
                            continue;
                        }

                        var distance = Math.Abs(Math.Tan(gAngle.ToRadian()));
                        var x = x0 + distance * Math.Cos(cRad);
                        var y = y0 + distance * Math.Sin(cRad);
                        if (x >= 0 && x <= side && y >= 0 && y <= side)
                        {
                            sum += weights[c, g];
                        }
                    }
                }
            }
        }

        return sum / (GridCount * GridCount);
    }
}
