namespace Dial.PhotometrySuite.Core.MathFunctions;

/// <summary>
/// Dense rows × columns matrix of doubles, stored row by row.
/// </summary>
public class MatrixMxN
{
    private readonly int _rows;
    private readonly int _columns;
    private readonly double[] _values;

    /// <summary>
    /// All entries zero.
    /// </summary>
    public MatrixMxN(int rows, int columns)
    {
        if (rows < 1) throw new ArgumentOutOfRangeException(nameof(rows));
        if (columns < 1) throw new ArgumentOutOfRangeException(nameof(columns));

        _rows = rows;
        _columns = columns;
        _values = new double[rows * columns];
    }

    /// <summary>
    /// Entries taken row by row from values (copied), which must hold rows × columns entries.
    /// </summary>
    public MatrixMxN(double[] values, int rows, int columns) : this(rows, columns)
    {
        if (values == null) throw new ArgumentNullException(nameof(values));
        if (values.Length != rows * columns)
        {
            throw new ArgumentException($"Expected {rows * columns} values, got {values.Length}.", nameof(values));
        }

        Array.Copy(values, _values, values.Length);
    }

    public double this[int row, int column]
    {
        get => _values[Index(row, column)];
        set => _values[Index(row, column)] = value;
    }

    /// <summary>
    /// Entry by its position in row-by-row order, e.g. [2] of a 1×4 row is [0, 2].
    /// </summary>
    public double this[int index]
    {
        get => _values[index];
        set => _values[index] = value;
    }

    /// <summary>
    /// Multiplies every entry by factor, in place.
    /// </summary>
    public void Multiply(double factor)
    {
        for (var i = 0; i < _values.Length; i++)
        {
            _values[i] *= factor;
        }
    }

    /// <summary>
    /// Subtracts other entry by entry, in place; both must have the same size.
    /// </summary>
    public void Subtract(MatrixMxN other)
    {
        if (other._rows != _rows || other._columns != _columns)
        {
            throw new ArgumentException("Both matrices must have the same size.", nameof(other));
        }

        for (var i = 0; i < _values.Length; i++)
        {
            _values[i] -= other._values[i];
        }
    }

    /// <summary>
    /// Matrix product; a's column count must equal b's row count.
    /// </summary>
    public static MatrixMxN operator *(MatrixMxN a, MatrixMxN b)
    {
        if (a._columns != b._rows)
        {
            throw new ArgumentException($"Cannot multiply {a._rows}×{a._columns} by {b._rows}×{b._columns}.");
        }

        var result = new MatrixMxN(a._rows, b._columns);
        for (var row = 0; row < a._rows; row++)
        {
            for (var column = 0; column < b._columns; column++)
            {
                var sum = 0.0;
                for (var k = 0; k < a._columns; k++)
                {
                    sum += a._values[row * a._columns + k] * b._values[k * b._columns + column];
                }

                result._values[row * b._columns + column] = sum;
            }
        }

        return result;
    }

    private int Index(int row, int column)
    {
        if (row < 0 || row >= _rows) throw new ArgumentOutOfRangeException(nameof(row));
        if (column < 0 || column >= _columns) throw new ArgumentOutOfRangeException(nameof(column));
        return row * _columns + column;
    }
}
