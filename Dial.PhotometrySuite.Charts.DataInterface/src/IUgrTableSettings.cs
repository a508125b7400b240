/*
 * Settings for the UGR table. They hold a reflection table, texts for walls, ceiling, floor,
 * columns, header, footer and the observer position variation. They also choose the space to
 * height ratio and the UGR standard, and give the text styles for each table part.
 */
using Dial.PhotometrySuite.Analytics.DataInterface;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IUgrTableSettings : ISettings
{
    double      OtherFlux                  { get; set; }
    /// <summary>
    /// A two-dimensional array of reflection values, read by row and column index.
    /// </summary>
    double[,]   Reflections                { get; set; }
    string      TextForWalls               { get; set; }
    string      TextForCeiling             { get; set; }
    string      TextForFloor               { get; set; }
    string      TextForCorrectionSummand   { get; set; }
    string      TextForCrosswiseColumn     { get; set; }
    string      TextForEndwiseColumn       { get; set; }
    string      TextForHeader              { get; set; }
    string      TextForSubHeader           { get; set; }
    string      TextForRoomSizeColumn      { get; set; }
    string      TextForStandardTable       { get; set; }
    string      TextForVariationOfPosition { get; set; }
    string      TextForFooter              { get; set; }
    UgrShr      SpaceToHeightRatio         { get; set; }
    /// <summary>
    /// Chooses between Cie117 and Cie190.
    /// </summary>
    UgrStandard UgrStandard                { get; set; }
    TextStyle   TableHeader                { get; set; }
    TextStyle   ReflectionRowHeader        { get; set; }
    TextStyle   ReflectionValues           { get; set; }
    TextStyle   Default                    { get; set; }
    TextStyle   UgrValuesColumnHeader      { get; set; }
    TextStyle   UgrValuesRowHeader         { get; set; }
    TextStyle   TableFooter                { get; set; }
    TextStyle VariationOfObserverPosition  { get; set; }
    TextStyle StandardTableAndCorrectionSummand { get; set; }
}
