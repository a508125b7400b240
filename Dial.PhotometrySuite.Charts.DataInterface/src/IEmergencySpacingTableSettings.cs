/*
 * Settings for the emergency spacing table, building on the common table cell sizes. They carry
 * the spacing calculation input, the luminaire mounting heights, a maintenance factor and an
 * escape route flag. They also hold the table's width and colour and the texts and text styles for
 * header, column headers and cells.
 */
using System.Collections.Generic;
using Dial.PhotometrySuite.Analytics.Public;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IEmergencySpacingTableSettings : IDataTableSettings
{
    /// <summary>
    /// Input for the spacing calculation, of a type from the analytics library.
    /// </summary>
    public SpacingTableInputParams SpacingTableInputParams {get;set;}

    /// <summary>
    /// Mounting heights as a list of numbers, of the kind the dimensions calculator measures with
    /// GetLargestBoundingBox.
    /// </summary>
    List<double> LuminaireMountingHeights { get; set; }

    TextStyle HeaderSubHeader { get; set; }

    bool DrawTable { get; set; }

    TextStyle TextStyleTabelle { get; set; }

    TextStyle CollumHeaderTable { get; set; }

    double TableWidth { get; set; }
    DialColorWrapper TableColor { get; set; }
    double MaintenanceFactor { get; set; }
    string TextForHeader { get; set; }
    string TextForMaintenanceFactor { get; set; }
    string TextForEscapeRoutesCenter { get; set; }
    string HeaderMountingHeight { get; set; }
    /// <summary>
    /// Flag for escape routes, alongside its own center text.
    /// </summary>
    bool IsEscapeRoute { get; set; }
}
