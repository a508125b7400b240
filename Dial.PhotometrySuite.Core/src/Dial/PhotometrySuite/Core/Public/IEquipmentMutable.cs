/*
 * Writable view of an equipment entry: each member uses new to redeclare an inherited read-only
 * property with a setter, so one object can be edited through this interface.
 */
using Dial.PhotometrySuite.Core.BaseFormat;

namespace Dial.PhotometrySuite.Core.Public;

public interface IEquipmentMutable : IEquipmentImmutable
{
    public new int Count { get; set; }
    public new string LampName { get; set; }
    public new double LuminousFlux { get; set; }
    public new string CCT { get; set; }
    public new int CRI { get; set; }
    public new double ConnectedLoad { get; set; }
    public new string IlcosDesignation { get; set; }
    public new string BallastDesignation { get; set; }
    public new string BallastArticleNumber { get; set; }
    public new ElxLampType ElxLampType { get; set; }
    /// <summary>
    /// Spectrum is narrowed to the mutable spectrum type, so its arrays can be edited through this
    /// view.
    /// </summary>
    public new ISpectrumMutable Spectrum { get; set; }
}
