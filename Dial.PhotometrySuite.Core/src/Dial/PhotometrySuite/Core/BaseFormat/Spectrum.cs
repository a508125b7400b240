/*
 * Stores an emission spectrum as parallel wavelength and emission arrays. It answers CIE 15 colour
 * rendering and TM-30 queries by forwarding each call to one of two calculators that the
 * constructor creates from those arrays. The array constructor validates its input and resamples
 * it onto a 1 nm grid from 380 to 780 nm before the calculators are built. The copy constructors
 * copy the source arrays without resampling. Because the class implements both calculator
 * interfaces, a spectrum can be cast straight to either one.
 */
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Core.Serializable;

namespace Dial.PhotometrySuite.Core.BaseFormat;

public sealed class Spectrum : ISpectrumMutable, ISpectrumImmutable, ISpectralCalculatorCIE15, ISpectralCalculatorTM30
{
    #region Fields

    /// <summary>
    /// Both calculators are created once in a constructor from the arrays held at that moment.
    /// </summary>
    readonly ISpectralCalculatorCIE15 _cie15SpectralCalc;
    readonly ISpectralCalculatorTM30 _tm30SpectralCalc;
    double[]      _emissionValues;
    double[]      _wavelengths;
    /// <summary>
    /// Together with _lambdaCount this fixes the target grid: 401 points from 380 to 380 + 400 =
    /// 780 nm in 1 nm steps.
    /// </summary>
    readonly double _lambdaStart          = 380;
    readonly int    _lambdaCount          = 401;
    
    #endregion

    #region Ctors

    public Spectrum(ISpectrumImmutable source)
    {
        // When the source or either of its arrays is null nothing is assigned, and both arrays and
        // both calculators stay null.
        if (source != null && source.Wavelengths != null && source.EmissionValues != null)
        {
            _wavelengths                = new double[source.Wavelengths.Length];
            _emissionValues             = new double[source.EmissionValues.Length];
            // Array.Copy fills fresh arrays, so later writes to the source's arrays do not alter
            // this spectrum.
            Array.Copy(source.Wavelengths, _wavelengths, _wavelengths.Length);
            Array.Copy(source.EmissionValues, _emissionValues, _emissionValues.Length);
            _cie15SpectralCalc          = Module.CreateCie15Calculator(_wavelengths, _emissionValues);
            _tm30SpectralCalc           = Module.CreateTm30Calculator(_wavelengths, _emissionValues);
        }
    }

    public Spectrum(SpectrumSerializable source)
    {
        // The same null guard and copy-then-build steps are applied to the serialized form.
        if (source != null && source.Wavelengths != null && source.EmissionValues != null)
        {
            _wavelengths                = new double[source.Wavelengths.Length];
            _emissionValues             = new double[source.EmissionValues.Length];
            Array.Copy(source.Wavelengths, _wavelengths, _wavelengths.Length);
            Array.Copy(source.EmissionValues, _emissionValues, _emissionValues.Length);
            _cie15SpectralCalc          = Module.CreateCie15Calculator(_wavelengths, _emissionValues);
            _tm30SpectralCalc           = Module.CreateTm30Calculator(_wavelengths, _emissionValues);
        }
    }

    public Spectrum(double[] wavelengths, double[] emissions)
    {
        if (wavelengths == null)
            throw new ArgumentNullException(nameof(wavelengths));
        if (emissions == null)
            throw new ArgumentNullException(nameof(emissions));
        // Unequal lengths are rejected before resampling, because resampling reads both arrays at
        // the same indices.
        if (wavelengths.Length != emissions.Length)
            throw new ArgumentException(
                $"Wavelengths and emissions arrays must have the same length. Wavelengths: {wavelengths.Length}, Emissions: {emissions.Length}.", 
                nameof(emissions));
            
        // The ref arguments let resampling replace the local references, so the fields receive the
        // 401-point arrays. When no resampling is needed, the caller's arrays are stored without
        // copying.
        InterpolateSpectrumTo1Nm(ref wavelengths, ref emissions);
        _wavelengths                = wavelengths;
        _emissionValues             = emissions;
        _cie15SpectralCalc          = Module.CreateCie15Calculator(_wavelengths, _emissionValues);
        _tm30SpectralCalc           = Module.CreateTm30Calculator(_wavelengths, _emissionValues);
    }

    #endregion

    #region Internal

    /// <summary>
    /// Perfect spectra are supposed to start at 380nm and to end with a value of 780nm, with a continuous increase of 1nm per step.
    /// To get a perfect suite of values, we now interpolate in case the passed spectral columns differ from the requirement. Once again, 
    /// increment 1nm from 380 to 780nm.
    /// </summary>
    void InterpolateSpectrumTo1Nm(ref double[] lambdas, ref double[] values)
    {
        // Resampling is skipped only when the spacing reported by GetEquidistance is exactly 1.0
        // and there are exactly 401 entries. Any other spacing or count rebuilds both arrays.
        var lambdaIncrement = Module.MathToolBox.GetEquidistance(lambdas);
        if (lambdaIncrement.Equals(1.0) && lambdas.Length == 401)
            return;

        var interpolatedValues  = new double[_lambdaCount];
        var lambdaValues        = new double[_lambdaCount];
        // Each target wavelength is linearly interpolated between the entries that
        // GetIdxPairForLambda brackets, e.g. 380 and 385 nm for a target of 382 nm with 5 nm
        // input.
        for (var idx = 0; idx < _lambdaCount; idx++)
        {
            var lambda              = _lambdaStart + idx;
            GetIdxPairForLambda(lambdas, lambda, out var idxBelow, out var idxAbove);
            lambdaValues[idx]       = lambda;
            interpolatedValues[idx] = Module.MathToolBox.Lerp(lambda, values[idxBelow], values[idxAbove], lambdas[idxBelow], lambdas[idxAbove]);
        }
        // Both outputs are replaced together, so the wavelength and value arrays keep the same
        // length.
        lambdas                     = lambdaValues;
        values                      = interpolatedValues;
    }

    /// <summary>
    /// Returns pair (idxBelow, idxAbove) in between which to interpolate for the given value. 
    /// When the value lies at or beyond the last entry, idxBelow is the last index and idxAbove wraps around to 0.
    /// </summary>
    void GetIdxPairForLambda(double[] values, double value, out int idxBelow, out int idxAbove)
    {
        idxBelow                    = idxAbove = Module.MathToolBox.SearchIdx(values, value, 0, values.Length - 1);
        var max                     = values.Length - 1;
        // The >= test also catches a search result past the last index and clamps it to max.
        if (idxBelow >= max)
        {
            idxBelow                = max;
            idxAbove                = 0;
            return;
        }
        idxAbove++;
    }

    #endregion

    #region ISpectrumImmutable implementation
    
    /// <summary>
    /// These setters swap array references only; the two calculators are not recreated here.
    /// </summary>
    double[] ISpectrumMutable.Wavelengths           { get => _wavelengths; set => _wavelengths = value; }
    double[] ISpectrumMutable.EmissionValues        { get => _emissionValues; set => _emissionValues = value; }
    double[] ISpectrumImmutable.Wavelengths         => _wavelengths;
    double[] ISpectrumImmutable.EmissionValues      => _emissionValues;

    #endregion

    #region ISpectralCalculatorCIE15 implementation
    
    /// <summary>
    /// Each CIE 15 member passes its arguments straight to the first calculator and returns its
    /// answer unchanged.
    /// </summary>
    public bool TryGetCieRa8Value(out double ra8)
    {
        return _cie15SpectralCalc.TryGetCieRa8Value(out ra8);
    }

    public bool TryGetCieRa14Value(out double ra14)
    {
        return _cie15SpectralCalc.TryGetCieRa14Value(out ra14);
    }

    public bool TryGetCieColourRenderingValue(int whichOne, out double rValue)
    {
        return _cie15SpectralCalc.TryGetCieColourRenderingValue(whichOne, out rValue);
    }

    public bool TryGetCieCctValue(CieUvUcs uv1960, out double cct)
    {
        return _cie15SpectralCalc.TryGetCieCctValue(uv1960, out cct);
    }

    public CieUvUcs GetCie1960UcsCoordinates(CieXYZ xyz1931)
    {
        return _cie15SpectralCalc.GetCie1960UcsCoordinates(xyz1931);
    }

    public CieUvUcs GetCie1976UcsLuvCoordinates(CieUvUcs uv1960)
    {
        return _cie15SpectralCalc.GetCie1976UcsLuvCoordinates(uv1960);
    }

    public CieXYZ GetCie1931XyzCoordinates(bool normalize = true)
    {
        return _cie15SpectralCalc.GetCie1931XyzCoordinates(normalize);
    }

    public void DoCriCalculations(double cct, CieUvUcs uv1960, CieXYZ xyz1931)
    {
        _cie15SpectralCalc.DoCriCalculations(cct, uv1960, xyz1931);
    }

    public int GetRgbColorFromCie(CieXYZ xyz, bool calcZFromXAndY = true)
    {
        return _cie15SpectralCalc.GetRgbColorFromCie(xyz, calcZFromXAndY);
    }

    public int GetRgbColorFromCie(double x, double y, bool calcZFromXAndY = true)
    {
        return _cie15SpectralCalc.GetRgbColorFromCie(x, y, calcZFromXAndY);
    }

    #endregion

    #region ISpectralCalculatorTM30 implementation

    /// <summary>
    /// The TM-30 members likewise read from, or forward to, the second calculator.
    /// </summary>
    public CieCamUcs[] RefCoords                => _tm30SpectralCalc.RefCoords;
    public CieCamUcs[] TestCoords               => _tm30SpectralCalc.TestCoords;
    public CieCamUcs[] AbsoluteGamutOfTest      => _tm30SpectralCalc.AbsoluteGamutOfTest;
    public CieCamUcs[] AbsoluteGamutOfReference => _tm30SpectralCalc.AbsoluteGamutOfReference;
    public Sample[] NormalizedGamutOfTest       => _tm30SpectralCalc.NormalizedGamutOfTest;
    public Sample[] NormalizedGamutOfReference  => _tm30SpectralCalc.NormalizedGamutOfReference;

    public bool TryGetRfValue(out double rf)
    {
        return _tm30SpectralCalc.TryGetRfValue(out rf);
    }

    public bool TryGetRgValue(out double rg)
    {
        return _tm30SpectralCalc.TryGetRgValue(out rg);
    }

    public void DoColourRenditionCalculation(double cct)
    {
        _tm30SpectralCalc.DoColourRenditionCalculation(cct);
    }
    
    #endregion
}
