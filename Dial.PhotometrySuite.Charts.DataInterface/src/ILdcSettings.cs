using System.Collections.Generic;
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface ILdcSettings : ISettings, IPhotometryBased
{
    /// <summary>
    /// OtherFlux presumably replaces the luminaire flux when the curves are scaled.
    /// </summary>
    double OtherFlux { get; set; }
    LdcType                    LdcType         { get; set; }
    bool                       ShowPlaneIMax   {get;set;}
    bool                       ShowValueUnit   {get;set;}
    bool                       ShowEfficiency  {get;set;}
    bool                       ShowEfficacy    {get;set;}
    bool                       ShowPlanesLegend {get;set;}
    bool                       ShowAngles      {get;set;}
    bool                       ShowIntensities {get;set;}
    bool                       ShowIntensitiesInBold { get; set; }
    /// <summary>
    /// OtherIMaxForScale presumably fixes the intensity scale so that several charts can share it.
    /// </summary>
    double                     OtherIMaxForScale { get;set;}
    List<PathSettings>         PlaneConfiguration {get;set;}

    // set to true if you want a LDC with axis description and scale and all default stuff
    // but without any curves for planes.
    bool DoCreateEmptyChartWhenLuminaireFluxIsZero { get; set; }
}
