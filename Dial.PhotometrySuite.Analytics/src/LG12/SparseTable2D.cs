using System;


namespace Dial.PhotometrySuite.Analytics.LG12
{
    public class SparseTable2D
    {
        /// <summary>
        /// table[rowLevel, colLevel, cell] stores the min or max of the 2^rowLevel by 2^colLevel
        /// block whose top-left corner is that cell.
        /// </summary>
        private readonly double[,,] table;
        private readonly int[] logValues;
        private readonly bool _isMinTable;

        public int Rows { get; }

        public int Cols { get; }

        /// <summary>
        /// Contructs a new sparse table for calculation. The same grid structure as in LG12 calculation illuminance diagram
        /// </summary>
        /// <param name="data"> 1D array layout of grid of illuminance values </param>
        /// <param name="rowWidth"> Size of one row (equals column number) </param>
        /// <param name="isMinTable"> Defines if it is a min or max table </param>
        /// <exception cref="ArgumentNullException"> Exception is thrown if data isnull </exception>
        /// <exception cref="ArgumentException"> Possible errors: rowWidth is wrong or the length of the data array is not a multiple of rowWidth </exception>
        public SparseTable2D(double[] data, int rowWidth, bool isMinTable)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            if (rowWidth <= 0) throw new ArgumentException("RowWidth must be > 0.", nameof(rowWidth));
            if (data.Length % rowWidth != 0)
                throw new ArgumentException("The length of the data array must be a multiple of rowWidth.", nameof(data));

            _isMinTable = isMinTable;
            Cols = rowWidth;
            Rows = data.Length / rowWidth;

            // Precompute logs
            var maxDim = Math.Max(Rows, Cols);
            logValues = new int[maxDim + 1];
            logValues[1] = 0;
            for (var i = 2; i <= maxDim; i++)
            {
                // Floor of log2: e.g. logValues[5] = logValues[2] + 1 = 2.
                logValues[i] = logValues[i / 2] + 1;
            }

            // Levels needed
            var rowLevels = logValues[Rows] + 1;
            var colLevels = logValues[Cols] + 1;

            // Uses Rows * Cols entries per level pair; entries whose block would leave the grid
            // are never written and stay 0.
            table = new double[rowLevels, colLevels, Rows * Cols];

            // Level [0, 0] = original data
            for (var i = 0; i < Rows; i++)
            {
                for (var j = 0; j < Cols; j++)
                {
                    table[0, 0, i * Cols + j] = data[i * Cols + j];
                }
            }

            // Fill columns for row=0
            for (var cLevel = 1; cLevel < colLevels; cLevel++)
            {
                var offset = 1 << (cLevel - 1); // offset = (cLevel-1)-th power of 2
                for (var i = 0; i < Rows; i++)
                {
                    // Each block is built from two half-size blocks next to each other, so a block
                    // starts only where the whole 2^cLevel width still fits.
                    for (var j = 0; j + (offset << 1) - 1 < Cols; j++)
                    {
                        var left = table[0, cLevel - 1, i * Cols + j];
                        var right = table[0, cLevel - 1, i * Cols + j + offset];

                        table[0, cLevel, i * Cols + j] =
                            isMinTable ? Math.Min(left, right) : Math.Max(left, right);
                    }
                }
            }

            // Fill rows
            for (var rLevel = 1; rLevel < rowLevels; rLevel++)
            {
                var offsetRows = 1 << (rLevel - 1);
                for (var cLevel = 0; cLevel < colLevels; cLevel++)
                {
                    // Row levels are built on top of every column level, which must already be
                    // complete.
                    for (var i = 0; i + (offsetRows << 1) - 1 < Rows; i++)
                    {
                        for (var j = 0; j + (1 << cLevel) - 1 < Cols; j++)
                        {
                            var top = table[rLevel - 1, cLevel, i * Cols + j];
                            var bottom = table[rLevel - 1, cLevel, (i + offsetRows) * Cols + j];

                            table[rLevel, cLevel, i * Cols + j] =
                                isMinTable ? Math.Min(top, bottom) : Math.Max(top, bottom);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Queries the table for the specified area. Values must be in the grid allowed by the LG12 grid structure
        /// </summary>
        /// <param name="r1">Upper left corner value for row (in grid based layout)</param>
        /// <param name="c1">Upper left corner value for col (in grid based layout)</param>
        /// <param name="r2">Lower right corner value for row (in grid based layout)</param>
        /// <param name="c2">Lower right corner value for col (in grid based layout)</param>
        /// <returns>Minimum or maximum of the defined area, dependent on isMin value in SparseTable2d constructor</returns>
        /// <exception cref="ArgumentException"> Exception is thrown if wrong query constraints are defined</exception>
        public double Query(int r1, int c1, int r2, int c2)
        {
            if (r1 < 0 || r2 >= Rows || c1 < 0 || c2 >= Cols || r1 > r2 || c1 > c2)
            {
                throw new ArgumentException("Invalid query coordinates.");
            }

            // A range is covered by four blocks of power-of-two size that may overlap; overlap
            // does no harm for min and max, e.g. 5 columns use two blocks of 4 at c1 and c2 - 3.
            var rowCount = r2 - r1 + 1;
            var colCount = c2 - c1 + 1;

            var rowPow = logValues[rowCount];
            var colPow = logValues[colCount];

            var offset = 1 << rowPow;
            var offset2 = 1 << colPow;

            var topLeft = r1 * Cols + c1;
            var topRight = r1 * Cols + (c2 - offset2 + 1);
            var bottomLeft = (r2 - offset + 1) * Cols + c1;
            var bottomRight = (r2 - offset + 1) * Cols + (c2 - offset2 + 1);

            var v1 = table[rowPow, colPow, topLeft];
            var v2 = table[rowPow, colPow, topRight];
            var v3 = table[rowPow, colPow, bottomLeft];
            var v4 = table[rowPow, colPow, bottomRight];

            return !_isMinTable ? Math.Max(Math.Max(v1, v2), Math.Max(v3, v4)) : Math.Min(Math.Min(v1, v2), Math.Min(v3, v4));
        }

        /// <summary>
        /// Reads the original value unchanged from the level [0, 0] copy.
        /// </summary>
        public double GetValue(int r, int c)
        {
            if (r < 0 || r >= Rows || c < 0 || c >= Cols)
            {
                throw new ArgumentException("Invalid coordinates.");
            }

            return table[0, 0, r * Cols + c];
        }
    }
}
