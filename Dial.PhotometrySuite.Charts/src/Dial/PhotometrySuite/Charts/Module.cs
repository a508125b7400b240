/*
 * Gathers the chart package's public construction points: each static method creates one chart,
 * settings, result or helper object and returns it typed as a public interface, so callers never
 * name the implementation classes. The usual order is to build a settings object through
 * ChartSettings, fill it in, then pass it, usually with the photometry data, to the matching
 * Charts factory. No method here holds state or checks its arguments; every argument goes straight
 * to the implementation's constructor, so any validation happens there.
 */
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Charts.DataImpl;
using Dial.PhotometrySuite.Charts.DataImpl.GlareRatingChart;
using Dial.PhotometrySuite.Charts.DataInterface;
using Dial.PhotometrySuite.Charts.DataInterface.GlareRatingChart;
using Dial.PhotometrySuite.Charts.GlareRatingChart;
using Dial.PhotometrySuite.Charts.Public;
using Dial.PhotometrySuite.Charts.Utilization;
using Dial.PhotometrySuite.Core.MathFunctions;
using Dial.PhotometrySuite.Core.Public;
using System.Collections.Generic;

namespace Dial.PhotometrySuite.Charts
{
    /// <summary>
    /// Static holder only; its nested classes split the factories into chart objects, settings and
    /// result objects, and a test helper.
    /// </summary>
    public static class Module
    {
        /// <summary>
        /// Each factory constructs a new chart on every call; the implementations come from several
        /// sub-namespaces such as LightDistributionChart, Spectral_CIE, Spectral_IESNA_ANSI,
        /// Tregenza and Isolux.
        /// </summary>
        public static class Charts
        {
            /// <summary>
            /// The only chart factory that needs a room and a utilization grid result in addition
            /// to photometry data and settings.
            /// </summary>
            public static IViewChart CreateViewChart(IRoom room, IUtilizationGridResult result, IPhotometryData data, IViewSettings settings)
            {
                return new ViewChart(room, result, data, settings);
            }

            public static IPolarLdcChart CreatePolarLdcChart(IPhotometryData data, IPolarLdcSettings settings)
            {
                return new LightDistributionChart.PolarLdcChart(data, settings);
            }
            public static ICartesianLdcChart CreateCartesianLdcChart(IPhotometryData data, ICartesianLdcSettings settings)
            {
                return new LightDistributionChart.CartesianLdcChart(data, settings);
            }

            public static ILuminanceChart CreateLuminanceChart(IPhotometryData data, ILuminanceChartSettings settings)
            {
                return new LuminanceChart(data, settings);
            }

            public static IConeChart CreateConeChart(IPhotometryData data, IConeChartSettings settings)
            {
                return new ConeChart(data, settings);
            }

            public static IUgrTableChart CreateUgrTableChart(IPhotometryData data, IUgrTableSettings settings)
            {
                return new UgrTableChart(data, settings);
            }

            /// <summary>
            /// Same signature and return interface as CreateUgrTableChart but builds
            /// UgrTableChartV2, so the caller picks the implementation by choosing the method; both
            /// accept the same IUgrTableSettings, for example one from CreateForUgrTableChart.
            /// </summary>
            public static IUgrTableChart CreateUgrTableChartV2(IPhotometryData data, IUgrTableSettings settings)
            {
                return new UgrTableChartV2(data, settings);
            }

            public static ILightDistributionDataTableChart CreateLightDistributionDataTableChart(IPhotometryData data, ILightDistributionDataTableSettings settings)
            {
                return new LightDistributionDataTableChart(data, settings);
            }

            public static ISpectrumChart CreateSpectrumChart(IPhotometryData data, ISpectrumChartSettings settings)
            {
                return new Spectral_CIE.SpectrumChart(data, settings);
            }

            /// <summary>
            /// A separate list of CieXYZ coordinates is passed alongside the photometry data; the
            /// settings type is shared by all three CIE chromaticity chart factories.
            /// </summary>
            public static ICieXyzChart CreateCieXyzChart(IPhotometryData data, IList<CieXYZ> coordinates, ICieChromaticityChartSettings settings)
            {
                return new Spectral_CIE.CieXyzChart(data, coordinates, settings);
            }

            /// <summary>
            /// Takes CieUvUcs coordinates instead of CieXYZ and uses the same chromaticity settings
            /// type as the other CIE chart factories.
            /// </summary>
            public static ICieUcs1960Chart CreateCieUcs1960Chart(IPhotometryData data, IList<CieUvUcs> coordinates, ICieChromaticityChartSettings settings)
            {
                return new Spectral_CIE.CieUcs1960Chart(data, coordinates, settings);
            }

            /// <summary>
            /// Builds the 1976 chart from CieUvUcs coordinates but returns it typed as
            /// ICieUcs1960Chart, so callers hold both UCS charts through one interface and tell
            /// them apart only by which factory they called.
            /// </summary>
            public static ICieUcs1960Chart CreateCieUcsLuv1976Chart(IPhotometryData data, IList<CieUvUcs> coordinates, ICieChromaticityChartSettings settings)
            {
                return new Spectral_CIE.CieUcsluv1976Chart(data, coordinates, settings);
            }

            /// <summary>
            /// The rf and rg values arrive as plain doubles next to the data rather than through
            /// the settings; their range is not checked here.
            /// </summary>
            public static IRfRgChart CreateRfRgChart(IPhotometryData data, IRfRgChartSettings settings, double rf, double rg)
            {
                return new Spectral_IESNA_ANSI.RfRgChart(data, settings, rf, rg);
            }

            public static IColourVectorChart CreateColourVectorChart(IPhotometryData data, IColourVectorChartSettings settings)
            {
                return new Spectral_IESNA_ANSI.ColourVectorChart(data, settings);
            }

            /// <summary>
            /// Needs no photometry data; the chart's input values come only through the settings
            /// built by CreateForHemisphericalTransmissionChart.
            /// </summary>
            public static IHemisphericalTransmissionChart CreateHemisphericalTransmissionChart(IHemisphericalTransmissionChartSettings settings)
            {
                return new Tregenza.HemisphericalTransmissionChart(settings);
            }

            /// <summary>
            /// Uses the same CieXYZ coordinate list type as CreateCieXyzChart, but its own settings
            /// type from CreateForAnsiBinningChart.
            /// </summary>
            public static IAnsiBinningChart CreateAnsiBinningChart(IPhotometryData data, IList<CieXYZ> coordinates, IAnsiBinningChartSettings settings)
            {
                return new Spectral_IESNA_ANSI.AnsiBinningChart(data, coordinates, settings);
            }

            /// <summary>
            /// Settings can come from CreateIsoluxChartSettings or from
            /// CreateIsoluxChartSettingsWithPhotometry, which receives photometry data itself.
            /// </summary>
            public static IIsoluxChart CreateIsoluxChart(IPhotometryData data, IIsoluxChartSettings settings)
            {
                return new Isolux.IsoluxChart(data, settings);
            }

            /// <summary>
            /// Glare rating charts take no photometry data; observer, target size and rotations all
            /// come in through the settings built by CreateGlareRatingPointChartSettings.
            /// </summary>
            public static IGlareRatingPointChart CreateGlareRatingPointChart(IGlareRatingPointChartSettings settings)
            {
                return new GlareRatingPointChart(settings);
            }

            public static IGlareRatingGridChart CreateGlareRatingGridChart(IGlareRatingGridChartSettings settings)
            {
                return new GlareRatingGridChart(settings);
            }

            /// <summary>
            /// Settings come from CreateEmergencySpacingTableSettings, which takes no arguments.
            /// </summary>
            public static IEmergencySpacingTable CreateEmergencySpacingTable(IPhotometryData data, IEmergencySpacingTableSettings settings)
            {
                return new EmergencySpacingTable(data, settings);
            }
        }

        /// <summary>
        /// Most chart kinds have a parameterless factory for a default settings object, and five
        /// also have an overload taking an existing settings instance of the same interface; this
        /// class also builds glare rating observer and result objects, which are not settings.
        /// </summary>
        public static class ChartSettings
        {
            public static IViewSettings CreateForViewChart()
            {
                return new ViewSettings();
            }

            public static IPolarLdcSettings CreateForPolarLdc()
            {
                return new PolarLdcSettings();
            }

            /// <summary>
            /// Builds a new settings object from an existing one s; what is taken over from s is up
            /// to the PolarLdcSettings constructor, and the same pattern holds for the cartesian,
            /// cone, luminance and UGR overloads.
            /// </summary>
            public static IPolarLdcSettings CreateForPolarLdc(IPolarLdcSettings s)
            {
                return new PolarLdcSettings(s);
            }

            public static ICartesianLdcSettings CreateForCartesianLdc()
            {
                return new CartesianLdcSettings();
            }

            public static ICartesianLdcSettings CreateForCartesianLdc(ICartesianLdcSettings s)
            {
                return new CartesianLdcSettings(s);
            }

            public static IConeChartSettings CreateForConeChart()
            {
                return new ConeChartSettings();
            }

            public static IConeChartSettings CreateForConeChart(IConeChartSettings s)
            {
                return new ConeChartSettings(s);
            }

            public static ILuminanceChartSettings CreateForLuminanceChart()
            {
                return new LuminanceChartSettings();
            }

            public static ILuminanceChartSettings CreateForLuminanceChart(ILuminanceChartSettings s)
            {
                return new LuminanceChartSettings(s);
            }

            public static IUgrTableSettings CreateForUgrTableChart()
            {
                return new UgrTableSettings();
            }

            public static ILightDistributionDataTableSettings CreateForDataTableChart()
            {
                return new LightDistributionDataTableSettings();
            }

            public static IUgrTableSettings CreateForUgrTableChart(IUgrTableSettings s)
            {
                return new UgrTableSettings(s);
            }

            public static ISpectrumChartSettings CreateForSpectrumChart()
            {
                return new SpectrumChartSettings();
            }

            /// <summary>
            /// Alternative to the default spectrum settings in which the two axis texts and whether
            /// the curve is filled are given at construction.
            /// </summary>
            public static ISpectrumChartSettings CreateForSpectrumChart(string textForAbcissa, string textForMajorAxis, bool fillCurve)
            {
                return new SpectrumChartSettings(textForAbcissa, textForMajorAxis, fillCurve);
            }

            public static IAnsiBinningChartSettings CreateForAnsiBinningChart()
            {
                return new AnsiBinningChartSettings();
            }

            public static ICieChromaticityChartSettings CreateForCieChromaticityChart()
            {
                return new CieChromaticityChartSettings();
            }

            public static IRfRgChartSettings CreateForRfRgChart()
            {
                return new RfRgChartSettings();
            }

            public static IColourVectorChartSettings CreateForColourShiftChart()
            {
                return new ColourVectorChartSettings();
            }

            /// <summary>
            /// There is no parameterless variant: the values array is required, and
            /// drawInterpolated is false when omitted.
            /// </summary>
            public static IHemisphericalTransmissionChartSettings CreateForHemisphericalTransmissionChart(double[] values, bool drawInterpolated = false)
            {
                return new HemisphericalTransmissionChartSettings(values, drawInterpolated);
            }

            public static IIsoluxChartSettings CreateIsoluxChartSettings()
            {
                return new IsoluxChartSettings();
            }

            /// <summary>
            /// Variant of CreateIsoluxChartSettings that hands the photometry data to the settings
            /// at construction; CreateIsoluxChart still receives the data separately.
            /// </summary>
            public static IIsoluxChartSettings CreateIsoluxChartSettingsWithPhotometry(IPhotometryData data)
            {
                return new IsoluxChartSettings(data);
            }

            public static IEmergencySpacingTableSettings CreateEmergencySpacingTableSettings()
            {
                return new EmergencySpacingTableSettings();
            }

            /// <summary>
            /// Wraps already computed glare rating values and their directions, together with
            /// maxValueIndex, into a result object; nothing is calculated in this factory.
            /// </summary>
            public static IGlareRatingCalcResult CreateGlareRatingCalcResult(IEnumerable<double> glareRatingValues, IEnumerable<double> directions, int maxValueIndex)
            {
                return new GlareRatingCalcResult(glareRatingValues, directions, maxValueIndex);
            }

            public static IGlareRatingObserverData CreateGlareRatingObserverData()
            {
                return new GlareRatingObserverData();
            }

            /// <summary>
            /// Point settings need one observer, such as one from CreateGlareRatingObserverData,
            /// plus a target size and two rotation values that are passed through unchanged.
            /// </summary>
            public static IGlareRatingPointChartSettings CreateGlareRatingPointChartSettings(IGlareRatingObserverData observer, int targetSize, double refCoordSysZRotation, double buildingRotation)
            {
                return new GlareRatingPointChartSettings(observer, targetSize, refCoordSysZRotation, buildingRotation);
            }

            /// <summary>
            /// Grid settings take a list of observers and the grid layout: point counts and
            /// spacings along X and Y, per-axis adjust flags and a rotation, followed by the same
            /// target size and rotation arguments as the point settings.
            /// </summary>
            public static IGlareRatingGridChartSettings CreateGlareRatingGridChartSettings(IList<IGlareRatingObserverData> observers, int pointCountX, int pointCountY, double pointDistanceX, double pointDistanceY, bool adjustOnX, bool adjustOnY, double rotationRad, int targetSize,
                double refCoordSysZRotation, double buildingRotation)
            {
                return new GlareRatingGridChartSettings(observers, pointCountX, pointCountY, pointDistanceX, pointDistanceY, adjustOnX, adjustOnY, rotationRad, targetSize, refCoordSysZRotation, buildingRotation);
            }
        }

        /* used for unit tests */
        public static class InterfacesForTests
        {

            /// <summary>
            /// Exposes the isolux MarchingSquares implementation through IMarchingSquares, built on
            /// a given calculation grid, so its interpolation and contour helpers can be called
            /// directly.
            /// </summary>
            public static IMarchingSquares CreateMarchingSquares(ICalculationGrid grid)
            {
                return new Isolux.MarchingSquares(grid);
            }
        }

    }
}
