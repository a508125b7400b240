/*
 * Places luminaires evenly along a circular arc around the arrangement origin, then turns the
 * whole set about that origin. The constructor rejects a radius of zero or less.
 * CalculatePositions takes the clamped count from the base class and rebuilds LuminairePositions
 * from the start angle in equal steps toward the target angle. It then calls RotateLuminaires,
 * which applies the arrangement rotation about the Z axis through the origin.
 */
using System;
using Dial.PhotometrySuite.Core.Calculation;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization;

internal class CirleArrangement : Arrangement
{
    public CirleArrangement(Point3D origin, double luminaireLength, double luminaireWidth, double luminaireHeight,
        double suspension, double radius, double startAngleInDegree, double targetAngleInDegree,
        double arrangementRotationInDegree)
        : base(origin, luminaireLength, luminaireWidth, luminaireHeight, suspension)
    {
        if (radius <= 0)
            throw new ArgumentOutOfRangeException(nameof(radius));

        Radius = radius;
        StartAngleInDegree = startAngleInDegree;
        TargetAngleInDegree = targetAngleInDegree;
        ArrangementRotationInDegree = arrangementRotationInDegree;
    }

    public double Radius { get; }

    public double StartAngleInDegree { get; }

    public double TargetAngleInDegree { get; }

    public double ArrangementRotationInDegree { get; }

    /// <summary>
    /// Sets the count that a later CalculatePositions call can use; a count of zero or less throws.
    /// </summary>
    public void SetArrangementParameters(int countOfLuminaires)
    {
        if (countOfLuminaires <= 0)
            throw new ArgumentOutOfRangeException(nameof(countOfLuminaires));

        LuminaireCount = countOfLuminaires;
    }

    public override int CalculatePositions(int countOfLuminaires, bool isArrangementGiven = true)
    {
        countOfLuminaires = base.CalculatePositions(countOfLuminaires, isArrangementGiven);
        // The step divides the span by the count, so the target angle itself is never occupied.
        // From 0 to 360 with 4 luminaires this gives 0, 90, 180 and 270, with no duplicate at 360;
        // from 0 to 90 with 2 it gives 0 and 45.
        var angleIncrease = (TargetAngleInDegree - StartAngleInDegree).ToRadian() / countOfLuminaires;
        var startAngleInRadian = StartAngleInDegree.ToRadian();
        LuminairePositions.Clear();
        for (var i = 0; i < countOfLuminaires; i++)
        {
            var angle = startAngleInRadian + i * angleIncrease;
            var x = Math.Cos(angle) * Radius;
            var y = Math.Sin(angle) * Radius;
            // Positions keep the origin's Z, which is the suspension, and indices start at 1.
            var position = Origin + new Vector3D(x, y, 0);
            LuminairePositions.Add(new(position, i + 1));
        }

        RotateLuminaires(new(Origin));
        return LuminairePositions.Count;
    }

    /// <summary>
    /// Builds one rotation about the Z axis through rotationPoint and applies it to each position,
    /// keeping its index.
    /// </summary>
    protected override void RotateLuminaires(Vector3D rotationPoint)
    {
        var arrangementRotationInRadian = ArrangementRotationInDegree.ToRadian();
        var rotationMatrix = new Matrix4X4();
        rotationMatrix.RotateArbitrary(rotationPoint, Vector3D.ZAxis, arrangementRotationInRadian);
        for (var i = 0; i < LuminairePositions.Count; i++)
        {
            var vector = new Vector3D(LuminairePositions[i].Position);
            var tmp = rotationMatrix * vector;
            LuminairePositions[i] = new(new(tmp), LuminairePositions[i].Index);
        }
    }
}
