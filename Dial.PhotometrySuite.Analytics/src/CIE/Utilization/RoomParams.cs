/*
 * Mutable set of room inputs with defaults that pass Room.Create: a 5.4 by 3.6 by 2.8 room,
 * nonnegative reflectances and a 0.8 workplane below the ceiling.
 */
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
    internal class RoomParams : IRoomParams
    {
        #region constructors

        public RoomParams()
        {
            this.Length = 5.4;
            this.Width = 3.6;
            this.Height = 2.8;
            this.BorderAreaLength = 0.0;
            this.BorderAreaWidth = 0.0;
            this.WorkplaneHeight = 0.8;
            this.RhoCeiling = 0.7;
            // Room copies this value to both the wall and the frieze reflectance.
            this.RhoWalls = 0.5;
            this.RhoFloor = 0.2;
            this.Origin = new Point3D();
            // Copied to Room.UseRhoEffectiveForWorkplane, just as RhoFloor becomes the workplane
            // reflectance.
            this.UseRhoEffectiveForFloor = true;
        }
				#endregion constructors
        #region public properties
				public double Length { get; set; }
				public double Width { get; set; }
				public double Height { get; set; }
				public double BorderAreaLength { get; set; }
				public double BorderAreaWidth { get; set; }
				public double WorkplaneHeight { get; set; }
				public double RhoCeiling { get; set; }
        public double RhoWalls { get; set; }
        public double RhoFloor { get; set; }
        public Point3D Origin { get; set; }
        public bool UseRhoEffectiveForFloor { get; set; }
        #endregion public properties
    }
}
