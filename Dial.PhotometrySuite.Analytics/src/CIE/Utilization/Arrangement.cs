/*
 * Holds the luminaire geometry and the list of placed luminaire positions used by the utilization
 * calculation, and supplies the base placement step that derived layouts extend. The constructor
 * fixes the luminaire size and the suspension, and lifts the origin to the suspension height.
 * CalculatePositions here only clamps the requested count; overriding classes call it first and
 * then fill LuminairePositions. Afterwards SetLeoHeight puts every placed luminaire at one height,
 * and the GetLeoHeight overloads work out a height from the room height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.Calculation;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization;

internal class Arrangement : IArrangement
{
    public List<LuminairePosition> LuminairePositions { get; } = [];

    /// <summary>
    /// maxLuminaireCount caps every count that CalculatePositions returns.
    /// </summary>
    public Arrangement(Point3D origin, double luminaireLength, double luminaireWidth, double luminaireHeight, double suspension, int maxLuminaireCount = 50000)
    {
        if (luminaireLength <= 0)
            throw new ArgumentOutOfRangeException(nameof(luminaireLength));

        // Only X and Y of the given origin are kept; Z is replaced by the suspension.
        Origin = new Point3D(origin.X, origin.Y, suspension);
        LuminaireWidth = luminaireWidth;
        LuminaireLength = luminaireLength;
        LuminaireHeight = luminaireHeight;
        LuminaireArea = luminaireWidth * luminaireLength;
        // A zero width falls back to a square footprint, so length 1.2 and width 0 give an area of
        // 1.44 instead of 0; the calculator divides the room area by this value.
        if (LuminaireArea.IsZero())
            LuminaireArea = luminaireLength * luminaireLength;
        MaxLuminaireCount = maxLuminaireCount;
        Suspension = suspension;
    }

    public double LuminaireLength { get; }

    public double LuminaireWidth { get; }

    public double LuminaireHeight { get; }

    public double LuminaireArea { get; }

    public double Suspension { get; }

    public Point3D Origin { get; protected set; }

    public int LuminaireCount { get; protected set; }

    public int MaxLuminaireCount { get; }

    /// <summary>
    /// Rebuilds every placed position at the given height and keeps its index; if no positions have
    /// been calculated yet, nothing changes.
    /// </summary>
    public void SetLeoHeight(double height)
    {
        for (var i = 0; i < LuminairePositions.Count; i++)
        {
            var ap = LuminairePositions[i];
            var p = new Point3D(ap.Position, height);
            LuminairePositions[i] = new LuminairePosition(p, ap.Index);
        }
    }

    /// <summary>
    /// Returns a message when the suspension reaches the room height. Otherwise it returns the
    /// largest value of room height minus suspension minus luminaire height over all photometry
    /// sets, starting from 0, so an empty list or only negative candidates give 0.
    /// </summary>
    public IEither<double, string> GetLeoHeight(double roomHeight, IList<Core.Public.IPhotometryData> lds)
    {
        if (Suspension >= roomHeight)
            return Either.Right<double, string>("Suspension should not be greater than room height.");

        var height = 0.0;
        foreach (var photometryData in lds)
        {
            // Gamma angles running from below 90 to above 90 degrees count only half the luminaire
            // height: room 3, suspension 0.5 and height 0.2 give 3 - 0.5 - 0.1 = 2.4.
            var currentHeight = photometryData.GAngles.Last() > 90 && photometryData.GAngles.First() < 90 ? LuminaireHeight / 2.0 : LuminaireHeight;
            var newHeight = roomHeight - Suspension - currentHeight;
            if (newHeight > height)
                height = newHeight;
        }

        return Either.Left<double, string>(height);
    }

    public IEither<double, string> GetLeoHeight(double roomHeight, IList<FluxCodeLeo> fcLeos)
    {
        if (Suspension >= roomHeight)
            return Either.Right<double, string>("Suspension should not be greater than room height.");

        var height = 0.0;
        foreach (var leo in fcLeos)
        {
            // In this overload an Fc4 below 1 halves each luminaire's own height, taking the place
            // of the gamma-angle test.
            var currentHeight = leo.FluxCode.Fc4 < 1 ? leo.Height / 2.0 : leo.Height;
            var newHeight = roomHeight - Suspension - currentHeight;
            if (newHeight > height)
                height = newHeight;
        }

        return Either.Left<double, string>(height);
    }

    /// <summary>
    /// Passes the negated room origin to Origin.Move.
    /// </summary>
    public virtual void Move(Point3D roomOrigin)
    {
        Origin.Move(Point3D.Zero - roomOrigin);
    }

    /// <summary>
    /// Only clamps the count to the range 1 to MaxLuminaireCount: 0 becomes 1, and 60000 becomes
    /// 50000 with the default cap.
    /// </summary>
    public virtual int CalculatePositions(int countOfLuminaires, bool isArrangementGiven)
    {
        LuminaireCount = countOfLuminaires < 1 ? 1 : countOfLuminaires;
        if (LuminaireCount > MaxLuminaireCount)
            LuminaireCount = MaxLuminaireCount;

        return LuminaireCount;
    }

    /// <summary>
    /// Shifts every placed position by the vector and keeps its index.
    /// </summary>
    public void MoveLuminairePositions(Vector3D transition)
    {
        for (var i = 0; i < LuminairePositions.Count; i++)
        {
            LuminairePositions[i] = new LuminairePosition(new(LuminairePositions[i].Position + transition), LuminairePositions[i].Index);
        }
    }

    /// <summary>
    /// Does nothing here; derived layouts override it to turn their positions about a point.
    /// </summary>
    protected virtual void RotateLuminaires(Vector3D rotationPoint)
    {
    }
}
