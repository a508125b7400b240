using System.Linq;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Analytics.DIN
{
    /// <summary>
    /// Builds a flux code made of downward cone shares, the DFF and the LOR, plus upward shares and
    /// the DUF when there is upward flux.
    /// </summary>
    class CenCodeMethod : ICenCodeMethod
    {
        /// <summary>
        /// A null argument throws here; false means that less than 1 % of the flux goes downward.
        /// </summary>
        public bool TryGetCode( IPhotometryData data, out string code )
        {
            code = "-";

            // Beim Verhältnis der im unteren Raum abgestrahlten lm nominal zur Nominallampenleistung P(lm) = 0% wird ein Wert < 1 % angegeben (siehe Berechnungsbeispiel 2.3).
            // Dieser Wert wird im Umkehrschluss genutzt um zu prüfen ob PLD im gesamten unteren Raum abgestrahlt.
            if ( data.Calculations.IntegratedFluxes.Below / data.Calculations.IntegratedFluxes.Sum < 0.01 )
            {
                return false;
            }

            // Code für phiAbove: Verhältnis der im oberen Halbraum abgestrahlten lm n relativ zu 100 %
            var c1 = data.Calculations.GetFluxZone( 180 - 41.4, 180, true );
            var c2 = data.Calculations.GetFluxZone( 180 - 60, 180, true ); 
            var c3 = data.Calculations.GetFluxZone( 180 - 75.5, 180, true );
            var normalizedAbove = data.Calculations.IntegratedFluxes.NormalizedAbove;
            var normalizedBelow = data.Calculations.IntegratedFluxes.NormalizedBelow;

            // Code für phiDown: Verhältnis der im unteren Halbraum abgestrahlten lm n relativ zu 100 %
            var cl1 = data.Calculations.GetFluxZone( 0.0, 75.5, true );
            var cl2 = data.Calculations.GetFluxZone( 0.0, 60, true );
            var cl3 = data.Calculations.GetFluxZone( 0.0, 41.4, true );

            var dff = data.Calculations.IntegratedFluxes.GetDownwardPercentage();
            var dlor = ( (IEulumdat) data ).LightOutputRatio;

            // The downward zones are passed from narrowest to widest, 41.4°, 60°, then 75.5°.
            var codeBelow = GetCode( cl3, cl2, cl1, normalizedBelow, dff, dlor );

            if ( normalizedAbove <= 0 )
            {
                // Für ILV ohne Direktstrahlung in den oberen Halbraum.
                code = codeBelow;
            }
            else
            {
                var duf = data.Calculations.IntegratedFluxes.GetUpwardPercentage();
                // The upward shares are passed widest first (c1 is 41.4° from the zenith, c3 is
                // 75.5°).
                code = GetCode( c1, c2, c3, normalizedAbove, duf, codeBelow );
            }
            
            return true;
        }
        
        /// <summary>
        /// Each cone flux is shown as a whole percentage of the half-space flux; example: 30 of 60
        /// gives "50".
        /// </summary>
        private static string GetCode( double cl1, double cl2, double cl3, double cl4, double dff, double lor )
        {
            return string.Format(
                "{0:f0} {1:f0} {2:f0} {3:f0} {4:f0}",
                cl1 / cl4 * 100,
                cl2 / cl4 * 100,
                cl3 / cl4 * 100,
                dff * 100,
                lor * 100 );
        }

        private static string GetCode( double cu1, double cu2, double cu3, double cu4, double duf, string codeBelow )
        {
            return string.Format(
                "{0} {1:f0} {2:f0} {3:f0} {4:f0}",
                codeBelow,
                cu1 / cu4 * 100,
                cu2 / cu4 * 100,
                cu3 / cu4 * 100,
                duf * 100 );
        }

    }
}
