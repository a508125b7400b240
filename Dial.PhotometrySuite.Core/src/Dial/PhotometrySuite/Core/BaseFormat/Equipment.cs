/*
 * Holds one lamp equipment record in private fields and exposes it only through explicit
 * implementations of three interfaces. IEquipmentMutable reads and writes every field,
 * IEulumdatEquipment reads the count, name, flux, colour and load values, and IEquipmentImmutable
 * reads the designations, lamp type and spectrum. All three views share the same fields, so a
 * change made through the mutable view is seen through the others. Callers must cast to one of the
 * interfaces, because the class has no public properties of its own.
 */
using System.Diagnostics;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Core.Serializable;

namespace Dial.PhotometrySuite.Core.BaseFormat
{
  /// <summary>
  /// The debugger summary is built from the private fields, for example "2 x T5, 5000 lm 56 W".
  /// </summary>
  [DebuggerDisplay("{_count} x {_lampName}, {_luminousFlux} lm {_connectedLoad} W")]
  internal sealed class Equipment : IEquipmentMutable, IEquipmentImmutable, IEulumdatEquipment
  {
    private double _connectedLoad;
    private int _count;
    private int _cri;
    private ElxLampType _lampType;
    private double _luminousFlux;
    /// <summary>
    /// _spectrum stays null after the default and six-argument constructors, and after the
    /// serializable constructor when the source has no spectrum.
    /// </summary>
    private ISpectrumMutable _spectrum;

    /// <summary>
    /// String fields start as empty strings, so a record whose designations were never set reads ""
    /// rather than null, unless null is assigned later.
    /// </summary>
    private string _ballastArticleNumber = string.Empty;
    private string _ballastDesignation = string.Empty;
    private string _cct = string.Empty;
    private string _ilcosDesignation = string.Empty;
    private string _lampName = string.Empty;

    public Equipment()
    {
    }

    /// <summary>
    /// Lamp type keeps its default value, the designations stay empty and the spectrum stays null.
    /// </summary>
    public Equipment(int count, string lampName, double luminousFlux, string cct, int cri, double connectedLoad)
    {
      _count = count;
      _lampName = lampName;
      _luminousFlux = luminousFlux;
      _cct = cct;
      _cri = cri;
      _connectedLoad = connectedLoad;
    }

    public Equipment(IEquipmentImmutable source)
    {
      _cct = source.CCT;
      _cri = source.CRI;
      _count = source.Count;
      _lampType = source.ElxLampType;
      _lampName = source.LampName;
      _luminousFlux = source.LuminousFlux;
      _connectedLoad = source.ConnectedLoad;

      _ilcosDesignation = source.IlcosDesignation;
      _ballastDesignation = source.BallastDesignation;
      _ballastArticleNumber = source.BallastArticleNumber;
      // A new Spectrum object is built from the source's spectrum rather than holding the source's
      // reference.
      _spectrum = new Spectrum(source.Spectrum);
    }

    public Equipment(EquipmentSerializable source)
    {
      _cct = source.CCT;
      _cri = source.CRI;
      _count = source.Count;
      _lampType = source.ElxLampType;
      _lampName = source.LampName;
      _luminousFlux = source.LuminousFlux;
      _connectedLoad = source.ConnectedLoad;

      _ilcosDesignation = source.IlcosDesignation;
      _ballastDesignation = source.BallastDesignation;
      _ballastArticleNumber = source.BallastArticleNumber;
      // A missing spectrum is skipped, so _spectrum stays null instead of being built from null.
      if (source.Spectrum != null)
      {
        _spectrum = new Spectrum(source.Spectrum);
      }
    }

    /// <summary>
    /// Setters store values as given, with no range or null checks.
    /// </summary>
    int IEquipmentMutable.Count { get => _count; set => _count = value; }
    string IEquipmentMutable.LampName { get => _lampName; set => _lampName = value; }
    double IEquipmentMutable.LuminousFlux { get => _luminousFlux; set => _luminousFlux = value; }
    string IEquipmentMutable.CCT { get => _cct; set => _cct = value; }
    int IEquipmentMutable.CRI { get => _cri; set => _cri = value; }
    double IEquipmentMutable.ConnectedLoad { get => _connectedLoad; set => _connectedLoad = value; }
    string IEquipmentMutable.IlcosDesignation { get => _ilcosDesignation; set => _ilcosDesignation = value; }
    string IEquipmentMutable.BallastDesignation { get => _ballastDesignation; set => _ballastDesignation = value; }
    string IEquipmentMutable.BallastArticleNumber { get => _ballastArticleNumber; set => _ballastArticleNumber = value; }
    ElxLampType IEquipmentMutable.ElxLampType { get => _lampType; set => _lampType = value; }
    ISpectrumMutable IEquipmentMutable.Spectrum { get => _spectrum; set => _spectrum = value; }

    int IEulumdatEquipment.Count => _count;

    string IEulumdatEquipment.LampName => _lampName;

    double IEulumdatEquipment.LuminousFlux => _luminousFlux;

    string IEulumdatEquipment.CCT => _cct;

    int IEulumdatEquipment.CRI => _cri;

    double IEulumdatEquipment.ConnectedLoad => _connectedLoad;

    string IEquipmentImmutable.IlcosDesignation => _ilcosDesignation;

    string IEquipmentImmutable.BallastDesignation => _ballastDesignation;

    string IEquipmentImmutable.BallastArticleNumber => _ballastArticleNumber;

    ElxLampType IEquipmentImmutable.ElxLampType => _lampType;

    /// <summary>
    /// The same spectrum object held for the mutable view is returned here, so changes made through
    /// IEquipmentMutable.Spectrum are visible.
    /// </summary>
    ISpectrumImmutable IEquipmentImmutable.Spectrum => _spectrum;
  }
}
