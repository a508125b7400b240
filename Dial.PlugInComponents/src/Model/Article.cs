namespace Dial.PlugInComponents.Model;

/// <summary>
/// A luminaire of the catalogue with everything the search table says about it.
/// </summary>
public class Article : BaseArticle
{
    public string TenderText { get; set; }
    public string UpdateGuid { get; set; }
    public string LightSourceName { get; set; }
    public string EanNumber { get; set; }
    public string IkRating { get; set; }
    public string ApplianceClass { get; set; }
    public string NominalVoltage { get; set; }
    public string EnergyLabelBulbMin { get; set; }
    public string EnergyLabelBulbMax { get; set; }
    public string EnergyLabelLedClass { get; set; }
    public string EnergyLabelSoldWithBulb { get; set; }
    public string FirstDataItemWithLeoSizeInMeter { get; set; }
    public string FirstDataItemWithLeoSizeInMillimeter { get; set; }
    public int Picture { get; set; }
    public int SortNo { get; set; }
    public int NrDataItems { get; set; }
    public double ProductType { get; set; }
    public double NrLamps { get; set; }
    public double NrLeos { get; set; }
    public double Length { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public double Diameter { get; set; }
    public double InstallationLength { get; set; }
    public double InstallationWidth { get; set; }
    public double InstallationDepth { get; set; }
    public double InstallationDiameter { get; set; }
    public double Weight { get; set; }
    public double PendantLength { get; set; }
    public double MaxTiltAngle { get; set; }
    public double TotalFlux { get; set; }
    public double Flux { get; set; }
    public double Power { get; set; }
    public double TemperatureFrom { get; set; }
    public double TemperatureTo { get; set; }
    public bool ControlGearIntegrated { get; set; }
    public bool Tiltable { get; set; }
    public bool UseInNextUpgrade { get; set; }
    public bool UseInNextUpdate { get; set; }
    public bool SpecialLuminaire { get; set; }
    public bool Untested { get; set; }
    public Database Database { get; set; }
    public List<Mounting> MountingTypes { get; set; } = new();
    public List<string> ProductTypeName { get; set; } = new();
    public List<string> Sockets { get; set; } = new();
    public List<string> LumDistType { get; set; } = new();
    public List<string> ControlGear { get; set; } = new();
    public List<string> EmergencyPowerSupply { get; set; } = new();
    public List<string> Voltages { get; set; } = new();
    public List<DcItem> DCMountingPlace { get; set; } = new();
    public List<DcItem> DCMountingType { get; set; } = new();
    public List<DcItem> DCAdjustability { get; set; } = new();
    public List<DcItem> DCShape { get; set; } = new();
    public List<DcItem> DCProtection { get; set; } = new();
    public List<DcItem> DCControlable { get; set; } = new();
    public List<DcItem> DCLightDistribution { get; set; } = new();
    public List<Equipment> Equipments { get; set; } = new();
    public List<Lamp> Lamps { get; set; } = new();
    public List<Region> Regions { get; set; } = new();
    public List<Leo> Leos { get; set; } = new();
    public List<double> Lor { get; set; } = new();
    public List<double> Ugr { get; set; } = new();
    public List<AccessoryCombi> AccessoryCombis { get; set; } = new();
    public List<Accessory> Accessories { get; set; } = new();
    public List<LumSearchAttribute> Application { get; set; } = new();
    public List<LumSearchAttribute> IntegratedSensors { get; set; } = new();
    public List<LumSearchAttribute> ImpressionOfSurface { get; set; } = new();
    public List<LumSearchAttribute> HousingColors { get; set; } = new();
    public List<LumSearchAttribute> LSLabel { get; set; } = new();
    public List<int> LSSketch { get; set; } = new();
    public List<Module> Modules { get; set; } = new();
}
