/*
 * A 3×3 matrix of doubles kept in one row-major two-dimensional array, with element and row
 * access, scalar division, product, sum, transpose, adjoint and inverse. The operators and the Get
 * methods each build a new matrix and leave their operands untouched. The M property hands out the
 * backing array itself, so writes through M or the indexer change the matrix in place. GetInverse
 * chains GetAdjoint, a row product for the determinant, GetTranspose and the division operator.
 */
namespace Dial.PhotometrySuite.Core.MathFunctions
{
    public class Matrix3X3
    {
        /// <summary>
        /// Matrix form:
        /// 
        /// [ a11 a12 a13] 
        /// [ a21 a22 a23] 
        /// [ a31 a32 a33]
        /// 
        /// using m[0, 0] = a11, m[0, 1] = a12, etc.
        /// 
        /// or 
        /// 
        /// [ m[0][0]  m[0][1]  m[0][2] ] 
        /// [ m[1][0]  m[1][1]  m[1][2] ] 
        /// [ m[2][0]  m[2][1]  m[2][2] ]
        /// 
        /// Also, for example: r2 = { m[2][0], m[2][1], m[2][2] }.
        /// c1 = collumn 1, r2 = row 2
        /// </summary>
        private readonly double[,] _m = new double[3, 3];

        public Matrix3X3()
        {
        }

        public Matrix3X3(double a11, double a12, double a13, double a21, double a22, double a23, double a31, double a32,
                         double a33)
        {
            M[0, 0] = a11;
            M[0, 1] = a12;
            M[0, 2] = a13;
            M[1, 0] = a21;
            M[1, 1] = a22;
            M[1, 2] = a23;
            M[2, 0] = a31;
            M[2, 1] = a32;
            M[2, 2] = a33;
        }

        public double this[int row, int n]
        {
            get { return M[row, n]; }
            set { M[row, n] = value; }
        }

        /// <summary>
        /// Returns a new Vector3D holding a copy of the row's three values; changing that vector
        /// does not write back into the matrix.
        /// </summary>
        public Vector3D this[int row]
        {
            get { return new Vector3D(M[row, 0], M[row, 1], M[row, 2]); }
        }

        public double[,] M
        {
            get { return _m; }
        }

        public static Matrix3X3 operator /(Matrix3X3 m, double s)
        {
            // Takes the reciprocal once and multiplies all nine entries by it. An s of zero gives
            // infinite entries, or NaN where an entry is zero, since double division does not
            // throw.
            var div = 1 / s;
            return new Matrix3X3(m[0, 0] * div, m[0, 1] * div, m[0, 2] * div,
                                 m[1, 0] * div, m[1, 1] * div, m[1, 2] * div,
                                 m[2, 0] * div, m[2, 1] * div, m[2, 2] * div);
        }

        public static Matrix3X3 operator *(Matrix3X3 m1, Matrix3X3 m2)
        {
            var matrix = new Matrix3X3();
            // Row-by-column product: entry (i, j) sums m1[i, k] times m2[k, j] over k, so m1 * m2
            // generally differs from m2 * m1.
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++)
                {
                    double sum = 0;
                    for (var k = 0; k < 3; k++)
                    {
                        sum += (m1.M[i, k])*(m2.M[k, j]);
                    }
                    matrix.M[i, j] = sum;
                }
            }
            return matrix;
        }

        public static Matrix3X3 operator +(Matrix3X3 m, Matrix3X3 n)
        {
            double[] b = {m[0, 0] + n[0, 0], m[0, 1] + n[0, 1], m[0, 2] + n[0, 2],
                                m[1, 0] + n[1, 0], m[1, 1] + n[1, 1], m[1, 2] + n[1, 2],
                                m[2, 0] + n[2, 0], m[2, 1] + n[2, 1], m[2, 2] + n[2, 2]};
            return new Matrix3X3(b[0], b[1], b[2], b[3], b[4], b[5], b[6], b[7], b[8]);
        }

        /// <summary>
        /// Returns the inverse of matrix 'm'.
        /// 
        /// e.g.
        /// 
        /// [ a b c]^-1 = 1/det(m) [ ei-fh ch-bi bf-ce ]
        /// [ d e f]   [ fg-di ai-cg   cd-af ]
        /// [ g h i]   [ dh-eg bg-ah   ae-bd ]
        /// 
        /// where det(m) = aei+bfg+cdh-ceg-bdi-afh
        /// </summary>
        public Matrix3X3 GetInverse()
        {
            var adjoint = GetAdjoint();
            // Row 0 of the adjoint multiplied with row 0 of this matrix yields the determinant as
            // a double. A singular matrix gives zero here, and the division below then fills the
            // result with infinities or NaN.
            var det = adjoint[0]*this[0];
            var trans = adjoint.GetTranspose();
            trans /= det;
            return trans;
        }

        /// <summary>
        /// Returns the Adjoint matrix of matrix 'm'.
        /// </summary>
        public Matrix3X3 GetAdjoint()
        {
            var matrix = new Matrix3X3();

            // Each row is the % of the other two rows taken in cyclic order (1,2), (2,0), (0,1);
            // GetInverse transposes this result before dividing by the determinant.
            var c1 = (this[1]%this[2]);
            var c2 = (this[2]%this[0]);
            var c3 = (this[0]%this[1]);

            matrix[0, 0] = c1[0];
            matrix[0, 1] = c1[1];
            matrix[0, 2] = c1[2];

            matrix[1, 0] = c2[0];
            matrix[1, 1] = c2[1];
            matrix[1, 2] = c2[2];

            matrix[2, 0] = c3[0];
            matrix[2, 1] = c3[1];
            matrix[2, 2] = c3[2];
            return matrix;
        }

        public Matrix3X3 GetTranspose()
        {
            var matrix = new Matrix3X3();
            matrix[0, 0] = M[0, 0];
            matrix[0, 1] = M[1, 0];
            matrix[0, 2] = M[2, 0];

            matrix[1, 0] = M[0, 1];
            matrix[1, 1] = M[1, 1];
            matrix[1, 2] = M[2, 1];

            matrix[2, 0] = M[0, 2];
            matrix[2, 1] = M[1, 2];
            matrix[2, 2] = M[2, 2];

            return matrix;
        }

        public static Matrix3X3 Unity()
        {
            return new Matrix3X3(1.0f, 0.0f, 0.0f,
                                 0.0f, 1.0f, 0.0f,
                                 0.0f, 0.0f, 1.0f);
        }
    }
}
