/*
 * Settings that every chart shares: frame, coordinate system, font and colours, font sizes,
 * rendering unit, legend, layer order, canvas size and scaling.
 */
using System.Collections.Generic;
using Dial.PhotometrySuite.Core.DataInterface;
using Dial.PhotometrySuite.Gfx.Interface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface ISettings
{
    bool             DrawFrame        { get; set; }
    double           FrameWidth       { get; set; }
    DialColorWrapper FrameColor       { get; set; }
    DialColorWrapper FrameFillColor   { get; set; }
    double           CoordSysWidth    { get; set; }
    DialColorWrapper CoordSysColor    { get; set; }
    string           FontName         { get; set; }
    DialColorWrapper FontColor        { get; set; }

    /// <summary>
    /// Three font sizes in points, for normal, small and huge text.
    /// </summary>
    double FontSizeNormalInPt { get; set; }
    double FontSizeSmallInPt { get; set; }
    double FontSizeHugeInPt { get; set; }

    RenderingUnit Unit       { get; set; }
    bool          ShowLegend { get; set; }

    bool                IgnoreFrameDistance                { get; set; }
    /// <summary>
    /// LayerType values in order, naming layers such as coordinate system, labels, data, frame and
    /// legend.
    /// </summary>
    IList<LayerType>    Layerorder                         { get; set; }
    /// <summary>
    /// Canvas width and height, held as a CanvasSize value.
    /// </summary>
    CanvasSize          Dimensions                         { get; set; }
    /// <summary>
    /// Flag for automatic scaling of font size and line thickness, next to a separate ScaleFactor.
    /// </summary>
    bool                DoAutoscaleFontSizeAndLineThickness  {get;set;}
    double              ScaleFactor                        {get;set;}
}
