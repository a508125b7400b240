/*
 * Traces contour lines of one illuminance level through a rectangular calculation grid by marching
 * squares. CalculateLineElements stores the level and marks each grid value at or above it. It
 * then walks every cell of four neighbouring points, classifies which corners are marked, and asks
 * CalculateLineElement for one segment, or two at a saddle. Segment end points lie on cell edges
 * and are placed by LinearInterpolation from the corner values. LinearInterpolation reads the
 * stored level, so it needs CalculateLineElements to have set that level first.
 */
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using System;
using System.Collections.Generic;
namespace Dial.PhotometrySuite.Charts.Isolux
{
    internal class MarchingSquares : IMarchingSquares
    {
        /// <summary>
        /// Level of the current CalculateLineElements call, read by LinearInterpolation.
        /// </summary>
        private double _isolux;
        public MarchingSquares (ICalculationGrid calculationGrid)
        {
            // The flags are set afresh on every call, so each isolux level marks its own points
            // independently of an earlier one.
            BinaryGridValues = new bool[calculationGrid.Values.Length];

            CalculationGrid = calculationGrid;
        }

        public bool[] BinaryGridValues { get; }

        public double ThresholdIlluminance { get; set; }

        public ICalculationGrid CalculationGrid { get; set; }

        public List<Vector3D[]> CalculateLineElements (double isolux)
        {
            _isolux = isolux;
            Vector3D[] dataPointsOfSquare = new Vector3D[4];
            List<Vector3D[]> lineElements = new List<Vector3D[]> ();
            double[] gridValues = CalculationGrid.Values;

            for (int i = 0; i < gridValues.Length; i++)
            {
                if (gridValues[i] >= isolux)
                {
                    BinaryGridValues[i] = true;
                }
                else
                {
                    BinaryGridValues[i] = false;
                }
            }

            // Values are row-major with XCount per row. The loops stop one short on each axis
            // because a cell also uses the next column and the next row. For example, with XCount
            // 4, cell x 1, y 2 has corners 9 and 10 in row A and 13 and 14 in row B.
            for (int yIndex = 0; yIndex < CalculationGrid.YCount - 1; yIndex++)
            {
                for (int xIndex = 0; xIndex < CalculationGrid.XCount - 1; xIndex++)
                {
                    Vertex vertex = Vertex.No;

                    int firstRowIndex = yIndex * CalculationGrid.XCount + xIndex;
                    int secondRowIndex = firstRowIndex + CalculationGrid.XCount;

                    if (BinaryGridValues[firstRowIndex])
                    { vertex |= Vertex.AL; }

                    if (BinaryGridValues[firstRowIndex + 1])
                    { vertex |= Vertex.AR; }

                    if (BinaryGridValues[secondRowIndex])
                    { vertex |= Vertex.BL; }

                    if (BinaryGridValues[secondRowIndex + 1])
                    { vertex |= Vertex.BR; }

                    // When no corner or every corner is marked, the level does not cross this
                    // cell.
                    if (GetIsoContour (vertex) == 1 || GetIsoContour (vertex) == 9)
                    { continue; }

                    // Corner order is AL, AR, BL, BR; each point's Z is set to its illuminance so
                    // the interpolation can read it.
                    dataPointsOfSquare[0] = CalculationGrid.Points[firstRowIndex];
                    dataPointsOfSquare[1] = CalculationGrid.Points[firstRowIndex + 1];
                    dataPointsOfSquare[2] = CalculationGrid.Points[secondRowIndex];
                    dataPointsOfSquare[3] = CalculationGrid.Points[secondRowIndex + 1];
                    dataPointsOfSquare[0].Z = CalculationGrid.Values[firstRowIndex];
                    dataPointsOfSquare[1].Z = CalculationGrid.Values[firstRowIndex + 1];
                    dataPointsOfSquare[2].Z = CalculationGrid.Values[secondRowIndex];
                    dataPointsOfSquare[3].Z = CalculationGrid.Values[secondRowIndex + 1];

                    // Saddle with AR and BL marked: it is drawn as the two single-corner segments
                    // for BL and AR, without checking the cell centre.
                    if (GetIsoContour (vertex) == 8)
                    {
                        lineElements.Add (CalculateLineElement (2, dataPointsOfSquare));
                        lineElements.Add (CalculateLineElement (4, dataPointsOfSquare));
                        continue;
                    }

                    // Saddle with AL and BR marked: it is drawn as the single-corner segments for
                    // AL and BR.
                    if (GetIsoContour (vertex) == 16)
                    {
                        lineElements.Add (CalculateLineElement (3, dataPointsOfSquare));
                        lineElements.Add (CalculateLineElement (5, dataPointsOfSquare));
                        continue;
                    }

                    lineElements.Add (CalculateLineElement (GetIsoContour (vertex), dataPointsOfSquare));
                }
            }

            return lineElements;
        }

        /// <summary>
        /// Returns two end points; a code without a case leaves both at their default values.
        /// </summary>
        public Vector3D[] CalculateLineElement (int isoContour, Vector3D[] dataPointsOfSquare)
        {
            Vector3D[] lineElement = new Vector3D[2];

            // Each case pairs a one-corner code with its complement, since both put the crossing
            // on the same two edges. Codes 2 to 5 and 10 to 13 cut off one corner. Codes 6 and 14
            // split AL/BL from AR/BR, and 7 and 15 split AL/AR from BL/BR.
            switch (isoContour)
            {
                // Around BL: the first point lies on the edge joining AL and BL, and the second on
                // the edge joining BL and BR.
                case 2:
                case 10:
                    lineElement[0].X = dataPointsOfSquare[2].X;
                    lineElement[1].Y = dataPointsOfSquare[2].Y;
                    lineElement[0].Y = LinearInterpolation (dataPointsOfSquare[0].Y, dataPointsOfSquare[2].Y, dataPointsOfSquare[0].Z, dataPointsOfSquare[2].Z);
                    lineElement[1].X = LinearInterpolation (dataPointsOfSquare[2].X, dataPointsOfSquare[3].X, dataPointsOfSquare[2].Z, dataPointsOfSquare[3].Z);
                    break;
                case 3:
                case 11:
                    lineElement[0].X = dataPointsOfSquare[0].X;
                    lineElement[1].Y = dataPointsOfSquare[0].Y;
                    lineElement[0].Y = LinearInterpolation (dataPointsOfSquare[0].Y, dataPointsOfSquare[2].Y, dataPointsOfSquare[0].Z, dataPointsOfSquare[2].Z);
                    lineElement[1].X = LinearInterpolation (dataPointsOfSquare[0].X, dataPointsOfSquare[1].X, dataPointsOfSquare[0].Z, dataPointsOfSquare[1].Z);
                    break;
                case 4:
                case 12:
                    lineElement[0].X = dataPointsOfSquare[1].X;
                    lineElement[1].Y = dataPointsOfSquare[1].Y;
                    lineElement[0].Y = LinearInterpolation (dataPointsOfSquare[1].Y, dataPointsOfSquare[3].Y, dataPointsOfSquare[1].Z, dataPointsOfSquare[3].Z);
                    lineElement[1].X = LinearInterpolation (dataPointsOfSquare[0].X, dataPointsOfSquare[1].X, dataPointsOfSquare[0].Z, dataPointsOfSquare[1].Z);
                    break;
                case 5:
                case 13:
                    lineElement[0].X = dataPointsOfSquare[3].X;
                    lineElement[1].Y = dataPointsOfSquare[3].Y;
                    lineElement[0].Y = LinearInterpolation (dataPointsOfSquare[1].Y, dataPointsOfSquare[3].Y, dataPointsOfSquare[1].Z, dataPointsOfSquare[3].Z);
                    lineElement[1].X = LinearInterpolation (dataPointsOfSquare[2].X, dataPointsOfSquare[3].X, dataPointsOfSquare[2].Z, dataPointsOfSquare[3].Z);
                    break;
                case 6:
                case 14:
                    lineElement[0].Y = dataPointsOfSquare[0].Y;
                    lineElement[1].Y = dataPointsOfSquare[2].Y;
                    lineElement[0].X = LinearInterpolation (dataPointsOfSquare[0].X, dataPointsOfSquare[1].X, dataPointsOfSquare[0].Z, dataPointsOfSquare[1].Z);
                    lineElement[1].X = LinearInterpolation (dataPointsOfSquare[2].X, dataPointsOfSquare[3].X, dataPointsOfSquare[2].Z, dataPointsOfSquare[3].Z);
                    break;
                case 7:
                case 15:
                    lineElement[0].X = dataPointsOfSquare[2].X;
                    lineElement[1].X = dataPointsOfSquare[3].X;
                    lineElement[0].Y = LinearInterpolation (dataPointsOfSquare[0].Y, dataPointsOfSquare[2].Y, dataPointsOfSquare[0].Z, dataPointsOfSquare[2].Z);
                    lineElement[1].Y = LinearInterpolation (dataPointsOfSquare[1].Y, dataPointsOfSquare[3].Y, dataPointsOfSquare[1].Z, dataPointsOfSquare[3].Z);
                    break;
            }

            return lineElement;
        }

        /// <summary>
        /// Moves from coordinate1 by the fraction of the illuminance gap at which the level lies.
        /// For example, coordinates 0 and 10, illuminances 100 and 300 and level 200 give
        /// 10/200·100 + 0 = 5. Absolute values are used throughout, so the result is never below
        /// coordinate1.
        /// </summary>
        public double LinearInterpolation (double coordinate1, double coordinate2, double illuminance1, double illuminance2)
        {
            return Math.Abs (coordinate1 - coordinate2) / Math.Abs (illuminance1 - illuminance2) * Math.Abs (_isolux - illuminance1) + coordinate1;
        }

        /// <summary>
        /// Maps the set of marked corners to a case code from 2 to 16 for each non-empty
        /// combination; the default, 1, covers no marked corner.
        /// </summary>
        public int GetIsoContour (Vertex vertex)
        {
            switch (vertex)
            {
                case Vertex.BL:
                    return 2;
                case Vertex.AL:
                    return 3;
                case Vertex.AR:
                    return 4;
                case Vertex.BR:
                    return 5;
                case Vertex.AL | Vertex.BL:
                    return 6;
                case Vertex.BL | Vertex.BR:
                    return 7;
                case Vertex.AR | Vertex.BL:
                    return 8;
                case Vertex.AL | Vertex.AR | Vertex.BL | Vertex.BR:
                    return 9;
                case Vertex.AL | Vertex.AR | Vertex.BR:
                    return 10;
                case Vertex.AR | Vertex.BL | Vertex.BR:
                    return 11;
                case Vertex.AL | Vertex.BL | Vertex.BR:
                    return 12;
                case Vertex.AL | Vertex.AR | Vertex.BL:
                    return 13;
                case Vertex.AR | Vertex.BR:
                    return 14;
                case Vertex.AL | Vertex.AR:
                    return 15;
                case Vertex.AL | Vertex.BR:
                    return 16;
                default:
                    return 1;
            }
        }
    }
}
