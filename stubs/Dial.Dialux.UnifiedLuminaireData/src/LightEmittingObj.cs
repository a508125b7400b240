// Stands in for the light-emitting object (LEO) of the host's luminaire-data library; its photometry file (LDT/IES) is read with Dial.PhotometrySuite.Import and written with Dial.PhotometrySuite.Export.
using System.Text;
using Dial.PhotometrySuite.Core.Public;
using Newtonsoft.Json;

namespace Dial.Dialux.UnifiedLuminaireData;

public interface ILightEmittingObj
{
}

public interface ILightEmittingObj3 : ILightEmittingObj
{
    Dimension3D Size { get; }

    int Shape2D { get; set; }

    PhotometricObject PhotometricObj { get; }

    double HeightC0 { get; set; }

    double HeightC90 { get; set; }

    double HeightC180 { get; set; }

    double HeightC270 { get; set; }

    ILampData get_LampData(int index);
}

public interface LightEmittingObj : ILightEmittingObj3
{
    void LoadFile(string fileName);

    void LoadFromSafearray(ref object content);

    /// <summary>
    /// Format 1 is an EULUMDAT (.ldt) file.
    /// </summary>
    byte[] SaveAsSafearray(int format);
}

public interface ILightEmittingObjDisp8
{
    string Name { get; set; }

    int ID { get; set; }

    int Shape2D { get; set; }

    /// <summary>
    /// Size, position and rotation: X, Y and Z as an object[] of doubles.
    /// </summary>
    object Size { get; set; }

    object Position { get; set; }

    object Rotation { get; set; }

    int NrLampData { get; }

    object[] LampData { get; }

    void AddLampData(object lampData);

    void RemoveLampData(int index);
}

[JsonObject(MemberSerialization.OptIn)]
public class LightEmittingObjClass : LightEmittingObj, ILightEmittingObjDisp8
{
    private const int LdtFormat = 1;

    [JsonProperty("Position")]
    private Dimension3D _position = new();

    [JsonProperty("Rotation")]
    private Dimension3D _rotation = new();

    [JsonProperty("LampData")]
    private List<LampDataClass> _lampData = new();

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public int ID { get; set; }

    [JsonProperty]
    public int Shape2D { get; set; }

    [JsonProperty]
    public Dimension3D Size { get; private set; } = new();

    [JsonProperty]
    public double HeightC0 { get; set; }

    [JsonProperty]
    public double HeightC90 { get; set; }

    [JsonProperty]
    public double HeightC180 { get; set; }

    [JsonProperty]
    public double HeightC270 { get; set; }

    public PhotometricObject PhotometricObj { get; private set; } = new();

    /// <summary>
    /// The parsed photometry file; null until one is loaded.
    /// </summary>
    internal IPhotometryData Photometry { get; private set; }

    /// <summary>
    /// A saved LEO keeps its photometry as the LDT that SaveAsSafearray writes.
    /// </summary>
    [JsonProperty("Photometry", NullValueHandling = NullValueHandling.Ignore)]
    private byte[] PhotometryFile
    {
        get => Photometry == null ? null : SaveAsSafearray(LdtFormat);
        set => LoadPhotometry(value);
    }

    public int NrLampData => _lampData.Count;

    object ILightEmittingObjDisp8.Size
    {
        get => (object[])Size;
        set => Size.SetFrom(value);
    }

    object ILightEmittingObjDisp8.Position
    {
        get => (object[])_position;
        set => _position.SetFrom(value);
    }

    object ILightEmittingObjDisp8.Rotation
    {
        get => (object[])_rotation;
        set => _rotation.SetFrom(value);
    }

    object[] ILightEmittingObjDisp8.LampData => _lampData.ToArray<object>();

    public ILampData get_LampData(int index) => _lampData[index];

    public void AddLampData(object lampData) => _lampData.Add((LampDataClass)lampData);

    public void RemoveLampData(int index) => _lampData.RemoveAt(index);

    public void LoadFile(string fileName) => LoadFromSafearray(System.IO.File.ReadAllBytes(fileName));

    public void LoadFromSafearray(ref object content) => LoadFromSafearray((byte[])content);

    /// <summary>
    /// Takes the photometry and the luminous area of the file: size in metres (an area of width 0
    /// is round, its length the diameter) and the heights C0 to C270.
    /// </summary>
    public void LoadFromSafearray(byte[] content)
    {
        LoadPhotometry(content);
        var length = Photometry.LeoLength / 1000;
        var width = Photometry.LeoWidth / 1000;
        Shape2D = width == 0 ? geometricObject2dShape.Round : (int)UnifiedLuminaireData.Shape2D.RECTANGLE;
        Size.m_X = length;
        Size.m_Y = width == 0 ? length : width;
        Size.m_Z = 0;
        HeightC0 = Photometry.LeoHeightC0 / 1000;
        HeightC90 = Photometry.LeoHeightC90 / 1000;
        HeightC180 = Photometry.LeoHeightC180 / 1000;
        HeightC270 = Photometry.LeoHeightC270 / 1000;
    }

    /// <summary>
    /// Writes the photometric object, changed or not, back into the photometry and exports it.
    /// </summary>
    public byte[] SaveAsSafearray(int format)
    {
        if (format != LdtFormat)
            throw new NotSupportedException($"Photometry format {format} is not supported; 1 (LDT) is.");
        if (Photometry == null)
            throw new InvalidOperationException("The light-emitting object holds no photometry.");

        var gCount = PhotometricObj.NrGAngles;
        Array.Copy(PhotometricObj.CPlane, Photometry.CAngles, PhotometricObj.NrCPlanes);
        Array.Copy(PhotometricObj.GAngle, Photometry.GAngles, gCount);
        for (var i = 0; i < PhotometricObj.NrCPlanes; i++)
        {
            for (var j = 0; j < gCount; j++)
                Photometry.Intensities[i * gCount + j] = PhotometricObj.I2Value[i, j];
        }

        Photometry.ChangeModel.LightOutputRatio = PhotometricObj.EtaA / 100;
        Photometry.ChangeModel.DownwardFluxFraction = PhotometricObj.EtaB / 100;
        return Dial.PhotometrySuite.Export.Module.CreateLdtExport().ExportAsByteArray(Photometry, Encoding.GetEncoding("ISO-8859-1"));
    }

    /// <summary>
    /// LOR and DFF are the file's own values (LorReturnMode.OneIfAbsolute).
    /// </summary>
    private void LoadPhotometry(byte[] content)
    {
        using (var stream = new MemoryStream(content))
        {
            Photometry = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.OneIfAbsolute).Parse(stream);
        }

        var cAngles = Photometry.CAngles;
        var gAngles = Photometry.GAngles;
        var intensities = new double[cAngles.Length, gAngles.Length];
        for (var i = 0; i < cAngles.Length; i++)
        {
            for (var j = 0; j < gAngles.Length; j++)
                intensities[i, j] = Photometry.Intensities[i * gAngles.Length + j];
        }

        PhotometricObj = new PhotometricObject
        {
            CPlane = (double[])cAngles.Clone(),
            GAngle = (double[])gAngles.Clone(),
            I2Value = intensities,
            EtaA = Photometry.ReadModel.LightOutputRatio * 100,
            EtaB = Photometry.DownwardFluxFraction * 100
        };
    }
}
