/*
 * Derives CIE figures from the first luminaire's light distribution, cast to
 * ILightDistributionCalculator for zone-flux integration. It produces a rounded downward
 * percentage, the flux in each fixed gamma zone, those zones rescaled by the downward share, five
 * combined zone fluxes that can be made relative, a flux code, and a direct-to-indirect class.
 * Every method reads only its argument and the shared SolidAngles table.
 */
using System;
using System.Linq;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.CIE
{
    sealed class CieMethod : ICieMethod
    {
        #region Fields
        /// <summary>
        /// Gamma limits in degrees; each pair of neighbouring values gives one zone: 0–41.41,
        /// 41.41–60, 60–75.52 and 75.52–90. The field is public and writable, so a change here
        /// alters those zones for every caller.
        /// </summary>
        public static double[] SolidAngles = { 0, 41.41, 60, 75.52, 90 };
        #endregion

        #region Public Methods

        public bool TryGetCIEClass( IPhotometryData data, out string classification )
        {
            classification = "-";
            
            if ( data == null )
            {
                return false;
            }

            if ( data.Calculations.IntegratedFluxes.Sum.IsZero() )
            {
                // Nullluminaire
                return false;
            }

            var calc = (ILightDistributionCalculator) data.ReadModel.Leos[0].Photometry.LightDistribution;

            var downwardPercentage = 0.0;
            if ( !calc.IntegratedFluxes.NormalizedBelow.IsZero() )
            {
                // Multiplying by 100, adding 0.5 and flooring rounds to the nearest whole percent.
                // A share of 0.876 gives 88.1, which floors to 88 and is formatted as "88". With
                // zero normalized downward flux the result is "0".
                downwardPercentage = Math.Floor( calc.IntegratedFluxes.GetDownwardPercentage() * 100 + 0.5 );
            }

            classification = string.Format( "{0:F0}", downwardPercentage );

            return true;
        }

        public double[] GetCIENormalizedLuminousFluxes( IPhotometryData data )
        {
            var calc = (ILightDistributionCalculator) data.ReadModel.Leos[0].Photometry.LightDistribution;

            var values = new double[SolidAngles.Length];

            // The loop stops one short of the array length because each zone needs an upper limit.
            // Indexes 0–3 are filled here and index 4 stays 0.
            for ( var i = 0; i < values.Length - 1; i++ )
            {
                values[i] = calc.GetFluxZone( SolidAngles[i], SolidAngles[i + 1], true );
            }

            // Solid angle value: 31 if only occasional  light above
            // must be moved to the last solid angle 32.
            if ( calc.IntegratedFluxes.Above < 1.0 )
            {
                // Upper-hemisphere flux below 1.0 goes into the 75.52–90 zone at index 3.
                // Otherwise it fills index 4, which stays 0 in the first case.
                values[3] += calc.IntegratedFluxes.Above;
            }
            else
                values[4] = calc.IntegratedFluxes.Above;
            
            return values;
        }

        public double[] GetCIELuminousFluxesForUTE( IPhotometryData data )
        {
            var calc = (ILightDistributionCalculator) data.ReadModel.Leos[0].Photometry.LightDistribution;
            
            var cieNormalizedFlux = GetCIENormalizedLuminousFluxes( data );
            var cieUteLuminousFluxes = new double[cieNormalizedFlux.Length];

            var downwardPercentage = calc.IntegratedFluxes.GetDownwardPercentage();
            var tenthOfSum = calc.IntegratedFluxes.NormalizedSum / 10.0;

            // Each zone is scaled against one tenth of the normalized sum times the downward
            // share. For example, NormalizedSum 1000 and a share of 0.8 give a divisor of 80, so a
            // zone flux of 400 becomes 500. A zero share leaves every entry 0.
            if ( !downwardPercentage.IsZero() )
            {
                var divisor = tenthOfSum * downwardPercentage;

                for ( var i = 0; i < cieUteLuminousFluxes.Length; i++ )
                {
                    cieUteLuminousFluxes[i] = cieNormalizedFlux[i] * 100.0 / divisor;
                }
            }

            return cieUteLuminousFluxes;
        }

        public Public.CieFluxes GetCieFluxes(IPhotometryData data, bool asRelativeValues = false)
        {
            var ld = data.ReadModel.Leos[0].Photometry.LightDistribution;

            return GetCieFluxes( ld, asRelativeValues );
        }

        public Public.CieFluxes GetCieFluxes( ILightDistribution ld, bool asRelativeValues )
        {
            var calc = (ILightDistributionCalculator) ld;

            var phi = new double[10];
            // phi[i] is the cumulative flux from gamma 0 up to i·10 degrees, for i = 1..9. phi[0]
            // is never assigned and stays 0.
            for ( var i = 1; i < phi.Length; i++ )
            {
                phi[i] = calc.GetFluxZone( 0, i * 10, false );
            }

            var c = Math.Abs( -0.0605 * phi[3] + 0.9801 * phi[4] + 0.0804 * phi[5] );
            var c1 = Math.Abs( phi[6] );
            var c2 = Math.Abs( 0.3241 * phi[7] + 0.7995 * phi[8] - 0.1236 * phi[9] );
            var c3 = Math.Abs( phi[9] );
            var cos = calc.GetFluxZone( 0, Std.G180Degree, false ); // Full flux

            // Values stay as integrated unless relative output is requested and the photometry is
            // absolute. For relative photometry, asRelativeValues therefore has no effect.
            if ( !ld.IsAbsolutePhotometry || !asRelativeValues )
            {
                return new Public.CieFluxes()
                {
                    Fc = cos,
                    Fc1 = c,
                    Fc2 = c1,
                    Fc3 = c2,
                    Fc4 = c3
                };  
            }

            // Make relative values
            var phiR = 1.0 / ( ld.TotalFlux / Std.ReferenceFlux );

            // phiR equals Std.ReferenceFlux divided by TotalFlux, so a luminaire with twice the
            // reference flux gets every field halved.
            return new Public.CieFluxes()
            {
                Fc = cos * phiR,
                Fc1 = c * phiR,
                Fc2 = c1 * phiR,
                Fc3 = c2 * phiR,
                Fc4 = c3 * phiR
            };
        }

        public FluxCode GetFluxCode(IPhotometryData data, double flux = 0.0)
        {
            var ld = data.ReadModel.Leos[0].Photometry.LightDistribution;
            // A zero flux argument means the distribution's own TotalFlux is used. GetCieFluxes is
            // then called with its default, so the code is built from unscaled values.
            if (flux.IsZero())
            {
                flux = ld.TotalFlux;
            }

            return GetCieFluxes(data).GetFluxCode( flux, ld.IsAbsolutePhotometry );
        }

        public LuminaireClass GetCIELuminaireClass( IPhotometryData data )
        {
            if ( data == null )
            {
                throw new ArgumentNullException( "data" );
            }

            var calc = (ILightDistributionCalculator) data.ReadModel.Leos.First().Photometry.LightDistribution;

            var scaleu = calc.IntegratedFluxes.GetUpwardPercentage();
            var scaled = calc.IntegratedFluxes.GetDownwardPercentage();
            const double limit = 0.1;

            // The checks run in order and the first match wins, so a shared bound goes to the
            // earlier class. Up 0.1 with down 0.9 is Direct, and up 0.4 with down 0.6 is
            // SemiDirect. Exactly 0.5/0.5 is DirectIndirect before GeneralDiffuse can match.
            // Shares outside every band, such as up 0.05 with down 0.5, give Undefined.
            if ( scaleu <= limit && scaled >= 1 - limit )
            {
                return LuminaireClass.Direct;
            }

            if ( scaleu >= limit && scaleu <= 0.4 && scaled <= 1 - limit && scaled >= 0.6 )
            {
                return LuminaireClass.SemiDirect;
            }

            if ( scaleu.Equals( 0.5 ) && scaled.Equals( 0.5 ) )
            {
                return LuminaireClass.DirectIndirect;
            }

            if ( scaleu >= 0.4 && scaleu <= 0.6 && scaled <= 0.6 && scaled >= 0.4 )
            {
                return LuminaireClass.GeneralDiffuse;
            }

            if ( scaleu >= 0.6 && scaleu <= 0.9 && scaled <= 0.4 && scaled >= limit )
            {
                return LuminaireClass.SemiIndirect;
            }

            if ( scaleu >= 1 - limit && scaled <= limit )
            {
                return LuminaireClass.Indirect;
            }

            return LuminaireClass.Undefined;
        }

        #endregion
    }
}
