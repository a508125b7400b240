/*
 * Plain mutable copy of an equipment entry, with a parameterless constructor and settable
 * properties so serializers can create and fill it. The copy constructor reads every field from
 * the immutable source. It also wraps the spectrum in its own serializable form.
 */
using Dial.PhotometrySuite.Core.Public;

namespace Dial.PhotometrySuite.Core.Serializable;

public sealed class EquipmentSerializable
{
    public EquipmentSerializable() { }

    public EquipmentSerializable(IEquipmentImmutable source)
    {
        CCT = source.CCT;
        CRI = source.CRI;
        Count = source.Count;
        ElxLampType = source.ElxLampType;
        LampName = source.LampName;
        LuminousFlux = source.LuminousFlux;
        ConnectedLoad = source.ConnectedLoad;
        IlcosDesignation = source.IlcosDesignation;
        BallastDesignation = source.BallastDesignation;
        BallastArticleNumber = source.BallastArticleNumber;
        // A missing spectrum stays null here rather than being wrapped.
        if (source.Spectrum != null)
        {
            Spectrum = new(source.Spectrum);
        }
    }

    public string BallastArticleNumber { get; set; }

    public string BallastDesignation { get; set; }

    public string CCT { get; set; }

    public double ConnectedLoad { get; set; }

    public int Count { get; set; }

    public int CRI { get; set; }

    public string IlcosDesignation { get; set; }

    public string LampName { get; set; }

    public BaseFormat.ElxLampType ElxLampType { get; set; }

    public double LuminousFlux { get; set; }

    public SpectrumSerializable Spectrum { get; set; }
}
