/*
 * Arrangement that holds exactly one luminaire at its origin, whatever count is requested.
 */
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Calculation;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
    internal class SingleArrangement : Arrangement
    {
        #region constructors

        public SingleArrangement(Point3D origin,
                                 double luminaireLength,
                                 double luminaireWidth,
                                 double luminaireHeight,
                                 double suspension)
            : base(origin, luminaireLength, luminaireWidth, luminaireHeight, suspension, 50000)
        {
            this.LuminaireCount = 1;
        }

        public override int CalculatePositions(int countOfLuminaires, bool isArrangementGiven)
        {
            // The base call still runs, but its returned count is discarded.
            base.CalculatePositions(countOfLuminaires, isArrangementGiven);

            this.LuminairePositions.Clear();
            // The list is rebuilt on every call, so repeated calls leave one position, indexed 1
            // like the first entry of the other arrangements.
            this.LuminairePositions.Add(new LuminairePosition(this.Origin, 1));

            return 1;
        }
        #endregion constructors
    }
}
