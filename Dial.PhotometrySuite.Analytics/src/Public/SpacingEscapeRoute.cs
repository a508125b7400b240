/*
 * Mutable pair of escape-route spacings: luminaire to luminaire and wall to luminaire, stored
 * without checks.
 */
namespace Dial.PhotometrySuite.Analytics.Public;

public struct SpacingEscapeRoute
{
    public SpacingEscapeRoute(double distanceLuminaireToLuminaire, double distanceWallToLuminaire)
    {
        DistanceLuminaireToLuminaire = distanceLuminaireToLuminaire;
        DistanceWallToLuminaire = distanceWallToLuminaire;
    }

    public double DistanceLuminaireToLuminaire { get; set; }
    public double DistanceWallToLuminaire { get; set; }

}
