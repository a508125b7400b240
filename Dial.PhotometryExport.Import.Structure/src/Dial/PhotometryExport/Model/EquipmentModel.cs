namespace Dial.PhotometryExport.Model;

/// <summary>
/// One lamp set of a photometry file: the lamp and the equipment it sits in.
/// </summary>
public class EquipmentModel
{
    public string ColorTemperature { get; set; }

    public int ColorRenderingIndex { get; set; }

    public string LampName { get; set; }

    /// <summary>Luminous flux in lm.</summary>
    public double LampFlux { get; set; }

    /// <summary>Lamp power in W.</summary>
    public double LampPower { get; set; }

    public int LampType { get; set; }

    public int NumberOfLightSources { get; set; }

    public string IlcosDesignation { get; set; }

    /// <summary>Power of the equipment with its lamps in W.</summary>
    public double TotalSystemPower { get; set; }

    public EquipmentModel Clone()
    {
        return (EquipmentModel)MemberwiseClone();
    }
}
