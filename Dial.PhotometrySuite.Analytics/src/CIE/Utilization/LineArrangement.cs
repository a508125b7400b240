/*
 * Places a given number of luminaires evenly along the straight segment from an origin to a target
 * point. Positions are rebuilt on each CalculatePositions call and numbered from 1, and Move
 * shifts both end points together so the segment follows a new room origin.
 */
using System;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Calculation;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
    internal class LineArrangement : Arrangement
    {
        #region cosntructors

        public LineArrangement(Point3D origin, 
                               Point3D target,
                               double luminaireLength,
                               double luminaireWidth,
                               double luminaireHeight,
                               double suspension)
            : base(origin, luminaireLength, luminaireWidth, luminaireHeight, suspension, 50000)
        {
            // Only X and Y are compared, so a target that differs from the origin only in height
            // is rejected as well; the segment needs a plan length to give a direction.
            if ( target.X.IsEqual(origin.X) && target.Y.IsEqual(origin.Y) )
            {
                throw new ArgumentOutOfRangeException("origin");
            }

            this.TargetPoint = target;
        }
        #endregion constructors

        #region polymorphic interface


        public override int CalculatePositions(int countOfLuminaires, bool isArrangementGiven)
        {
            countOfLuminaires = base.CalculatePositions(countOfLuminaires, isArrangementGiven);
            var arrangementVector = this.TargetPoint - this.Origin;
            var arrangementLength = arrangementVector.GetLength();
            var direction = Vector3D.Normalize(arrangementVector);
            // Each luminaire owns a slot of length divided by count, and the first sits half a
            // slot in; for a 6 m segment and 3 luminaires space is 1, giving positions at 1, 3 and
            // 5 m from the origin.
            var space = arrangementLength / countOfLuminaires / 2.0;
            var spaceVector = direction * space;

            this.LuminairePositions.Clear();
            var p = this.Origin;
            for (int i = 0; i < countOfLuminaires; i++)
            {
                if (i == 0)
                {
                    p.Move(spaceVector);
                }
                else 
                {
                    p.Move(spaceVector * 2.0);
                }

                this.LuminairePositions.Add(new LuminairePosition(p, i + 1));
            }

            return this.LuminairePositions.Count;
        }

        #endregion polymorphic interface
        #region public interface

        /// <summary>
        /// Rejects zero or negative counts before storing them as LuminaireCount.
        /// </summary>
        public void SetArrangementParameters(int countOfLuminaires)
        {
            if (countOfLuminaires <= 0)
            {
                throw new ArgumentOutOfRangeException("countOfLuminaires");
            }

            this.LuminaireCount = countOfLuminaires;
        }

        /// <summary>
        /// Move the arrangement in respect of new room position.
        /// </summary>
        public override void Move(Point3D roomOrigin)
        {
            // Subtracting the room origin from both points keeps the segment's direction and
            // length unchanged.
            this.Origin.Move(Point3D.Zero - roomOrigin);
            this.TargetPoint.Move(Point3D.Zero - roomOrigin);
        }
        #region public properties

        public Point3D TargetPoint
        {
            get;
            private set;
        }
        #endregion public properties
        #endregion public interface  
    }
}
