using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using System;
using Dial.PhotometrySuite.Core.Calculation;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.ErrorHandling;

namespace Dial.PhotometrySuite.Analytics.CIE.Utilization
{
    /// <summary>
    /// Places luminaires on a grid of rows along the width and columns along the length, each
    /// sitting at the centre of an equal cell, and then turns the whole grid about the field
    /// centre.
    /// </summary>
    internal class FieldArrangement : Arrangement, IFieldArrangement
    {
        #region constructors

        private FieldArrangement(IFieldArrangementParams p)
            : base(p.Origin, p.LumLength, p.LumWidth, p.LumHeight, p.Suspension, p.MaxCountOfLuminaires) 
        {
            this.ArrangementWidth = p.Width;
            this.ArrangementLength = p.Length;
            this.ArrangementRotationInDegree = p.FieldRotationInDegree;
            this.LuminaireRotationInDegree = p.LumRotationInDegree;
        }

        /// <summary>
        /// Fixes the grid as lumCountInX columns by lumCountInY rows; the count is their product,
        /// so 3 by 4 gives 12.
        /// </summary>
        private FieldArrangement(IFieldArrangementParams p, int lumCountInX, int lumCountInY)
            : base(p.Origin, p.LumLength, p.LumWidth, p.LumHeight, p.Suspension, p.MaxCountOfLuminaires)
        {
            this.ArrangementWidth = p.Width;
            this.ArrangementLength = p.Length;
            this.LuminaireCountInLength = lumCountInX;
            this.LuminaireCountInWidth = lumCountInY;
            this.LuminaireCount = this.LuminaireCountInLength * this.LuminaireCountInWidth;
            this.ArrangementRotationInDegree = p.FieldRotationInDegree;
            this.LuminaireRotationInDegree = p.LumRotationInDegree;
        }

        #endregion constructors

        #region public properties

        public double ArrangementLength { get; }
        public double ArrangementWidth { get; }
        public double LuminaireRotationInDegree { get; }
        public double ArrangementRotationInDegree { get; }

        public int LuminaireCountInLength {get; private set;}
        public int LuminaireCountInWidth{get; private set;}

        #endregion public properties

        #region public methods

        /// <summary>
        /// When the arrangement is given, the stored row and column counts are used as they are;
        /// otherwise they are worked out from the count that the base call returns.
        /// </summary>
        public override int CalculatePositions(int countOfLuminaires, bool isArrangementGiven)
        {
            // If the arrangement is not given for the luminaire arrangement
            // then we need to calculate it based on the given total count of luminaires.
            countOfLuminaires = base.CalculatePositions(countOfLuminaires, isArrangementGiven);

            int rows = this.LuminaireCountInWidth, columns = this.LuminaireCountInLength;

            if (!isArrangementGiven)
            {
                //we need to calculate the length and width of the room related to the luminaire
                //in case custom luminaire, the value could be the normal dimension of the luminance
                var luminaireLength = this.LuminaireLength;

                GetRowsAndColumns(countOfLuminaires, luminaireLength, out rows, out columns);
            }

            // The half-cell spacing puts the first luminaire half a cell in from the edge and each
            // later one a full cell further on; for a width of 3.6 with 3 rows, the offsets are
            // 0.6, 1.8 and 3.0.
            var xSpace = this.ArrangementWidth / (rows * 2);
            var ySpace = this.ArrangementLength / (columns * 2);

            this.LuminaireCount = columns * rows;
            this.LuminairePositions.Clear();

            // Index 0 runs along the length and index 1 along the width, the reverse of what the
            // xSpace and ySpace names suggest.
            var p = this.Origin;
            var index = 0;
            for (int i = 0; i < rows; i ++)
            {
                p[1] += i == 0 ? xSpace : xSpace * 2.0;

                for (int j = 0; j < columns; j++)
                {
                    ++index;
                    p[0] += j == 0 ? ySpace : ySpace * 2.0;

                    this.LuminairePositions.Add(new LuminairePosition(new Point3D(p), index));
                }
                // Going back to the origin's X value starts each row at the same first column; Y
                // keeps growing from row to row.
                p[0] = this.Origin[0];
            }

            // Rotation turns about the centre of the field rectangle at Z = 0, so a rotated field
            // stays centred on the same place.
            var rotationPoint = new Vector3D(this.Origin[0] + this.ArrangementLength / 2.0,
                                             this.Origin[1] + this.ArrangementWidth  / 2.0,
                                             0.0);

            this.RotateLuminaires(rotationPoint);

            // The counts are written back only after placement, so a later call with the
            // arrangement given reuses this grid.
            this.LuminaireCountInWidth = rows;
            this.LuminaireCountInLength = columns;

            return this.LuminaireCount;
        }

        /// <summary>
        /// The checks run in order and the first one that fails gives the error text; a luminaire
        /// as long as the room is also rejected, because the test uses &gt;=.
        /// </summary>
        public static IEither<IFieldArrangement, string> Create(IFieldArrangementParams p)
        {
            // A negative suspension is allowed down to the luminaire height, so for a height of
            // 0.1, -0.1 passes and -0.11 fails.
            if (p.Suspension < -p.LumHeight)
            {
                return Either.Right<IFieldArrangement, string>
                    ("Suspension should not be smaller than negative case height.");
            }

            if (p.LumLength >= p.Length || p.LumWidth >= p.Width)
            {
                return Either.Right<IFieldArrangement, string>
                    ("Luminaire length or width should not be greater than room length and width.");
            }

            return Either.Left<IFieldArrangement, string>(new FieldArrangement(p));
        }

        public static IEither<IFieldArrangement, string> Create(IFieldArrangementParams p, int lumCountInX, int lumCountInY)
        {
            if (p.Suspension < -p.LumHeight)
            {
                return Either.Right<IFieldArrangement, string>
                    ("Suspension should not be smaller than negative case height.");
            }

            if (lumCountInX <= 0    || lumCountInY  <= 0 )
            {
                return Either.Right<IFieldArrangement, string>
                    ("Luminaire count should not be zero or negative.");
            }

            if (p.LumLength >= p.Length || p.LumWidth >= p.Width)
            {
                return Either.Right<IFieldArrangement, string>
                    ("Luminaire length or width should not be greater than room length and width.");
            }

            return Either.Left<IFieldArrangement, string>(new FieldArrangement(p, lumCountInX, lumCountInY));
        }

        #endregion public methods

        #region protected methods

        /// <summary>
        /// Only ArrangementRotationInDegree is used here; LuminaireRotationInDegree does not move
        /// any position.
        /// </summary>
        protected override void RotateLuminaires(Vector3D rotationPoint)
        {
            var angle = this.ArrangementRotationInDegree.ToRadian();
            var rotMatrix = new Matrix4X4();
            rotMatrix.RotateArbitrary(rotationPoint, Vector3D.ZAxis, angle);

            for (int i = 0; i < this.LuminairePositions.Count; i++)
            {
                //Point3D to Vector3D
                var lumDirection = new Vector3D(this.LuminairePositions[i].Position);
                var rotatedPosition = rotMatrix * lumDirection;

                this.LuminairePositions[i] = new LuminairePosition(new Point3D(rotatedPosition),
                                                                   this.LuminairePositions[i].Index);
            }
        }

        #endregion



        #region private methods

        /// <summary>
        /// Divides the total in proportion to the room's aspect ratio; for length 8, width 2 and a
        /// count of 16, sqrt(4*16) = 8 columns and 2 rows.
        /// </summary>
        void GetRowsAndColumns(int countOfLuminaires, double luminaireLength, out int rows, out int columns)
        {
            // Get rows and columns from given luminaire count
            if (this.ArrangementLength >= this.ArrangementWidth) //if the arrangementLength(being X-Axis) is grater than arrangementWidth, which means it is X direction. Square:1
            {
                double countInXAxis = Math.Sqrt(this.ArrangementLength / this.ArrangementWidth * countOfLuminaires); //the number of luminaires in X direction
                GetRowsAndColumsImpl(countInXAxis, countOfLuminaires, out rows, out columns);
            }
            else
            {
                double countInYAxis = Math.Sqrt(this.ArrangementWidth / this.ArrangementLength * countOfLuminaires); //the number of luminaires in Y direction
                GetRowsAndColumsImpl(countInYAxis, countOfLuminaires, out columns, out rows);
            }

            //if number of luminaires in two direction was stick to the initial lines, which we found so many strip lights were distributed without any balance, 
            //we need to finetune it to make it more balance. Square:2 
            if ((this.ArrangementLength / luminaireLength) < columns) 
            {
                columns = (int)Math.Ceiling(this.ArrangementLength / luminaireLength);
                rows = countOfLuminaires / columns;
                rows = rows + (rows * columns < countOfLuminaires ? 1 : 0);
                rows = (rows - 1) * columns > countOfLuminaires ? rows - 1 : rows;
            }
            else
            {
                // One column is dropped if the grid still covers the count without it, so the
                // cells do not grow by more than needed.
                columns = ((columns - 1) * rows >= countOfLuminaires) ? columns - 1 : columns;
            }
        }

        //This method was to Calculate the number of luminaires in each direction
        void GetRowsAndColumsImpl(double countInLongestAxis, int countOfLuminaires, out int y, out int x)
        {
            //the Ceiling Function was to Calculate the number of the luminaire, 
            //because the number of the luminaires should be in integers, == 向上取整
            x = (int)Math.Ceiling(countInLongestAxis);
            x = (x > 1) ? x : 1; //the number of luminaires in this direction is at least one
            //countOfLuminaires is the total count of the luminaires
            //if the value calculated were greater than the total amout of luminaires, we set the original one
            //because we need to make sure the number of the luminaire placed in field will not be greater than the amount of luminaires we imported
            x = (x < countOfLuminaires) ? x : countOfLuminaires;
            //while devide x in X axis, the value will not be integer
            //Therefore we need to calculate the minimum amount of Luminare in Y axis
            y = countOfLuminaires / x;
            //if the luminaires after added to luminaire cound were less than the total count of it
            //do the add up, and the result will ensure the luminaire will be full covered
            y = y + ((y * x < countOfLuminaires) ? 1 : 0);
						//if one luminaire less in X direction still covers the total count of luminaires,
						//minus x by 1
            x = (((x - 1) * y) >= countOfLuminaires) ? x - 1 : x;
        }
        #endregion private methods
    }
}
