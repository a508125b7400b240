/*
 * Exposes message texts from Defaults as static properties, one per chart-rendering failure or
 * data check, so chart code reads them through one class. Each property is expression-bodied, so
 * it reads Defaults again on every access.
 */
using Dial.PhotometrySuite.Charts.DataImpl;

namespace Dial.PhotometrySuite.Charts;

internal static class ExceptionAndMessageStrings
{
    public static string LampFluxIsZeroString => Defaults.LampFluxIsZero;

    /// <summary>
    /// LightDistributionDataTableChart uses this text both for the error message in IsAvailable and
    /// for the LuminaireFluxIsZeroException in ValidateAndThrow.
    /// </summary>
    public static string LuminaireFluxIsZeroString => Defaults.LuminaireFluxIsZero;

    public static string SymmetryIsMissingString => Defaults.SymmetryIsMissing;

    public static string LightDistributionIsIndirectOnlyString => Defaults.LightDistributionIsIndirectOnly;

    public static string PolarLdcChartRenderIssueString => Defaults.PolarLdcChartRenderIssue;
    
    public static string CartesianLdcChartRenderIssueString => Defaults.CartesianLdcChartRenderIssue;

    public static string LuminanceChartRenderIssueString => Defaults.LuminanceChartRenderIssue;

    public static string UgrTableChartRenderIssueString => Defaults.UgrTableChartRenderIssue;

    public static string ConeChartRenderIssueString => Defaults.ConeChartRenderIssue;

    public static string IsoluxChartRenderIssueString => Defaults.IsoluxChartRenderIssue;

    public static string AtLeastOneBeamAngle180OrAbove => Defaults.AtLeastOneBeamAngle180OrAbove;
}
