/*
 * Adds a cross line, with its width and colour, and a gamma step size to the polar light
 * distribution chart.
 */
using Dial.PhotometrySuite.Core.DataInterface;

namespace Dial.PhotometrySuite.Charts.DataInterface;

public interface IPolarLdcSettings : ILdcSettings
{
    bool               ShowCrossLine   {get;set;}
    double             CrossLineWidth  {get;set;}
    DialColorWrapper     CrossLineColor  {get;set;}
    double             GammaStepSize   {get;set;}
}
