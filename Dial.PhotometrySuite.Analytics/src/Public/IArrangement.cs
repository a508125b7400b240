/*
 * Describes a layout of luminaires in a room: their size, suspension and origin, how many are
 * placed out of a maximum, and their positions. Callers can move the layout and set a height
 * directly, or derive one from photometry or flux-code data; GetLeoHeight returns either a number
 * or a text. CalculatePositions computes positions for a requested count.
 */
using Dial.PhotometrySuite.Core.Calculation;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IArrangement
    {
        double LuminaireLength { get; }

        double LuminaireWidth { get; }

        double LuminaireHeight { get; }

        double LuminaireArea { get; }

        double Suspension { get; }

        Point3D Origin { get; }

        int LuminaireCount { get; }

        int MaxLuminaireCount { get; }

        List<LuminairePosition> LuminairePositions { get; }
		void Move(Point3D roomOrigin);

        void SetLeoHeight(double height);

        IEither<double, string> GetLeoHeight(double roomHeight, IList<IPhotometryData> lds);
        IEither<double, string> GetLeoHeight(double roomHeight, IList<FluxCodeLeo> fcLeos);

        int CalculatePositions(int countOfLuminaires, bool isArrangementGiven);

        void MoveLuminairePositions(Vector3D transition);
    }
}
