// Stands in for the host's ULD file. This file format stands for the host's ULD format and is not it:
// UTF-8 JSON {"Format": "ULD stand-in 1", "Product": {...}} with the whole product tree; a LEO keeps
// its photometry as LDT text.
using System.Text;
using Newtonsoft.Json;

namespace Dial.Dialux.UnifiedLuminaireData;

internal static class UldFile
{
    private const string FormatName = "ULD stand-in 1";

    internal sealed class Envelope
    {
        public string Format;
        public ProductClass Product;
    }

    public static byte[] Write(ProductClass product)
    {
        var envelope = new Envelope { Format = FormatName, Product = product };
        return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(envelope, Formatting.Indented));
    }

    /// <summary>
    /// Reads a ULD that Write made. Any other content is taken as a photometry file (LDT/IES), which
    /// the host reads into a product of one data item with one LEO.
    /// </summary>
    public static ProductClass Read(byte[] content)
    {
        var text = Encoding.UTF8.GetString(content).TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
        if (!text.StartsWith("{"))
            return FromPhotometry(content);

        var envelope = JsonConvert.DeserializeObject<Envelope>(text);
        if (envelope?.Format != FormatName || envelope.Product == null)
            throw new InvalidDataException($"The content is no \"{FormatName}\" ULD.");
        return envelope.Product;
    }

    /// <summary>
    /// The data item takes the luminaire's size in metres (width 0: round, as wide as long), the
    /// LEO one lamp data per lamp set of the file.
    /// </summary>
    private static ProductClass FromPhotometry(byte[] content)
    {
        var leo = new LightEmittingObjClass();
        leo.LoadFromSafearray(content);
        var photometry = leo.Photometry;
        foreach (var equipment in photometry.Equipments)
        {
            var lampData = new LampDataClass
            {
                NoLamps = Math.Abs(equipment.Count),
                TotalFlux = equipment.LuminousFlux,
                TotalLoad = equipment.ConnectedLoad,
                ColorIndex = equipment.CRI
            };
            lampData.Name[0] = equipment.LampName;
            lampData.Color[0] = equipment.CCT;
            int.TryParse(new string((equipment.CCT ?? string.Empty).Trim().TakeWhile(char.IsDigit).ToArray()), out var cct);
            lampData.ColorTemperature = cct;
            leo.AddLampData(lampData);
        }

        var dataItem = new DataItemClass();
        dataItem.Size.m_X = photometry.LuminaireLength / 1000;
        dataItem.Size.m_Y = (photometry.LuminaireWidth == 0 ? photometry.LuminaireLength : photometry.LuminaireWidth) / 1000;
        dataItem.Size.m_Z = photometry.LuminaireHeight / 1000;
        dataItem.AddLightEmittingObj(leo);

        var product = new ProductClass();
        product.AddDataItem(dataItem);
        return product;
    }
}
