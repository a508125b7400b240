/*
 * Assigns IESNA-style longitudinal and transverse classes from the first luminaire's light
 * distribution. The longitudinal class is TypeV for C-axial symmetry and TypeVS when the flux of
 * eight 45° C sectors is nearly even. Otherwise it follows the largest cos(C)·tan(half beam angle)
 * over C planes from 0 up to 180°. The transverse class follows sin(C)·tan(G) at the direction of
 * maximum intensity. Both methods return false only for null data.
 */
using System;
using System.Linq;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.Infrastructure;

namespace Dial.PhotometrySuite.Analytics.IESNA
{
    sealed class RoadwayLateralMethod : IRoadwayLateralMethod
    {
        #region Public Methods

        public bool GetLrlClassification( IPhotometryData data, out Longitudinal longitudinal )
        {
            longitudinal = Longitudinal.Undefined;

            if ( data == null )
            {
                return false;
            }

            var ld = data.ReadModel.Leos[0].Photometry.LightDistribution;
            var calc = (ILightDistributionCalculator) ld;

            // The order matters: a C-axial distribution is TypeV without running the sector test.
            if ( CheckForTypeV( ld ) )
            {
                longitudinal = Longitudinal.TypeV;
                return true;
            }

            if ( CheckForTypeVS( calc ) )
            {
                longitudinal = Longitudinal.TypeVS;
                return true;
            }

            var valueAlpha = double.NegativeInfinity;

            // Only planes with 0 ≤ C < 180 are scanned. If there are none, valueAlpha stays
            // negative infinity and the class stays Undefined, though true is still returned.
            foreach ( var cAngle in ld.CAngles.Where( p => p >= 0 && p < 180 ).ToList() )
            {
                double i90;
                var i = calc.TryGetBeamAngleForCPlane( cAngle, out i90, LdcType.Ge50 );

                var halbierende = i90 / 2;

                // For example, at C = 0 a beam angle of 120° gives tan(60°) ≈ 1.73, which is
                // TypeII. A 90° beam gives exactly 1, which is TypeI.
                var alpha = Math.Cos( cAngle.ToRadian() ) * Math.Tan( halbierende.ToRadian() );

                if ( alpha > valueAlpha )
                {
                    valueAlpha = alpha;
                }
            }

            // The ranges share only their end points, and each end point belongs to the lower
            // class. A maximum of −1 or less matches no range and stays Undefined.
            if ( valueAlpha > -1 && valueAlpha <= 1 )
            {
                longitudinal = Longitudinal.TypeI;
            }

            if ( valueAlpha > 1 && valueAlpha <= 1.75 )
            {
                longitudinal = Longitudinal.TypeII;
            }

            if ( valueAlpha > 1.75 && valueAlpha <= 2.75 )
            {
                longitudinal = Longitudinal.TypeIII;
            }

            if ( valueAlpha > 2.75 )
            {
                longitudinal = Longitudinal.TypeIV;
            }

            return true;
        }

        public bool GetTrlClassification( IPhotometryData data, out Transverse transverse )
        {
            transverse = Transverse.Undefined;

            if ( data == null )
            {
                return false;
            }

            var ld = data.ReadModel.Leos[0].Photometry.LightDistribution;
            var calc = (ILightDistributionCalculator) ld;

            // 1. Winkel gamma und c für den absoluten ln(1000) Wert feststellen.
            var directionOfMaxIntensity = calc.GetCgOfMaxIntensity();

            // 2. Berechnen des n Wertes = sin(c) * tan(gamma)
            var valueAlpha = Math.Sin( directionOfMaxIntensity.C.ToRadian() ) * Math.Tan( directionOfMaxIntensity.G.ToRadian() );

            // 3. Abgleich des Wertes mit der Tabelle zur Ermittlung der Klasse.
            if ( valueAlpha >= 0 && valueAlpha <= 1 )
            {
                // Each value falls in at most one band. For example, maximum intensity at C = 90,
                // G = 60 gives 1 · 1.73 ≈ 1.73, which is Short. Directions with C between 180 and
                // 360 give a negative value and leave the class Undefined.
                transverse = Transverse.VeryShort;
            }

            if ( valueAlpha > 1 && valueAlpha <= 2.25 )
            {
                transverse = Transverse.Short;
            }

            if ( valueAlpha > 2.25 && valueAlpha <= 3.75 )
            {
                transverse = Transverse.Medium;
            }

            if ( valueAlpha > 3.75 && valueAlpha <= 6 )
            {
                transverse = Transverse.Long;
            }

            if ( valueAlpha > 6 )
            {
                transverse = Transverse.VeryLong;
            }

            return true;
        }
        #endregion

        #region Private Methods
        private bool CheckForTypeV( ILightDistribution ld )
        {
            if ( ld == null )
            {
                throw new ArgumentNullException( "ld" );
            }

            // Only CAxial qualifies here; IsoRectangularAndCAxial falls through to the other
            // tests.
            return ld.LdtSymmetry == LdtSymmetry.CAxial;
        }

        private bool CheckForTypeVS( ILightDistributionCalculator calculator )
        {
            if ( calculator == null )
            {
                throw new ArgumentNullException( "calculator" );
            }

            // Grenzfall: Der Wert einer c-Ebene um max. 10 % vom Durchschnittswert irgendeiner anderen c-Ebene abweichen.
            var optFluxes = new double[8];

            // Each sector spans the full gamma range from Std.G0Degree to Std.G180Degree across
            // 45° of C, so the eight sectors together cover all C planes.
            optFluxes[0] = calculator.GetFluxZone( Std.G0Degree, Std.G180Degree, 0, 45 );
            optFluxes[1] = calculator.GetFluxZone( Std.G0Degree, Std.G180Degree, 45, 90 );
            optFluxes[2] = calculator.GetFluxZone( Std.G0Degree, Std.G180Degree, 90, 135 );
            optFluxes[3] = calculator.GetFluxZone( Std.G0Degree, Std.G180Degree, 135, 180 );
            optFluxes[4] = calculator.GetFluxZone( Std.G0Degree, Std.G180Degree, 180, 225 );
            optFluxes[5] = calculator.GetFluxZone( Std.G0Degree, Std.G180Degree, 225, 270 );
            optFluxes[6] = calculator.GetFluxZone( Std.G0Degree, Std.G180Degree, 270, 315 );
            optFluxes[7] = calculator.GetFluxZone( Std.G0Degree, Std.G180Degree, 315, 360 );

            var average = optFluxes.Sum() / optFluxes.Length;

            var limitBelow = average * 0.9;
            var limitAbove = average * 1.1;

            // For example, with a mean of 100 every sector must lie within 90–110 inclusive, so
            // one sector at 89 rules out TypeVS.
            return !optFluxes.Any( flux => flux < limitBelow || flux > limitAbove );
        }
        #endregion

    }
}
