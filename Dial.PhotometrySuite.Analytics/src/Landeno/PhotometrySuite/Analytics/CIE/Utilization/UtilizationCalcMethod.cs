/*
 * Computes room-utilization quantities for a rectangular room from per-luminaire zonal flux values
 * and surface reflectances. GetDirectFluxOnWorkplane splits the work plane at each luminaire
 * position into four rectangles and sums a 1x4 row from CalculateY times the shared SinvMatrix
 * times the four Fc values. The two total-flux methods each build an inter-reflection system from
 * reflectances, the room index and view terms from GetGij, invert a 3x3 reduction and take its
 * work-plane entry. The suspended case uses a four-surface G matrix from GetGMatrix. All members
 * are static and hold no state besides the read-only constants.
 */
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Analytics.Public;
using System.Linq;
using System;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
    /// <summary>
    /// logmsg="Utilization calculation"
    /// </summary>
    internal static class UtilizationCalcMethod
    {
        /// <summary>
        /// Calculates the direct flux on work plane as if ceiling, walls and light point height are all zero.
        /// </summary>
        public static double GetDirectFluxOnWorkplane(IRoom room, IArrangement arrangement, CieFluxes cie, int luminaireCount)
        {
            // Positions are read by index up to luminaireCount, so a count that differs from the
            // arrangement gives 0 instead of a partial sum.
            var arr = arrangement.LuminairePositions;
            if (luminaireCount != arr.Count) return 0;

            // When all four zonal fluxes test as zero, every term would be zero, so the matrix
            // work is skipped.
            if (cie.Fc1.IsZero() && cie.Fc2.IsZero() && cie.Fc3.IsZero() && cie.Fc4.IsZero())
            {
                return 0;
            }

            // Every position offset is divided by this height, so it must be nonzero.
            var dH = room.HeightBetweenWpAndSuspension;
            double[] data = { cie.Fc1, cie.Fc2, cie.Fc3, cie.Fc4 };
            var matrixFc = new MatrixMxN(data, 4, 1);
            double dxi = 0;
            double deta = 0;
            double dFl = 0;
            // For each luminaire, k picks one of four rectangles that meet at its position and
            // reach the room edges. Example: room 10 by 6, luminaire at (4, 2), dH 2 gives ratios
            // (2, 1), (3, 1), (2, 2) and (3, 2) for k 0 to 3.
            for (var i = 0; i < luminaireCount; i++)
            {
                var x = arr[i].Position.X;
                var y = arr[i].Position.Y;
                for (var k = 0; k < 4; k++)
                {
                    switch (k)
                    {
                        case 0:
                            dxi = x / dH;
                            deta = y / dH;
                            break;

                        case 1:
                            dxi = (room.Length - x) / dH;
                            deta = y / dH;
                            break;

                        case 2:
                            dxi = x / dH;
                            deta = (room.Width - y) / dH;
                            break;

                        case 3:
                            dxi = (room.Length - x) / dH;
                            deta = (room.Width - y) / dH;
                            break;
                    }

                    var matrixY = CalculateY(dxi, deta);
                    // A 1x4 row times 4x4 times 4x1 gives a 1x1 matrix, whose single element is
                    // this rectangle's share.
                    var matrix = matrixY * SinvMatrix * matrixFc;
                    var dT = matrix[0, 0];
                    // Shares add up over all four rectangles of every luminaire.
                    dFl += dT;
                }
            }

            return dFl;
        }

        /// <summary>
        /// logmsg="Total flux on work plane when suspension height is zero"
        /// </summary>
        public static double GetTotalFluxOnWpWhenSuspensionIsZero(IRoom room, CieFluxes cie, double df4, int luminaireCount)
        {

            var dcie52Index = room.GetCie52RoomIndex();
            // Excitation column per unit floor area: the total flux of all luminaires, their Fc4
            // share, and the df4 passed in.
            double[] dataME = { luminaireCount * cie.Fc / room.Area,
                                luminaireCount * cie.Fc4 / room.Area,
                                df4 / room.Area

                            };
            // Upper-triangular ones, so row i sums the terms of surfaces i and above.
            double[] dataMP = { 1, 1, 1,
                                0, 1, 1,
                                0, 0, 1,

                              };
            double[] dataMR = { room.ReflectionCeiling, 0, 0,
                                0, room.ReflectionWalls, 0,
                                0, 0, room.ReflectionWorkplane

                              };
            // Only the middle diagonal entry depends on the room, as 2 over the room index.
            double[] dataMem = { 1,   0,         0,
                                 0,   2 / dcie52Index,      0,
                                 0,   0,         1
                               };

            // matrices
            var matrixME = new MatrixMxN(dataME, 3, 1);
            var matrixMP = new MatrixMxN(dataMP, 3, 3);
            var matrixMR = new MatrixMxN(dataMR, 3, 3);
            var matrixMem = new MatrixMxN(dataMem, 3, 3);

            // g matrix determination
            // Calculate J-Factor matrix
            var dG11 = GetGij(room.Length, room.Width, room.HeightBetweenWpAndSuspension);
            var dG12 = dG11;
            var dG13 = 0d;
            var dG21 = 0d;
            var dG22 = room.Area - dG11;
            var dG23 = room.Area - dG11;
            var dG31 = dG23;
            var dG32 = dG23;
            var dG33 = 2 * (room.Area / dcie52Index - room.Area + dG11);

            // The nine values go to the constructor in this listed order, not by index name, so
            // this list decides which cell each term lands in.
            var matrixG = new MatrixMxN(new double[] { dG13, dG23, dG11, dG31, dG33, dG32, dG12, dG22, dG21 }, 3, 3);
            matrixG = matrixG * matrixMR;
            // After scaling, G holds reflectance-weighted terms per unit area, and these are then
            // taken from the diagonal matrix in place.
            matrixG.Multiply(1 / room.Area);

            matrixMem.Subtract(matrixG);
            var matrixAJ = matrixMP * matrixMem;

            // Determine invert matrix 
            var matrixInvMem = new Matrix3X3(matrixAJ[0, 0], matrixAJ[0, 1], matrixAJ[0, 2],
                                             matrixAJ[1, 0], matrixAJ[1, 1], matrixAJ[1, 2],
                                             matrixAJ[2, 0], matrixAJ[2, 1], matrixAJ[2, 2]).GetInverse();
            double[] dataInv = { matrixInvMem[0, 0], matrixInvMem[0, 1], matrixInvMem[0, 2],
                                 matrixInvMem[1, 0], matrixInvMem[1, 1], matrixInvMem[1, 2],
                                 matrixInvMem[2, 0], matrixInvMem[2, 1], matrixInvMem[2, 2]
                               };
            var result = new MatrixMxN(dataInv, 3, 3) * matrixME;
            // Row 2 of the solution belongs to the work plane.
            return result[2, 0];
        }

        /// <summary>
        /// Total flux on workplane when suspension height is not zero
        /// </summary>
        public static double GetTotalFluxOnWpWhenSuspensionIsNotZero(IRoom room, CieFluxes cie, double df4, int luminaireCount)
        {

            var dcie52Index = room.GetCie52RoomIndex();
            var dsuspensionRatio = room.GetSuspensionRatio();

            double[] dataME = { luminaireCount * cie.Fc / room.Area,
                                luminaireCount * cie.Fc4 / room.Area,
                                df4 / room.Area

                            };
            // MP is 3x4 and Q is 4x3, so the four-surface system is reduced to three unknowns. Q
            // maps the first unknown onto both the first and second surfaces.
            double[] dataMP = { 1, 1, 1, 1,
                                0, 0, 1, 1,
                                0, 0, 0, 1
                              };
            double[] dataQ = { 1, 0, 0,
                               1, 0, 0,
                               0, 1, 0,
                               0, 0, 1
                             };
            double[] dataMR = { room.ReflectionCeiling, 0, 0, 0,
                                0, room.ReflectionFrieze, 0, 0,
                                0, 0, room.ReflectionWalls, 0,
                                0, 0, 0, room.ReflectionWorkplane

                              };
            // The second diagonal entry is 2s/(K(1-s)) with s the suspension ratio, so s must not
            // be 1. Example: s 0.2 and K 2 give 0.4/1.6 = 0.25.
            double[] dataMem = { 1,   0,             0,                                 0,
                                0,    2 * dsuspensionRatio / (dcie52Index*(1 - dsuspensionRatio)),    0,       0,
                                 0,   0,             2 / dcie52Index, 0,
                                 0,  0,              0,                                1
                               };

            // matrices
            var matrixME = new MatrixMxN(dataME, 3, 1);
            var matrixMP = new MatrixMxN(dataMP, 3, 4);
            var matrixQ = new MatrixMxN(dataQ, 4, 3);
            var matrixMR = new MatrixMxN(dataMR, 4, 4);
            var matrixMem = new MatrixMxN(dataMem, 4, 4);

            var matrixG = GetGMatrix(room);

            matrixG = matrixG * matrixMR;
            matrixG.Multiply(1 / room.Area);
            matrixMem.Subtract(matrixG);

            // A 3x4 times 4x4 times 4x3 product gives the square 3x3 that is inverted below.
            var resquareMatrix = (matrixMP * matrixMem * matrixQ);

            // Determine invert matrix 16 section 4.2.4.2
            var matrixInvMem = new Matrix3X3(resquareMatrix[0, 0], resquareMatrix[0, 1], resquareMatrix[0, 2],
                                                   resquareMatrix[1, 0], resquareMatrix[1, 1], resquareMatrix[1, 2],
                                                   resquareMatrix[2, 0], resquareMatrix[2, 1], resquareMatrix[2, 2]).GetInverse();

            double[] resulNew = { matrixInvMem[0, 0] , matrixInvMem[0, 1] , matrixInvMem[0, 2]  ,
                                 matrixInvMem[1, 0] ,  matrixInvMem[1, 1] , matrixInvMem[1, 2]   ,
                                 matrixInvMem[2, 0] ,  matrixInvMem[2, 1] , matrixInvMem[2, 2]

                            };

            var resultFluxOnWp = new MatrixMxN(resulNew, 3, 3) * matrixME;



            // As in the unsuspended case, the third entry is the work-plane flux.
            return resultFluxOnWp[2, 0];
        }

        /// <summary>
        /// logmsg="Effective floor cavity reflectance"
        /// </summary>
        public static double GetEffectiveFloorCavityReflectance(IRoom room)
        {
            var height = room.WorkplaneHeight;
            // X and Y divide by this height, so a zero work-plane height is replaced by 0.001 to
            // keep them finite.
            if (height.Equals(0.0)) height = 0.001;
            var dRw = room.ReflectionWalls;
            var dRftc = room.ReflectionWorkplane;
            var a = room.Length;
            var b = room.Width;

            var X = a / height;
            var Y = b / height;
            var dA = b * a;
            // dA is the cavity floor area and dP the area of its four side walls, perimeter times
            // height.
            var dP = 2 * height * (b + a);

            // adjusted Cavity reflectance
            var dB = 1 / (Math.PI * X * Y) * Math.Log((1 + X * X) * (1 + Y * Y) / (1 + X * X + Y * Y)) +
                     2 / (Math.PI * X) * Math.Sqrt(1 + X * X) * Math.Atan(Y / Math.Sqrt(1 + X * X)) +
                     2 / (Math.PI * Y) * Math.Sqrt(1 + Y * Y) * Math.Atan(X / Math.Sqrt(1 + Y * Y)) -
                     2 / (Math.PI * X) * Math.Atan(Y) - 2 / (Math.PI * Y) * Math.Atan(X);
            // The result is the ratio denom1/denom2. Both combine the two reflectances with dB and
            // the area ratio dA/dP.
            var denom1 = (dRftc * dRw * dB * (2 * dA / dP * (1 - dB) - dB) + dRftc * dB * dB +
                          dRw * dA / dP * (1 - dB) * (1 - dB));
            var denom2 = (1 - dRftc * dRw * dA / dP * (1 - dB) * (1 - dB) - dRw * (1 - 2 * dA / dP * (1 - dB)));
            var dEffRef = denom1 / denom2;
            return dEffRef;
        }

        /// <summary>
        /// Builds the four-surface G matrix from three GetGij terms taken at the
        /// work-plane-to-suspension height, at the suspension height and at their sum. The
        /// remaining entries come from area differences, the room index and the suspension ratio,
        /// and two entries are zero. The sixteen values go to the constructor in the listed order,
        /// so that order sets the cell of each term.
        /// </summary>
        private static MatrixMxN GetGMatrix(IRoom room)
        {
            var dcie52Index = room.GetCie52RoomIndex();
            var dsuspensionRatio = room.GetSuspensionRatio();
            var dg11 = GetGij(room.Length, room.Width, room.HeightBetweenWpAndSuspension);
            var dg21 = GetGij(room.Length, room.Width, room.SuspensionHeight);
            var dg31 = GetGij(room.Length, room.Width, room.HeightBetweenWpAndSuspension + room.SuspensionHeight);
            var dg41 = dg31;
            var dg12 = 0;
            var dg22 = 0;
            var dg32 = room.Area - dg21;
            var dg42 = dg32;
            var dg13 = dg21 - dg31;
            var dg23 = dg13;
            var dg33 = 2 * (dsuspensionRatio / (1 - dsuspensionRatio) / dcie52Index *
                                                    room.Area - room.Area + dg21);
            var dg43 = room.Area + dg31 - dg21 - dg11;
            var dg14 = dg43;
            var dg24 = dg11 - dg31;
            var dg34 = dg24;
            var dg44 = 2 * (room.Area / dcie52Index - room.Area + dg11);
            var dg53 = room.Area - dg11;
            var dg51 = dg53;

            var matrixG = new MatrixMxN(
                                    new double[] { dg12, dg32, dg13, dg31,
                                                  dg42, dg33, dg43, dg24,
                                                  dg23, dg14, dg44, dg53,
                                                  dg41, dg34, dg51, dg22
                                                  },
                                                  4, 4);
            return matrixG;
        }

        /// <summary>
        /// Returns a 1x4 row of terms in the two side ratios. Entry 2 is built from entry 0 and
        /// entry 3 from entry 1, so they must be filled in this order. Example: X = Y = 0 makes all
        /// four entries 0, so a rectangle of zero size adds nothing.
        /// </summary>
        private static MatrixMxN CalculateY(double dX, double dY)
        {
            var dXsqr = dX * dX;
            var dYsqr = dY * dY;
            var dXY = dX* dY;
            var d1PXsqrPYsqr = 1 + dXsqr + dYsqr;
            var d1PXsqr = 1 + dXsqr;
            var d1PYsqr = 1 + dYsqr;

            var matrixY = new MatrixMxN(1,4);
            matrixY[0] = Math.Atan(dXY / Math.Sqrt(d1PXsqrPYsqr));
            matrixY[1] = 0.5 * (dX / Math.Sqrt(d1PXsqr) * Math.Atan(dY / Math.Sqrt(d1PXsqr)) +
                                             dY / Math.Sqrt(d1PYsqr) * Math.Atan(dX / Math.Sqrt(d1PYsqr)));
            matrixY[2] = 1.0 / 3.0 * (matrixY[0] + (1 / d1PXsqr + 1 / d1PYsqr) * dX * dY / Math.Sqrt(d1PXsqrPYsqr));
            matrixY[3] = 0.25 * (2 * matrixY[1] + dX / (2 * d1PXsqr * Math.Sqrt(d1PXsqr)) * Math.Atan(dY / Math.Sqrt(d1PXsqr)) +
                                        dY / (2 * d1PYsqr * Math.Sqrt(d1PYsqr)) * Math.Atan(dX / Math.Sqrt(d1PYsqr)) +
                                        0.5 * (1 / d1PXsqr + 1 / d1PYsqr) * dXY / d1PXsqrPYsqr);
            return matrixY;

        }

        /// <summary>
        /// dA and dB divide several terms, and a zero dH makes dH squared zero in the logarithm's
        /// denominator. All three arguments therefore need to be nonzero for a finite result.
        /// </summary>
        private static double GetGij(double dA, double dB, double dH)
        {
            var dAsqr = dA * dA;
            var dBsqr = dB * dB;
            var dHsqr = dH * dH;

            var dE = Math.Sqrt(dAsqr + dHsqr);
            var dF = Math.Sqrt(dBsqr + dHsqr);
            var dG = 2 * dA * dB / Math.PI * (dF / dB * Math.Atan(dA / dF) + dE / dA * Math.Atan(dB / dE) - dH / dB * Math.Atan(dA / dH) -
                                                                dH / dA * Math.Atan(dB / dH) + dHsqr / (2 * dA * dB) *
                                                                Math.Log((dAsqr + dHsqr) * (dBsqr + dHsqr) / ((dAsqr + dBsqr + dHsqr) * dHsqr)));

            return dG;
        }

        /// <summary>
        /// Fixed 4x4 shared by every term of GetDirectFluxOnWorkplane and placed between the Y row
        /// and the Fc column. Its values are given as literals and are not derived in this class.
        /// </summary>
        private static readonly MatrixMxN SinvMatrix = new MatrixMxN(new double[] {-0.8488263631567752,1.909859317102744,-2.5464790894703255,1.3262911924324612,
                                                                    11.883569084194852,-24.19155134996809,22.069485442076154,-7.4272306776217825,
                                                                    -35.65070725258456,61.11549814728781,-45.83662361046586,12.732395447351628,
                                                                    27.162443621016806,-40.74366543152521,27.162443621016806,-6.790610905254201}, 4, 4);
        private const double Sfactor = 18.84955592153876;
    }
}
