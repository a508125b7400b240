/*
 * Extends IArrangement with the size of a rectangular field, luminaire and field rotations in
 * degrees, and luminaire counts along the length and width.
 */
namespace Dial.PhotometrySuite.Analytics.Public
{
    public interface IFieldArrangement : IArrangement
    {
        double ArrangementLength { get; }

        double ArrangementWidth { get; }

        double LuminaireRotationInDegree { get; }

        double ArrangementRotationInDegree { get; }

        int LuminaireCountInLength { get; }

        int LuminaireCountInWidth { get; }
    }
}
