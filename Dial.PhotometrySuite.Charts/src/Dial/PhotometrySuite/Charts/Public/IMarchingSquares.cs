using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Gfx.Factory;
using Dial.PhotometrySuite.Gfx.Interface;
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Charts.Public
{
    /* determines the lines for isolux chart */
    public interface IMarchingSquares
    {
        /* for each meshpoint of the calculationgrid a binary value (underilluminated or illuminated)
         * depends on ThresholdIlluminance */
        bool[] BinaryGridValues { get; }

        /* the entirly illuminated or not illuminated area depends on this illuminance */
        double ThresholdIlluminance { get; set; }

        /* The grid for the calculations */
        ICalculationGrid CalculationGrid { get; set; }

        /* Calculates the lines for all squares. The loci of lines from square to square is connected. */
        List<Vector3D[]> CalculateLineElements(double isolux);

        /* Calculates the line for the selected square */
        Vector3D[] CalculateLineElement(int isoContour, Vector3D[] dataPointsOfSquare);

        /* using by Calculate.. functions. Use after Set.. only for tests */
        double LinearInterpolation(double coordinate1, double coordinate2, double illuminance1, double illuminance2);

        /* using by Calculate.. functions. Use after Set.. only for tests */
        int GetIsoContour(Vertex vertex);
    }
}
