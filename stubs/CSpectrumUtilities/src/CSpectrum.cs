// Stands in for the host's spectrum helper: a spectrum from text (one wavelength in nm and one value per line; ' ', tab, ';' or ',' between them; '#' starts a comment) put on the ULD's grid.
using System.Globalization;

namespace CSpectrumUtilities;

public class CSpectrum
{
    /// <summary>
    /// The ULD grid: 380 nm to 780 nm in 5 nm steps, 81 values.
    /// </summary>
    private static readonly double[] UldGrid = Enumerable.Range(0, 81).Select(i => 380.0 + 5 * i).ToArray();

    private readonly double[] _wavelengths;
    private readonly double[] _values;

    /// <summary>
    /// Lines that do not start with two numbers (a heading) are skipped.
    /// </summary>
    public CSpectrum(string content, string label)
    {
        var pairs = new List<(double Wavelength, double Value)>();
        foreach (var line in (content ?? string.Empty).Split('\n'))
        {
            var columns = line.Split('#')[0].Split(new[] { ' ', '\t', ';', ',', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (columns.Length >= 2
                && double.TryParse(columns[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var wavelength)
                && double.TryParse(columns[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                pairs.Add((wavelength, value));
        }

        pairs.Sort((a, b) => a.Wavelength.CompareTo(b.Wavelength));
        _wavelengths = pairs.Select(p => p.Wavelength).ToArray();
        _values = pairs.Select(p => p.Value).ToArray();
        Label = label;
    }

    private CSpectrum(double[] wavelengths, double[] values, string label)
    {
        _wavelengths = wavelengths;
        _values = values;
        Label = label;
    }

    public string Label { get; }

    public int DataPairCount => _wavelengths.Length;

    /// <summary>
    /// The spectrum on the ULD grid (81 pairs).
    /// </summary>
    public CSpectrum Interpolate() => new(UldGrid, SampleOnUldGrid(), Label);

    public ULDSpectrumValues ConvertToULDValues() => new() { m_arrdIntensities = SampleOnUldGrid() };

    /// <summary>
    /// Linear between the data pairs; outside them the first or last value.
    /// </summary>
    private double[] SampleOnUldGrid()
    {
        if (_wavelengths.Length == 0)
            throw new InvalidDataException($"The spectrum '{Label}' holds no wavelength/value pairs.");

        return UldGrid.Select(wavelength =>
        {
            var upper = Array.FindIndex(_wavelengths, w => w >= wavelength);
            if (upper == 0)
                return _values[0];
            if (upper < 0)
                return _values[_values.Length - 1];

            var lower = upper - 1;
            var share = (wavelength - _wavelengths[lower]) / (_wavelengths[upper] - _wavelengths[lower]);
            return _values[lower] + share * (_values[upper] - _values[lower]);
        }).ToArray();
    }
}

/// <summary>
/// A spectrum as the ULD holds it: the values on the grid only.
/// </summary>
public class ULDSpectrumValues
{
    public double[] m_arrdIntensities;
}
