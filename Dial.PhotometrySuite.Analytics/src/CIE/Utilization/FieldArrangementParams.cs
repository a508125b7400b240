/*
 * Mutable bag of inputs for building a field arrangement, starting from defaults that
 * FieldArrangement.Create accepts, since each 0.1 luminaire dimension stays below the 5.6 by 3.6
 * field and a zero suspension is not below the negative luminaire height.
 */
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
    internal class FieldArrangementParams : IFieldArrangementParams
    {
        #region constructors

        public FieldArrangementParams()
        { 
            this.Width = 3.6;
            this.Length = 5.6;
            this.LumLength = 0.1;
            this.LumWidth = 0.1;
            this.LumHeight = 0.1;
            this.Suspension = 0.0;
            this.FieldRotationInDegree = 0.0;
            this.LumRotationInDegree = 0.0;
            this.Origin = new Point3D();
            // Same cap of 50000 that LineArrangement and SingleArrangement pass to the base class.
            this.MaxCountOfLuminaires = 50000;
        }


        /// <summary>
        /// Only field size and origin come from the room; luminaire sizes, suspension and rotations
        /// keep the defaults set by the chained constructor.
        /// </summary>
        public FieldArrangementParams(IRoomParams roomParams)
            : this()
        {
            this.Length = roomParams.Length;
            this.Width = roomParams.Width;
            this.Origin = roomParams.Origin;
        }


        #endregion constructors

        #region public properties
        public double Length { get; set; }
        public double Width { get; set; }
        public double LumLength { get; set; }
        public double LumWidth { get; set; }
        public double LumHeight { get; set; }
        public double Suspension { get; set; }
        public double FieldRotationInDegree { get; set; }
        public double LumRotationInDegree { get; set; }
        public Point3D Origin { get; set; }
        public int MaxCountOfLuminaires { get; set; }
        #endregion public properties
    }
}
