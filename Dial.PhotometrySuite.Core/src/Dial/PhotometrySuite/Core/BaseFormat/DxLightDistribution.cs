/*
 * Holds a light distribution as C angles, gamma angles and a flat intensity table with one run of
 * GAngles.Length values per C plane. ExtendITableIfRotationally expands a single-plane table into
 * a full set of planes.
 */
using System;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.ErrorHandling.Public;

namespace Dial.PhotometrySuite.Core.BaseFormat
{
  internal class DxLightDistribution : IDxLightDistribution
  {
    public DxLightDistribution()
    {
      MsgHandler = ErrorHandling.Module.CreateMessageHandler();
    }

    public double LdcTypeThreshold { get; set; }

    public double TotalFlux { get; set; }

    public double[] CAngles { get; set; }

    public double[] GAngles { get; set; }

    public double[] IValues { get; set; }

    /// <summary>
    /// Both increments are recomputed from the current angle arrays on every read.
    /// </summary>
    public double CIncrement => Module.MathToolBox.GetEquidistance(CAngles);

    public double GIncrement => Module.MathToolBox.GetEquidistance(GAngles);

    public LdtSymmetry LdtSymmetry { get; set; }

    public bool IsAbsolutePhotometry { get; set; }

    public IMessageHandler MsgHandler { get; }

    public void ExtendITableIfRotationally()
    {
      // Only a table with exactly one C plane is expanded; any other table is left as is.
      if (CAngles.Length != 1)
      {
        return;
      }

      int anzG = GAngles.Length;

      var newC = new double[24];
      var newI = new double[24 * anzG];

      for (int idx = 0; idx < 24; idx++)
      {
        newC[idx] = idx * 15.0;
        // The single plane is copied into each of 24 planes at 15° steps: 19 gamma angles give 24
        // C angles and 456 intensities.
        Array.Copy(IValues, 0, newI, idx * anzG, anzG);
      }

      CAngles = newC;
      IValues = newI;
    }
  }
}
