/*
 * Computes a fidelity index Rf and a gamut index Rg for an emission spectrum.
 * DoColourRenditionCalculation builds a reference spectrum for the given CCT. It converts test and
 * reference light reflected by each IesStandards.CES sample to CAM02-UCS J, a, b and turns the
 * colour differences into Rf. It then groups the samples into 16 hue bins by reference hue and
 * takes the ratio of the two bin-average polygon areas as Rg. Results and the coordinate arrays
 * are stored on the instance. DoColourRenditionCalculation must run before the Try methods or the
 * gamut arrays are read.
 */
using System;
using System.Linq;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Calculation
{
  internal class IesSpectralCalculator : ISpectralCalculatorTM30
  {
    private readonly CieCam02 _cieCam02;

    private readonly double[] _emission;
    private readonly double[] _lambdas;
    /// <summary>
    /// Both indices stay 0 until a calculation completes, and keep their previous values when a
    /// call returns early.
    /// </summary>
    private double _fidelityIndex;
    private double _gamutIndex;

    public IesSpectralCalculator(double[] lambdas, double[] emission)
    {
      // The wavelengths are expected in nanometres. They must line up index by index with the
      // emission values and the CieStandards and IesStandards tables, because every loop pairs
      // arrays by position.
      _lambdas = lambdas;
      _emission = emission;
      _cieCam02 = new CieCam02(new ViewingConditions(), new CieXYZ(95.047, 100, 108.883));

      AbsoluteGamutOfTest = new CieCamUcs[16];
      NormalizedGamutOfTest = new Sample[16];
      AbsoluteGamutOfReference = new CieCamUcs[16];
      NormalizedGamutOfReference = new Sample[16];
      RefCoords = new CieCamUcs[IesStandards.Count];
      TestCoords = new CieCamUcs[IesStandards.Count];
    }

    private void DoCalculationForColourVectorsAndShift(int[] hueBins, double[] hueAngles, double[] jabDeltas)
    {
      var anzPerHueBin = new int[16];
      var hueAnglesPerHueBin = new double[16];
      var jabDeltasPerHueBin = new double[16];
      // The bins are accumulated with += below, so they are reset first to let a repeated
      // calculation start from zero.
      Array.Clear(AbsoluteGamutOfReference, 0, AbsoluteGamutOfReference.Length);
      Array.Clear(AbsoluteGamutOfTest, 0, AbsoluteGamutOfTest.Length);

      for (int idx = 0; idx < IesStandards.Count; idx++)
      {
        // Bin numbers run from 1 to 16, so they are shifted to array indices 0 to 15.
        int hueBinIdx = hueBins[idx] - 1;

        ++anzPerHueBin[hueBinIdx];
        hueAnglesPerHueBin[hueBinIdx] += hueAngles[idx];
        jabDeltasPerHueBin[hueBinIdx] += jabDeltas[idx];

        AbsoluteGamutOfReference[hueBinIdx].A += RefCoords[idx].A;
        AbsoluteGamutOfReference[hueBinIdx].B += RefCoords[idx].B;

        AbsoluteGamutOfTest[hueBinIdx].A += TestCoords[idx].A;
        AbsoluteGamutOfTest[hueBinIdx].B += TestCoords[idx].B;
      }

      // Each sum becomes a bin mean. A bin that received no sample is divided 0/0, so its values
      // become NaN.
      for (int hueBinIdx = 0; hueBinIdx < 16; hueBinIdx++)
      {
        hueAnglesPerHueBin[hueBinIdx] /= anzPerHueBin[hueBinIdx];
        hueAnglesPerHueBin[hueBinIdx] = hueAnglesPerHueBin[hueBinIdx].ToRadian();
        jabDeltasPerHueBin[hueBinIdx] /= anzPerHueBin[hueBinIdx];

        // center of mass
        AbsoluteGamutOfReference[hueBinIdx].A /= anzPerHueBin[hueBinIdx];
        AbsoluteGamutOfReference[hueBinIdx].B /= anzPerHueBin[hueBinIdx];

        // center of mass
        AbsoluteGamutOfTest[hueBinIdx].A /= anzPerHueBin[hueBinIdx];
        AbsoluteGamutOfTest[hueBinIdx].B /= anzPerHueBin[hueBinIdx];
      }

      var deltaA = new double[16];
      var deltaB = new double[16];

      for (int hueBinIdx = 0; hueBinIdx < 16; hueBinIdx++)
      {
        double actualA = AbsoluteGamutOfTest[hueBinIdx].A;
        double actualB = AbsoluteGamutOfTest[hueBinIdx].B;
        double refA = AbsoluteGamutOfReference[hueBinIdx].A;
        double refB = AbsoluteGamutOfReference[hueBinIdx].B;
        // The test-minus-reference shift is divided by the reference centre's chroma. With
        // reference (3,4), magnitude 5, and test (4,4), the shift is (0.2, 0).
        double betraegeRef = Math.Sqrt((refA * refA) + (refB * refB));

        deltaA[hueBinIdx] = (actualA - refA) / betraegeRef;
        deltaB[hueBinIdx] = (actualB - refB) / betraegeRef;

        // The reference is placed on the unit circle at the bin's mean hue, and the test point is
        // that point moved by the relative shift.
        var normalizedRef = new Sample(Math.Cos(hueAnglesPerHueBin[hueBinIdx]),
          Math.Sin(hueAnglesPerHueBin[hueBinIdx]));

        NormalizedGamutOfTest[hueBinIdx] = new Sample(normalizedRef.X + deltaA[hueBinIdx],
          normalizedRef.Y + deltaB[hueBinIdx]);
        NormalizedGamutOfReference[hueBinIdx] = normalizedRef;
      }
    }

    /// <summary>
    /// Shoelace formula over the vertices in array order, closing back to the first one. The unit
    /// square (0,0),(1,0),(1,1),(0,1) sums to 2 and gives area 1.
    /// </summary>
    private double GetAreaForPolygon(CieCamUcs[] points)
    {
      double sum = 0;
      int count = points.Length - 1;

      for (int idx = 0; idx < count; idx++)
      {
        double partSum = points[idx].A * points[idx + 1].B;
        partSum -= points[idx + 1].A * points[idx].B;
        sum += partSum;
      }

      double partialSum = points[count].A * points[0].B;
      partialSum -= points[0].A * points[count].B;
      sum += partialSum;

      return Math.Abs(sum) * 0.5;
    }

    /// <summary>
    /// Formula: # Rf = 10 * ln(exp((100-7.54/99*sum) / 10) + 1)
    /// </summary>
    /// <param name="deltas">Allen 99 Delta-Werte</param>
    /// <returns>R_f</returns>
    private double GetFidelityIndexRf(double[] deltas)
    {
      double summe = deltas.Sum();
      // The divisor is 99 whatever the array length. All deltas 0 give about 100.0005, and a mean
      // delta of 1 gives about 92.46. The log-exp form keeps the result above 0 when the mean
      // delta is large.
      double zahl = (100 - (7.54 * (summe / 99)));
      return 10 * Math.Log(Math.Exp(zahl / 10) + 1);
    }

    /// <summary>
    /// Hier deltaE exakt auf Basis JESC berechnet WICHTIG für R_f
    /// </summary>
    private double GetDeltaCieJab(CieCamUcs jab1, CieCamUcs jab2)
    {
      double deltaJ = jab1.J - jab2.J;
      double deltaA = jab1.A - jab2.A;
      double deltaB = jab1.B - jab2.B;
      return Math.Sqrt((deltaJ * deltaJ) + (deltaA * deltaA) + (deltaB * deltaB));
    }

    private int GetHueBinForHueAngle(double angleInDegree)
    {
      if (angleInDegree < 0)
      {
        // Bins are 22.5° wide. A negative Atan2 angle is first shifted by Std.C360Degree.
        // Non-negative angles map directly: 30° gives bin 2 and 359.9° gives bin 16.
        return (int)((angleInDegree + Std.C360Degree) / 22.5) + 1;
      }

      return (int)(angleInDegree / 22.5) + 1;
    }

    private CieCamUcs GetCieJabForSpectrum(double[] spectrum, double[] ces)
    {
      // The factor scales the illuminant so its Y is 100. The white point's X and Z and the
      // sample's XYZ under the reflectance ces all use that same factor.
      double faktor = 100.0 / GetSumOf2FoldedSpectra(spectrum, CieStandards.Y10);

      double x = faktor * GetSumOf2FoldedSpectra(spectrum, CieStandards.X10);
      double z = faktor * GetSumOf2FoldedSpectra(spectrum, CieStandards.Z10);

      double x_Sample = faktor * GetSumOf3FoldedSpectra(spectrum, CieStandards.X10, ces);
      double y_Sample = faktor * GetSumOf3FoldedSpectra(spectrum, CieStandards.Y10, ces);
      double z_Sample = faktor * GetSumOf3FoldedSpectra(spectrum, CieStandards.Z10, ces);

      var wXyz = new CieXYZ(x, 100, z);
      var sampleXyz = new CieXYZ(x_Sample, y_Sample, z_Sample);

      return _cieCam02.GetCam02UcsFromXyz(wXyz, sampleXyz);
    }

    private double[] GetReferenceSpectrum(double[] lambdas, double cct)
    {
      // At 4500 K or below the reference is a Planck radiator, at 5500 K or above it is daylight,
      // and in between the two are blended.
      if (cct <= 4500)
      {
        return CalculateRefSpectrumForPlanck(lambdas, cct);
      }

      if (cct >= 5500)
      {
        return CalculateRefSpectrumForDaylight(lambdas, cct);
      }

      double[] planck = CalculateRefSpectrumForPlanck(lambdas, cct);
      double[] daylight = CalculateRefSpectrumForDaylight(lambdas, cct);

      return CalculateRefSpectrumForPlanckAndDaylight(planck, daylight, cct);
    }

    private double[] CalculateRefSpectrumForDaylight(double[] lambdas, double cct)
    {
      double xVal = CieFormulas.GetCieXForCct(cct);
      double yVal = CieFormulas.GetCieYForCct(xVal);
      double m1 = CieFormulas.GetScaleM1(xVal, yVal);
      double m2 = CieFormulas.GetScaleM2(xVal, yVal);

      int idxMax = lambdas.Length;
      var result = new double[idxMax];

      for (int idx = 0; idx < idxMax; idx++)
      {
        // Daylight is built from the CieStandards S0, S1 and S2 basis weighted by M1 and M2, which
        // are derived from the chromaticity for the CCT. The index runs over lambdas.Length, so
        // the basis tables must be at least that long.
        result[idx] = CieStandards.S0[idx] + (m1 * CieStandards.S1[idx]) + (m2 * CieStandards.S2[idx]);
      }

      result.Normalize();
      return result;
    }

    private double[] CalculateRefSpectrumForPlanck(double[] lambdas, double cct)
    {
      const double c2 = 0.014388; // m*K
      int idxMax = lambdas.Length;
      var result = new double[idxMax];

      for (int idx = 0; idx <= idxMax - 1; idx++)
      {
        // Planck's law with c2 in m·K needs wavelengths in metres, which is why the caller scales
        // them by 1E-9. The constant first factor is left out because the result is normalised.
        double strahlung = Math.Pow(lambdas[idx], -5);
        double faktor = 1 / (Math.Exp(c2 / (lambdas[idx] * cct)) - 1);

        result[idx] = strahlung * faktor;
      }

      result.Normalize();
      return result;
    }

    /// <summary>
    /// Für den Übergang zwischen 4500 und 5500 K.
    /// </summary>
    private double[] CalculateRefSpectrumForPlanckAndDaylight(double[] planck, double[] daylight, double cct)
    {
      // The Planck weight falls linearly from 1 at 4500 K to 0 at 5500 K; 5000 K mixes both halves
      // equally.
      double planckFaktor = (5500 - cct) / 1000;
      int idxMax = planck.Length;
      var spektrum = new double[idxMax];

      for (int idx = 0; idx <= idxMax - 1; idx++)
      {
        spektrum[idx] = (planck[idx] * planckFaktor) + (daylight[idx] * (1 - planckFaktor));
      }

      spektrum.Normalize();
      return spektrum;
    }

    private double GetSumOf2FoldedSpectra(double[] s1, double[] s2)
    {
      double sum = 0;

      // The loop length comes from s1, so s2 (and s3 in the three-way sum) must be at least as
      // long.
      for (int idx = 0; idx < s1.Length; idx++)
      {
        sum += s1[idx] * s2[idx];
      }

      return sum;
    }

    private double GetSumOf3FoldedSpectra(double[] s1, double[] s2, double[] s3)
    {
      double sum = 0;

      for (int idx = 0; idx < s1.Length; idx++)
      {
        sum += s1[idx] * s2[idx] * s3[idx];
      }

      return sum;
    }

    #region ISpectralCalculatorTM30

    public CieCamUcs[] RefCoords { get; }
    public CieCamUcs[] TestCoords { get; }
    public CieCamUcs[] AbsoluteGamutOfTest { get; }
    public CieCamUcs[] AbsoluteGamutOfReference { get; }

    public Sample[] NormalizedGamutOfTest { get; }

    public Sample[] NormalizedGamutOfReference { get; }

    public bool TryGetRfValue(out double rf)
    {
      rf = _fidelityIndex;
      // Always reports success and returns the last stored value, 0 before any calculation.
      return true;
    }

    public bool TryGetRgValue(out double rg)
    {
      rg = _gamutIndex;
      return true;
    }

    public void DoColourRenditionCalculation(double cct)
    {
      // With no emission or no wavelengths, the method returns without touching the stored results
      // or arrays.
      if (_emission.Any() == false || _lambdas.Any() == false)
      {
        return;
      }

      // The wavelengths are copied so that scaling them to metres leaves the stored array
      // unchanged.
      var lambdas = new double[_lambdas.Length];
      var emission = new double[_emission.Length];
      Array.Copy(_emission, emission, emission.Length);
      Array.Copy(_lambdas, lambdas, lambdas.Length);

      lambdas.Scale(1E-9);

      var hueBins = new int[IesStandards.Count];
      var deltas = new double[IesStandards.Count];
      var hueAngles = new double[IesStandards.Count];
      var references = new double[IesStandards.Count];

      double[] referenceSpectrum = GetReferenceSpectrum(lambdas, cct);

      for (int idx = 0; idx < IesStandards.Count; idx++)
      {
        TestCoords[idx] = GetCieJabForSpectrum(_emission, IesStandards.CES[idx]);
        RefCoords[idx] = GetCieJabForSpectrum(referenceSpectrum, IesStandards.CES[idx]);
        deltas[idx] = GetDeltaCieJab(TestCoords[idx], RefCoords[idx]);
        // The hue angle of the reference coordinates, not the test coordinates, decides which bin
        // each sample joins.
        hueAngles[idx] = Math.Atan2(RefCoords[idx].B, RefCoords[idx].A).ToDegree();
        hueBins[idx] = GetHueBinForHueAngle(hueAngles[idx]);
      }

      // Fidelity Index bestimmen
      _fidelityIndex = GetFidelityIndexRf(deltas);

      // indiv Ri bestimmen
      for (int idx = 0; idx < IesStandards.Count; idx++)
      {
        references[idx] = 100.0 - (7.54 * deltas[idx]);
      }

      // This needs TestCoords and RefCoords filled by the loop above, and must finish before the
      // areas are taken from the bin arrays.
      DoCalculationForColourVectorsAndShift(hueBins, hueAngles, deltas);

      double areaTest = GetAreaForPolygon(AbsoluteGamutOfTest);
      double areaRef = GetAreaForPolygon(AbsoluteGamutOfReference);

      // Rg is 100 when the test gamut polygon has the same area as the reference one. It is above
      // 100 for a larger gamut and below 100 for a smaller one.
      _gamutIndex = 100.0 * (areaTest / areaRef);
    }

    #endregion
  }
}
