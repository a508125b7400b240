/*
 * Holds four doubles (ceiling, walls, floor and tau), all set together by the constructor, as a
 * mutable value type.
 */
namespace Dial.PhotometrySuite.Analytics.CIE
{
    public struct RoomConstants
    {
        public double Ceiling;
        public double Walls;
        public double Floor;
        public double Tau;

        public RoomConstants( double cCeiling, double cWalls, double cFloor, double tau )
        {
            Ceiling = cCeiling;
            Walls = cWalls;
            Floor = cFloor;
            Tau = tau;
        }
    }
}
