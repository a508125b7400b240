/*
 * Holds a room's size, reflectances and workplane height and derives the heights and ratios used
 * for the CIE room index. Create validates the parameters before the private constructor copies
 * them. SetSuspensionHeight must then be called, because it alone fills SuspensionHeight and
 * HeightBetweenWpAndSuspension, which GetSuspensionRatio and GetCie52RoomIndex use as divisors.
 * The length and width setters keep Area in step, while only SetReflectionValues raises
 * NeedToBeRecalculated.
 */
using Dial.PhotometrySuite.Core.Infrastructure;
using Dial.PhotometrySuite.Analytics.Public;
using System;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.ErrorHandling;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
    internal class Room : IRoom
    {
        #region constructors
				private Room(IRoomParams p)
				{
     			this.Origin = p.Origin;
      		this.Length = p.Length;
      		this.Width = p.Width;
      		this.Height = p.Height;
      		this.BorderAreaLength = p.BorderAreaLength;
      		this.BorderAreaWidth = p.BorderAreaWidth;
          this.ReflectionWalls = p.RhoWalls;
          // The frieze takes the wall reflectance here and in SetReflectionValues.
          this.ReflectionFrieze = p.RhoWalls;
          this.ReflectionCeiling = p.RhoCeiling;
					this.ReflectionWorkplane = p.RhoFloor;
          this.UseRhoEffectiveForWorkplane = p.UseRhoEffectiveForFloor;
          this.WorkplaneHeight = p.WorkplaneHeight;
          // Keeps the workplane 0.1 below the ceiling when it would reach or pass it, so the
          // height above the workplane stays positive.
          if (this.WorkplaneHeight > this.Height || this.WorkplaneHeight.IsEqual(this.Height))
          {
              this.WorkplaneHeight = this.Height - 0.1;
          }
					this.Area = this.Length * this.Width;
        }
        #endregion constructors

        #region public properties

        public event EventHandler<ValueEventArgs<bool>> NeedToBeRecalculated;

        public static double DefaultRoomIndex
        {
            get { return 2.5; }
        }

        public double LeoHeight { get;}
				public double Length {get; private set;}
				public double Width {get; private set;}
				public double Height {get; private set;}
      	public double BorderAreaLength {get; private set;}
				public double BorderAreaWidth {get; private set;}
				public double Area {get; private set;}

        public Point3D Origin {get;}
        
        /// <summary>
        ///  The height of the workplane above the floor
        /// </summary>
        public double WorkplaneHeight {get; private set;}

        /// <summary>
        ///  The height of the suspension of the luminaires, measured above the celing
        /// </summary>
        public double SuspensionHeight {get; private set;}

        /// <summary>
        /// The height between the working plane and the suspension level
        /// </summary>
        public double HeightBetweenWpAndSuspension {get; private set;}

        public double ReflectionCeiling {get; private set;}
        public double ReflectionWalls {  get; private set; }
        public double ReflectionFrieze { get; private set; }
        public double ReflectionWorkplane { get; private set; }
        public bool UseRhoEffectiveForWorkplane { get; set; }

        public double ExistingIlluminanceNew { get; set; }
        public double ExisitingIlluminanceMaintenance { get; set; }

        #endregion public properties
     
        #region public methods

        /// <summary>
        /// Returns suspension ratio in tangens domain
        /// </summary>
        public double GetSuspensionRatio()
        {
            // With the defaults (height 2.8, workplane 0.8) and a suspension level of 2.5, this
            // gives 0.3 / (0.3 + 1.7) = 0.15; before SetSuspensionHeight both terms are 0 and the
            // result is NaN.
            return this.SuspensionHeight / (this.SuspensionHeight + this.HeightBetweenWpAndSuspension);
        }

        public double GetCie52RoomIndex()
        {
            // Area over the effective height times the sum of length and width; for 5.4 by 3.6
            // with 1.7 m it is 19.44 / (1.7 * 9), about 1.27, and while that height is still 0 the
            // result is infinity.
            return Area / (HeightBetweenWpAndSuspension * (Length + Width) );
        }

        public void SetSuspensionHeight(double suspensionHeight)
        {
            if (!this.Height.IsZero())
            {
                // The argument is a level measured from the floor; the stored value is its
                // distance below the ceiling, e.g. 2.8 - 2.5 = 0.3.
                this.SuspensionHeight = this.Height - suspensionHeight;
                this.HeightBetweenWpAndSuspension = this.Height - this.WorkplaneHeight - this.SuspensionHeight;
            }
            else
            {
                // With no room height both values fall back to 3.0 and the height between
                // workplane and suspension keeps its previous value.
                this.SuspensionHeight = this.WorkplaneHeight = 3.0;
            }
        }

        public void SetRoomLength(double roomLength)
        {
            this.Length = roomLength;
            this.Area = this.Length * this.Width;
        }

        public void SetRoomWidth(double roomWidth)
        {
            this.Width = roomWidth;
            this.Area = this.Length * this.Width;
        }

        public void SetRoomHeight(double roomHeight)
        {
            // Changing the height does not refresh the derived suspension heights;
            // SetSuspensionHeight has to be called again afterwards.
            this.Height = roomHeight;
        }

        public void SetBorderAreaLength(double borderAreaLength)
        {
            this.BorderAreaLength = borderAreaLength;
        }

        public void SetBorderAreaWidth(double borderAreaWidth)
        {
            this.BorderAreaWidth = borderAreaWidth;
        }
        public void SetReflectionWorkplane(double reflectionFloor)
        {
            this.ReflectionWorkplane = reflectionFloor;
        }
        public void SetReflectionValues(double reflectionCeiling, double reflectionWalls, double reflectionFloor)
        {
            this.ReflectionCeiling = reflectionCeiling;
            this.ReflectionWalls = reflectionWalls;
            this.ReflectionFrieze = reflectionWalls;
            this.ReflectionWorkplane = reflectionFloor;

            // Only reflectance changes raise this event; the size and border setters change values
            // silently.
            NeedToBeRecalculated.InvokeImpl(this, true);
        }

        #region static methods
        public static IEither<IRoom, string> Create(IRoomParams p)
        {
            // Checks run in order and the first failing one's message is returned; the workplane
            // must lie in the range from 0 up to but excluding the room height.
            if (p.Length <= 0.0 || p.Width <= 0.0 || p.Height <= 0.0)
            {
                return Either.Right<IRoom, string>
                    ("Length, width or height should not be negative or zero."); 
            }

            if (p.RhoCeiling < 0.0 || p.RhoWalls < 0.0 || p.RhoFloor < 0.0 )
            {
                return Either.Right<IRoom, string>
                    ("Reflection should not be negative.");
            }

            if (p.WorkplaneHeight >= p.Height || p.WorkplaneHeight < 0.0 )
            {
                return Either.Right<IRoom, string>
                    ("Workplane should not be out of room.");
            }

            return Either.Left<IRoom, string>(new Room(p));
        }


        #endregion static methods

        #endregion public methods
    }
}
