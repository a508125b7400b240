/*
 * Builds a three-character DIN class from the first luminaire's light distribution. It combines a
 * letter from the downward flux share with two digits taken from the LiTG calculator's direct
 * fluxes on the workplane and the ceiling. Each flux is a percentage of lamp flux within its
 * hemisphere. TryGetDINClass computes and rounds the three percentages, then GetDINString maps
 * them through descending thresholds.
 */
using System;
using System.Linq;
using System.Text;

using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.DIN
{
    sealed class DinMethod : IDinMethod
    {
        #region Public Methods

        public bool TryGetDINClass( IPhotometryData data, out string classification )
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

            var ld = data.ReadModel.Leos.First().Photometry.LightDistribution;
            var calc = (ILightDistributionCalculator) ld;

            var tgMethod = Module.CreateLiTGCalculator();
            var direct = tgMethod.GetDirectLuminousFluxes( data );

            // Without both the workplane and the ceiling arrays no class is formed, and the method
            // returns false with "-".
            if ( direct.ValuesForWorkplane == null || direct.ValuesForCeiling == null )
            {
                return false;
            }

            var phiSo = 0.0;
            var phiSu = 0.0;

            var phiDown = calc.IntegratedFluxes.GetDownwardPercentage();
            // Prevent devision by zero
            if ( !phiDown.IsZero() )
            {
                // Absolute photometry divides by Sum and relative photometry by NormalizedSum, so
                // both ratios are fractions of the luminaire flux.
                var lampStrength = ld.IsAbsolutePhotometry ? calc.IntegratedFluxes.Sum : calc.IntegratedFluxes.NormalizedSum;

                // Lampenlichtstrom 
                phiSu = direct.ValuesForWorkplane[3] / lampStrength / phiDown;

                // Decken lichtstrom ueber 10 %    
                if ( ( 1.0 - phiDown ) > 0.1 )
                {
                    // Index 3 of each array is divided by lamp flux and by that hemisphere's
                    // share. The ceiling ratio is only formed when more than 10% goes upward;
                    // otherwise it stays 0.
                    phiSo = direct.ValuesForCeiling[3] / lampStrength / ( 1.0 - phiDown );
                }
            }

            // Math.Ceiling rounds each percentage up, so a share of 0.401 becomes 41.
            classification = GetDINString(
                Math.Ceiling( phiDown * 100.0 ),
                Math.Ceiling( phiSo * 100.0 ),
                Math.Ceiling( phiSu * 100.0 ) );

            return true;
        }
        #endregion

        #region Private Methods
        private string GetDINString( double phiU, double phiSo, double phiSu)
        {
            // Each bound below overwrites the previous character, so the smallest bound still met
            // wins. For example, phiU 55 passes 100, 90 and 60 and ends as 'C'. Above 100, phiU
            // keeps the initial 'A', while phiSu and phiSo keep a space.
            var result = new StringBuilder( "A  " );

            if ( phiU <= 100 )
            {
                result[0] = 'A';
            }

            if ( phiU <= 90 )
            {
                result[0] = 'B';
            }

            if ( phiU <= 60 )
            {
                result[0] = 'C';
            }
            
            if ( phiU <= 40 )
            {
                result[0] = 'D';
            }

            if ( phiU <= 10 )
            {
                result[0] = 'E';
            }

            if ( phiSu <= 100 )
            {
                result[1] = '6';
            }

            if ( phiSu <= 70 )
            {
                result[1] = '5';
            }

            if ( phiSu <= 60 )
            {
                result[1] = '4';
            }

            if ( phiSu <= 50 )
            {
                result[1] = '3';
            }

            if ( phiSu <= 40 )
            {
                result[1] = '2';
            }

            if ( phiSu <= 30 )
            {
                result[1] = '1';
            }

            if ( phiSo <= 100 )
            {
                result[2] = '4';
            }

            if ( phiSo <= 90 )
            {
                result[2] = '3';
            }

            if ( phiSo <= 70 )
            {
                result[2] = '2';
            }

            if ( phiSo <= 50 )
            {
                result[2] = '1';
            }

            // A zero phiSo, as when 10% or less goes upward, replaces the '1' with '0'. For
            // example, phiU 55, phiSu 35 and phiSo 0 give "C20".
            if ( phiSo.IsZero() )
            {
                result[2] = '0';
            }

            return result.ToString();
        }
        #endregion
    }
}
