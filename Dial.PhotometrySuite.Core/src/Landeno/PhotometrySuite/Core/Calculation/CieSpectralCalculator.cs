/*
 * Derives colour quantities from one sampled emission spectrum: CIE 1931 chromaticity with the
 * summed Y weight kept as Brightness, 1960 and 1976 uv coordinates, a correlated colour
 * temperature from uv, the fourteen special colour rendering values with their Ra8 and Ra14
 * averages, and a packed ARGB colour. The spectrum and wavelength arrays are held from
 * construction. The spectral tables in CieStandards are indexed by sample position, so they must
 * share the spectrum's wavelength grid. A usual order is GetCie1931XyzCoordinates, then
 * GetCie1960UcsCoordinates, then TryGetCieCctValue. Those three results feed DoCriCalculations,
 * which fills the shared _criValues array that the Ra getters read afterwards.
 */
using System;
using System.Linq;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Calculation;

internal class CieSpectralCalculator : ISpectralCalculatorCIE15
{
    #region RefrContants

    /// <summary>
    /// N, C2 and C1 are passed as n, c2 and c1 into CalculateRefSpectrumForPlanck when the cct is
    /// below 5000.
    /// </summary>
    private const double N = 1.00028;
    private const double C2 = 14.388E-3;
    private const double C1 = 37417.71E-20;
    #endregion
    private readonly double[] _emission;
    private readonly double[] _lambdas;
    /// <summary>
    /// Holds the fourteen special rendering values, with index 0 for sample 1; DoCriCalculations
    /// fills them and the Ra getters read them, so until it has run they hold zeros.
    /// </summary>
    private readonly double[] _criValues = new double[14];

    /// <summary>
    ///     Constructs a new instance of the <see cref="CieSpectralCalculator" /> class.
    /// </summary>
    /// <param name="lambdas">The wavelengths corresponding to the spectrum values, in nanometers.</param>
    /// <param name="emission">The spectrum values representing the emitted light at each wavelength.</param>
    public CieSpectralCalculator(double[] lambdas, double[] emission)
    {
        // The arrays are kept by reference, not copied, so later changes by the caller show up in
        // every calculation.
        _emission = emission;
        _lambdas = lambdas;
    }

    /// <inheritdoc />
    public bool TryGetCieRa8Value(out double ra8)
    {
        ra8 = double.NaN;
        if (!_criValues.Any())
        {
            return false;
        }

        var sum = 0d;
        // Ra8 is the mean of the first eight entries only; for example, eight values of 90 give
        // 90, and entries 9 to 14 never enter it.
        for (var i = 0; i < 8; i++)
        {
            sum += _criValues[i];
        }

        ra8 = sum / 8;

        return true;
    }

    /// <inheritdoc />
    public bool TryGetCieRa14Value(out double ra14)
    {
        ra14 = double.NaN;
        if (!_criValues.Any())
        {
            return false;
        }

        var sum = 0d;
        for (var i = 0; i < 14; i++)
        {
            sum += _criValues[i];
        }

        ra14 = sum / 14;

        return true;
    }

    public bool TryGetCieColourRenderingValue(int whichOne, out double rValue)
    {
        rValue = double.NaN;
        if (!_criValues.Any())
        {
            return false;
        }

        // whichOne is 1-based: 1 reads _criValues[0] and 14 reads _criValues[13], while 0 or 15
        // return false with NaN.
        if (whichOne is < 1 or > 14)
        {
            return false;
        }

        rValue = _criValues[whichOne - 1];

        return true;
    }

    /// <inheritdoc />
    public bool TryGetCieCctValue(CieUvUcs uv1960, out double cct)
    {
        var u = uv1960.U;
        var v = uv1960.V;

        // K is read as a table with seven columns per row: a loop that starts at column c and
        // steps by 7 picks seven coefficients, which are summed with powers 0 to 6 of the
        // variable, so K needs at least 49 entries.
        var wtpl = new double[CieStandards.K.Length];
        double tpl;
        var v2 = 0d;
        var v1 = 0d;
        var sum = 0d;
        var dmpl = 0d;

        Array.Copy(CieStandards.K, wtpl, wtpl.Length);

        // di is the distance and tpl the angle of (u, v) seen from the point (0.292, 0.24); atan
        // returns values from -π/2 to π/2, so negative angles are shifted by π to give 0 to π.
        var di = Math.Pow(u - 0.292, 2) + Math.Pow(v - 0.24, 2);
        di = Math.Sqrt(di);
        var sultop = (v - 0.24) / (u - 0.292);
        sultop = Math.Atan(sultop);

        if (sultop < 0)
        {
            tpl = sultop + Math.PI;
        }
        else
        {
            tpl = sultop;
        }

        var k = 0;
        for (var i = 0; i <= 42; i += 7)
        {
            v2 += wtpl[i] * Math.Pow(tpl, k);
            ++k;
        }

        // v2 is the column-0 polynomial at tpl, and dmi is the signed difference of di from it;
        // the sign of dmi later picks the correction column.
        var dmi = di - v2;

        // Angles of 2.54 or more use columns 2 and 4, and smaller ones use columns 1 and 3; the
        // two branches are otherwise the same.
        if (tpl >= 2.54)
        {
            k = 0;
            for (var i = 2; i <= 44; i += 7)
            {
                dmpl += wtpl[i] * Math.Pow(tpl, k);
                ++k;
            }

            dmpl = 1 / dmpl;

            k = 0;
            for (var i = 4; i <= 46; i += 7)
            {
                v1 += wtpl[i] * Math.Pow(tpl, k);
                ++k;
            }

            var dml = di * dmi;
            dml = (v2 + 0.01) / dml;
            dml /= 0.01;

            v1 *= dml;
            v1 = 1 / v1;
        }
        else
        {
            k = 0;
            for (var i = 1; i <= 43; i += 7)
            {
                dmpl += wtpl[i] * Math.Pow(tpl, k);
                ++k;
            }

            dmpl = 1 / dmpl;

            k = 0;
            for (var i = 3; i <= 45; i += 7)
            {
                v1 += wtpl[i] * Math.Pow(tpl, k);
                ++k;
            }

            var dml = di * dmi;
            dml = (v2 + 0.01) / dml;
            dml /= 0.01;

            v1 *= dml;
            v1 = 1 / v1;
        }

        // f4 is the first temperature estimate. tm = log10(f4) is the variable of the correction
        // polynomial, which uses column 6 scaled by (dmi / 0.03)^2 when dmi is negative and column
        // 5 otherwise; the correction is then subtracted.
        var f4 = dmpl - v1;
        var tm = Math.Log10(f4);

        if (dmi < 0)
        {
            k = 0;
            for (var i = 6; i <= 48; i += 7)
            {
                sum += wtpl[i] * Math.Pow(tm, k);
                ++k;
            }

            var dm = dmi / 0.03;
            dm = Math.Pow(dm, 2);
            dm = Math.Abs(dm);
            sum *= dm;
        }
        else
        {
            k = 0;
            for (var i = 5; i <= 47; i += 7)
            {
                sum += wtpl[i] * Math.Pow(tm, k);
                ++k;
            }
        }

        cct = f4 - sum;

        // double.Equals treats NaN as equal to NaN, so false is returned only for a NaN result,
        // and infinities still return true.
        return !cct.Equals(double.NaN);
    }

    /// <inheritdoc />
    public CieXYZ GetCie1931XyzCoordinates(bool normalize = true) => GetCie1931XyzCoordinatesImpl(_emission, normalize);

    /// <inheritdoc />
    public CieUvUcs GetCie1960UcsCoordinates(CieXYZ xyz1931)
    {
        var x = xyz1931.X;
        var y = xyz1931.Y;

        // Maps 1931 chromaticity x, y to 1960 u, v; for example, x = y = 1/3 gives a denominator
        // of 6.333, u = 0.2105 and v = 0.3158.
        var u = 4 * x / (12d * y - 2d * x + 3);
        var v = 6 * y / (12d * y - 2d * x + 3);

        return new CieUvUcs(u, v);
    }

    /// <inheritdoc />
    public CieUvUcs GetCie1976UcsLuvCoordinates(CieUvUcs uv1960)
    {
        // u stays the same and v is multiplied by 1.5; for example, v = 0.3158 becomes 0.4737.
        return new CieUvUcs(uv1960.U, uv1960.V * 1.5);
    }

    /// <inheritdoc />
    public void DoCriCalculations(double cct, CieUvUcs uv1960, CieXYZ xyz1931)
    {
        // vzahl has to be 14, because _criValues and the arrays returned by SumOfEmission are
        // fixed at that size.
        var vzahl = CieStandards.TCS.Count;

        // With an empty spectrum or wavelength list, nothing is computed and _criValues keeps its
        // previous contents.
        if (!_emission.Any() || !_lambdas.Any())
        {
            return;
        }

        var anzzahl = _emission.Length;
        var x = new double[anzzahl];
        var lam = new double[anzzahl];

        // Works on copies, so normalising the emission and scaling the wavelengths leave the
        // stored arrays unchanged.
        Array.Copy(_emission, x, _emission.Length);
        Array.Copy(_lambdas, lam, _lambdas.Length);

        x.Normalize();
        // Converts the wavelengths from nanometres to metres for the Planck formula; the daylight
        // branch reads its tables by index instead.
        lam.Scale(1E-9);
        var sk = cct < 5000
            ? CalculateRefSpectrumForPlanck(lam, C1, C2, N, cct)
            : CalculateRefSpectrumForDaylight(anzzahl, cct);

        // w[c2, c1] is the test spectrum reflected by test sample c1 at wavelength c2; wr below
        // does the same with the reference spectrum.
        var w = new double[anzzahl, vzahl];

        for (var c1 = 0; c1 < vzahl; c1++)
        {
            for (var c2 = 0; c2 < anzzahl; c2++)
            {
                w[c2, c1] = x[c2] * CieStandards.TCS[c1][c2];
            }
        }

        var x1 = new double[vzahl];
        var v2 = new double[vzahl];

        // Each sample column is weighted by X, Y and Z and summed over wavelength, giving
        // tristimulus values per sample, which CieFormulas turns into u and v.
        var t = SumOfEmission(w, CieStandards.X);
        var v1 = SumOfEmission(w, CieStandards.Y);
        var t1 = SumOfEmission(w, CieStandards.Z);
        for (var i = 0; i < t.Length; i++)
        {
            x1[i] = CieFormulas.GetUValue(t[i], v1[i], t1[i]);
            v2[i] = CieFormulas.GetVValue(t[i], v1[i], t1[i]);
        }

        var wr = new double[anzzahl, vzahl];

        for (var c1 = 0; c1 < vzahl; c1++)
        {
            for (var c2 = 0; c2 < anzzahl; c2++)
            {
                wr[c2, c1] = sk[c2] * CieStandards.TCS[c1][c2];
            }
        }

        var rx1 = new double[vzahl];
        var rv2 = new double[vzahl];

        var rt = SumOfEmission(wr, CieStandards.X);
        var rv1 = SumOfEmission(wr, CieStandards.Y);
        var rt1 = SumOfEmission(wr, CieStandards.Z);

        for (var i = 0; i < rt.Length; i++)
        {
            rx1[i] = CieFormulas.GetUValue(rt[i], rv1[i], rt1[i]);
            rv2[i] = CieFormulas.GetVValue(rt[i], rv1[i], rt1[i]);
        }

        var r1Xyz = GetCie1931XyzCoordinatesImpl(sk);
        var r1Uv = GetCie1960UcsCoordinates(r1Xyz);

        var ru = r1Uv.U;
        var rv = r1Uv.V;

        // ri and rn rescale sample Y so that the reference and the test source each have Y = 100;
        // for example, a Brightness of 0.5 gives a factor of 200.
        var ri = 100d / r1Xyz.Brightness;
        var rn = 100d / xyz1931.Brightness;

        var u = uv1960.U;
        var v = uv1960.V;

        // r1 and r2 are the adaptation terms of the test source, and r3 and r4 those of the
        // reference, each taken from the u and v of its white point.
        var r1 = (4d - u - 10 * v) / v;
        var r2 = (1.708 * v + 0.404 - 1.481 * u) / v;

        var r3 = (4d - ru - 10 * rv) / rv;
        var r4 = (1.708 * rv + 0.404 - 1.481 * ru) / rv;

        for (var i = 0; i < vzahl; i++)
        {
            var r5 = (4d - x1[i] - 10 * v2[i]) / v2[i];
            var r6 = (1.708 * v2[i] + 0.404 - 1.481 * x1[i]) / v2[i];

            // r7 and r8 are the test sample's u and v after adapting from the test source to the
            // reference.
            var r7 = (10.872 + 0.404 * r5 * (r3 / r1) - 4 * r6 * (r4 / r2)) /
                     (16.518 + 1.481 * r5 * (r3 / r1) - r6 * (r4 / r2));
            var r8 = 5.52 / (16.518 + 1.481 * r5 * (r3 / r1) - r6 * (r4 / r2));

            // w1, wu and wv describe the sample under the reference, and r1_, r9 and r10 describe
            // it under the adapted test source; both are measured from the reference white ru, rv.
            var w_ = rn * v1[i];
            var r_ = ri * rv1[i];
            var w1 = 25 * Math.Pow(r_, 0.3333) - 17;
                
            var wu = 13 * w1 * (rx1[i] - ru);
            var wv = 13 * w1 * (rv2[i] - rv);

            var r1_ = 25 * Math.Pow(w_, 0.3333) - 17;
            var r9 = 13 * r1_ * (r7 - ru);
            var r10 = 13 * r1_ * (r8 - rv);

            var r11 = wu - r9;
            var r12 = wv - r10;
            var du = w1 - r1_;
            // r13 is the Euclidean difference, and Ri = 100 − 4.6 · r13; for example, a difference
            // of 2 gives 90.8.
            var r13 = Math.Sqrt(r11 * r11 + r12 * r12 + du * du);

            _criValues[i] = 100 - 4.6 * r13;
        }
    }

    /// <inheritdoc />
    public int GetRgbColorFromCie(CieXYZ xyz, bool calcZFromXAndY = true)
    {
        return GetRgbColorFromCie(xyz.X, xyz.Y, calcZFromXAndY);
    }

    /// <inheritdoc />
    public int GetRgbColorFromCie(double x, double y, bool calcZFromXAndY = true)
    {
        // When calcZFromXAndY is set, x and y are taken as chromaticities and z = 1 − x − y;
        // otherwise z stays 1.
        var z = 1.0d;
        if (calcZFromXAndY)
        {
            z = 1.0d - x - y;
        }

        var r = 3.2406d * x + -1.5372d * y + -0.4986d * z;
        var g = -0.9689d * x + 1.8758d * y + 0.0415d * z;
        var b = 0.0557d * x + -0.2040d * y + 1.0570d * z;

        if (calcZFromXAndY)
        {
                
            // Divides by the largest of r, g and b so that channel becomes 1 and the ratios are
            // kept; this happens only when z was derived.
            var m = (g > r) ? ((b > g) ? b : g) : ((b > r) ? b : r);
            var s = 1d / m;
            r *= s;
            g *= s;
            b *= s;
        }

        var rf = GetGammaCorrectedCone(r);
        var gf = GetGammaCorrectedCone(g);
        var bf = GetGammaCorrectedCone(b);

        // Clamping to 0..1 keeps the byte casts in the range 0..255; the casts truncate, so 0.5
        // gives 127.
        rf = rf.Clamp(0, 1);
        gf = gf.Clamp(0, 1);
        bf = bf.Clamp(0, 1);

            
        var ri = (byte)(255d * rf);
        var gi = (byte)(255d * gf);
        var bi = (byte)(255d * bf);
        // Packs the value as 0xAARRGGBB with alpha 255; for example, r = 255, g = 127 and b = 0
        // give 0xFFFF7F00, which is negative as an int.
        return unchecked((int)0xff000000 | (ri << 0x10) | (gi << 0x08) | bi);
    }

    /// <summary>
    /// The curve is linear with slope 12.92 up to 0.0031308 and uses power 1/2.4 above that; for
    /// example, 0.5 becomes about 0.735.
    /// </summary>
    private double GetGammaCorrectedCone(double cone)
    {
        if (cone <= 0.0031308)
        {
            return 12.92 * cone;
        }

        return 1.055 * Math.Pow(cone, 1 / 2.4) - 0.055;
    }

    /// <summary>
    /// Builds S0 + M1·S1 + M2·S2, with M1 and M2 derived from the chromaticity that CieFormulas
    /// gives for the cct; length must not exceed the S0, S1 and S2 tables.
    /// </summary>
    private double[] CalculateRefSpectrumForDaylight(int length, double cct)
    {
        var cieX = CieFormulas.GetCieXForCct(cct);
        var cieY = CieFormulas.GetCieYForCct(cieX);
        var m1 = CieFormulas.GetScaleM1(cieX, cieY);
        var m2 = CieFormulas.GetScaleM2(cieX, cieY);

        var sk = new double[length];
        for (var i = 0; i < length; i++)
        {
            sk[i] = CieStandards.S0[i] + m1 * CieStandards.S1[i] + m2 * CieStandards.S2[i];
        }

        sk.Normalize();
        return sk;
    }

    /// <summary>
    /// Returns 14 sums, one per column c1, of spectrums[c2, c1] · tristimulus[c2] over c2. temp is
    /// reused, but every column overwrites it fully.
    /// </summary>
    private double[] SumOfEmission(double[,] spectrums, double[] tristimulus)
    {
        var result = new double[14];
        var temp = new double[tristimulus.Length];

        for (var c1 = 0; c1 < 14; c1++)
        {
            for (var c2 = 0; c2 < tristimulus.Length; c2++)
            {
                temp[c2] = spectrums[c2, c1] * tristimulus[c2];
            }

            result[c1] = temp.Sum();
        }

        return result;
    }

    /// <summary>
    ///     Liefert die CIE-1931-Koordinaten für den ersten 2° Beobachter
    /// </summary>
    private CieXYZ GetCie1931XyzCoordinatesImpl(double[] spectrum, bool normalize = true)
    {
        // Copies the spectrum so that the optional normalising does not touch the caller's array.
        var n = spectrum.Length;
        var temp = new double[n];
        Array.Copy(spectrum, temp, n);

        if (normalize)
        {
            temp.Normalize();
        }

        var x = new double[n];
        var y = new double[n];
        var z = new double[n];

        for (var i = 0; i < n; i++)
        {
            x[i] = temp[i] * CieStandards.X[i];
            y[i] = temp[i] * CieStandards.Y[i];
            z[i] = temp[i] * CieStandards.Z[i];
        }

        double sumx = 0;
        double sumy = 0;
        double sumz = 0;
        for (var i = 0; i < n; i++)
        {
            sumx += x[i];
            sumy += y[i];
            sumz += z[i];
        }

        // Returns chromaticities rather than raw sums, and keeps the Y sum as Brightness; for
        // example, sums of 2, 3 and 5 give 0.2, 0.3, 0.5 and Brightness 3. An all-zero spectrum
        // gives NaN.
        var x1 = sumx / (sumx + sumy + sumz);
        var x2 = sumy / (sumx + sumy + sumz);
        var x3 = 1.0d - x1 - x2;

        return new CieXYZ(x1, x2, x3) { Brightness = sumy };
    }

    /// <summary>
    ///     Berechnet das Referenzspektrum A bzw. D nach der Formel des Plank'schen
    ///     Strahlungsgesetztes P28 im Pocket-Book 2006 für die betreffende Temperatur
    /// </summary>
    private double[] CalculateRefSpectrumForPlanck(double[] lambdas, double c1, double c2, double n, double cct)
    {
        // lambdas must be in metres. Normalising afterwards leaves only the shape, so a constant
        // factor in c1 has no effect.
        var numberOfWl = lambdas.Length;
        var referenceSpec = new double[numberOfWl];

        for (var i = 0; i <= numberOfWl - 1; i++)
        {
            referenceSpec[i] = c1 / (Math.Pow(n, 2) * Math.Pow(lambdas[i], 5) * Math.PI) /
                               (Math.Exp(c2 / (n * lambdas[i] * cct)) - 1);
        }

        referenceSpec.Normalize();
        return referenceSpec;
    }
}
