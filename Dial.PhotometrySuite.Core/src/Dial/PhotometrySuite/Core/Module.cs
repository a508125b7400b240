/*
 * Builds the library's concrete photometry, light-distribution, equipment, spectral and grid
 * objects and returns them through their interfaces, so callers never construct those types
 * directly. One photometry overload also derives light output ratio, lamp flux and downward flux
 * fraction from the integrated fluxes. The two spot methods hand off to SpotInterpolation. The
 * nested MathToolBox holds metric/imperial and lux/footcandle conversions, tolerance comparisons,
 * angle conversions and small array helpers.
 */
using Dial.PhotometrySuite.Core.BaseFormat;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Core.Serializable;
using Dial.PhotometrySuite.ErrorHandling.Public;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Calculation;

namespace Dial.PhotometrySuite.Core;

public static class Module
{
    public static IPhotometryData CreatePhotometryData(IPhotometryData data) => new PhotometryData(data);

    public static IPhotometryData CreatePhotometryData(LorReturnMode lorReturnMode = LorReturnMode.CalculatedResult) => new PhotometryData(lorReturnMode);

    public static IPhotometryData CreatePhotometryData(ILightEmittingObject lightEmittingObject, LorReturnMode lorReturnMode = LorReturnMode.CalculatedResult)
    {
        var pd = new PhotometryData(lightEmittingObject, lorReturnMode);
        var intFluxes = pd.Calculations.IntegratedFluxes;
        // Light output ratio is the integrated flux of the distribution divided by the emitting
        // object's total flux; 800 integrated over 1000 total gives 0.8.
        pd.ChangeModel.LightOutputRatio = intFluxes.Sum / lightEmittingObject.TotalFlux;
        // Writes to Equipments[0], so the photometry built from the emitting object must expose at
        // least one equipment entry.
        pd.ChangeModel.Equipments[0].LuminousFlux = lightEmittingObject.TotalFlux;
        // Downward fraction is the flux below the horizontal over all flux, e.g. 600 of 800 gives
        // 0.75; a zero Sum makes this double division yield NaN or infinity instead of throwing.
        pd.ChangeModel.DownwardFluxFraction = intFluxes.Below / intFluxes.Sum;
        return pd;
    }

    public static LuminaireSerializable CreateSerializableLuminaire(ILuminaireImmutable luminaire) => new LuminaireSerializable(luminaire);

    public static IPhotometryData CreatePhotometryData(LuminaireSerializable luminaireSerializable, LorReturnMode lorReturnMode = LorReturnMode.CalculatedResult) => new PhotometryData(luminaireSerializable, lorReturnMode);

    public static IDxLightDistribution CreateDxLightDistribution() => new DxLightDistribution();

    public static ILightDistribution CreateLightDistribution(ILightDistribution ld) => new LightDistribution(ld);

    public static ILightDistribution CreateLightDistribution(IMessageHandler msgHandler, double totalFlux, bool isAbsolute, double ldcTypeThreshold = 0.05) => new LightDistribution(msgHandler, totalFlux, isAbsolute, ldcTypeThreshold);

    public static ILightDistribution CreateLightDistribution(IMessageHandler msgHandler, double[] cAngles, double[] gAngles, double[] iValues, LdtSymmetry symmetry, double totalFlux, bool isAbsolute, double ldcTypeThreshold = 0.05)
    => new LightDistribution(msgHandler, cAngles, gAngles, iValues, symmetry, totalFlux, isAbsolute, ldcTypeThreshold);

    /// <summary>
    /// Uses a 100 by 100 emitting area with all four side heights at zero.
    /// </summary>
    public static ILightEmittingObject CreateLightEmittingObject(ILightDistribution ld) => new LightEmittingObject(ld, 100.0, 100.0, 0.0, 0.0, 0.0, 0.0);

    public static ILightEmittingObject CreateLightEmittingObject(ILightDistribution ld, double leoLength, double leoWidth, double leoHeigtC0, double leoHeightC90, double leoHeightC180, double leoHeightC270)
    => new LightEmittingObject(ld, leoLength, leoWidth, leoHeigtC0, leoHeightC90, leoHeightC180, leoHeightC270);

    public static IEulumdatEquipment CreateEquipment(int lampCount, string lampName, double luminousFlux, string cct, int cri, double connectedLoad) => new Equipment(lampCount, lampName, luminousFlux, cct, cri, connectedLoad);

    public static DialRange GetBeamAngleRangeOfSamples(IList<IPhotometryData> samples) => SpotInterpolation.GetBeamAngleRange(samples);

    public static IPhotometryData GetSpotLdForBeamAngle(IList<IPhotometryData> samples, double beamAngle) => SpotInterpolation.CreateSpotLightdistribution(samples, beamAngle);

    public static ISpectralCalculatorCIE15 CreateCie15Calculator(double[] lambdas, double[] emissions) => new CieSpectralCalculator(lambdas, emissions);

    public static ISpectralCalculatorTM30 CreateTm30Calculator(double[] lambdas, double[] emissions) => new IesSpectralCalculator(lambdas, emissions);

    public static IValueTable CreateValueTable(double[] values, double[] rowHeader, double[] columnHeader) => new ValueTable(values, rowHeader, columnHeader);

    public static ICalculationGrid CreateCalculationGrid(double xLength, double yLength, int xCount, int yCount) => new CalculationGrid(xLength, yLength, xCount, yCount);
    
    public static class MathToolBox
    {
        private const double Meter2Feet = 3.28084;
        private const double Lux2Foodcandle = 0.092903;

        public const double PI = Math.PI;
        public const double TwoPI = 2 * Math.PI;
        public const double HalfPI = Math.PI / 2;

        public const double ParamEpsilon = 1E-5;

        public static double MeterToFeet(double meter) => meter * Meter2Feet;

        public static double FeetToMeter(double feet) => feet / Meter2Feet;

        public static double MillimeterToFeet(double millimeter) => (millimeter / 1000.0) * Meter2Feet;

        public static double FeetToMillimeter(double feet) => (feet / Meter2Feet) * 1000.0;

        public static double LuxToFootcandle(double lx) => lx * Lux2Foodcandle;

        public static double FootcandleToLux(double fc) => fc / Lux2Foodcandle;

        /// <summary>
        /// Returns the common step between consecutive values, or 0 when the steps differ; a step
        /// equal to Std.C180Degree is tolerated after the first. [0,15,30,45] gives 15 and
        /// [0,15,40] gives 0. With fewer than two values the loop never runs and the result is 0.
        /// Steps are compared with exact equality.
        /// </summary>
        public static double GetEquidistance(double[] values)
        {
            var lastDif = 0.0;
            for (int i = 1; i < values.Length; i++)
            {
                var dif = values[i] - values[i - 1];
                if (i == 1)
                {
                    lastDif = dif;
                }
                else if (!lastDif.Equals(dif) && !dif.Equals(Std.C180Degree))
                {
                    return 0;
                }
            }
            return lastDif;
        }

        /// <summary>
        /// Linear scan for the first element not below value, with no sort order assumed; value 20
        /// in [0,15,30] gives index 2, and if every element is smaller the result is false with
        /// index -1.
        /// </summary>
        public static bool TryFindIndex(double value, double[] values, out int index)
        {
            index = -1;
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] >= value) { index = i; break; }
            }
            return index != -1;
        }

        public static float Clamp(float value, float min = 0, float max = 1) => value < min ? min : value > max ? max : value;

        /// <summary>
        /// Straight-line interpolation through (x1,y1) and (x2,y2); x=5 between (0,0) and (10,10)
        /// gives 5. Equal x1 and x2 divide by zero.
        /// </summary>
        public static double Lerp(double x, double y1, double y2, double x1, double x2) => y1 + ((y2 - y1) / (x2 - x1)) * (x - x1);

        /// <summary>
        /// Puts the two bounds in order, then walks down from the upper bound to the last index
        /// whose value is not above value, stopping at the lower bound. For [0,10,20,30], value 15
        /// and bounds 0..3 it steps 3, 2, 1 and returns 1.
        /// </summary>
        public static int SearchIdx(double[] values, double value, int idxBelow, int idxAbove)
        {
            if (idxAbove < idxBelow)
            {
                var t = idxAbove;

                idxAbove = idxBelow;
                idxBelow = t;
            }
            while (idxAbove > idxBelow && values[idxAbove] > value) idxAbove--;
            return idxAbove;
        }

        public static bool ApproxEquals(double a, double b, double tolerance) => Math.Abs(a - b) <= tolerance;

        /// <summary>
        /// Same inclusive test as above but with a fixed, very small tolerance.
        /// </summary>
        public static bool ApproxEquals(double a, double b) => Math.Abs(a - b) <= 1.1102230246251565E-14;

        public static bool ApproxZero(double a) => Math.Abs(a) <= 1.1102230246251565E-14;

        public static bool ApproxZero(double a, double tolerance) => Math.Abs(a) <= tolerance;

        public static double RadianToDegree(double rad) => rad * 180.0 / PI;

        public static double DegreeToRadian(double deg) => deg * PI / 180.0;
    }
}
