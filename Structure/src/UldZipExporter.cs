/*
 * Splits a luminaire into one ULD per equipment and writes these ULDs into a single zip file.
 * ExportUldForEachEquipment loads the article, builds its complex ULD and requires every LEO to
 * have the same number of lamp-data entries. It then makes one copy per lamp-data index, with only
 * that entry kept in each LEO. Each copy is named from a configurable placeholder pattern, and a
 * shared set of names keeps the entry names distinct within the archive. The zip is named from the
 * article and saved in the folder given to the constructor.
 */
using System.Globalization;
using System.IO.Compression;
using Dial.Dialux.LuminaireDataTools;
using Dial.Dialux.UnifiedLuminaireData;

namespace Structure;

public class UldZipExporter
{
    private readonly DBA _dba;
    private readonly string _folderPath;

    /// <summary>
    /// Used when the UldZipFileNamePattern setting is empty; CreateFileNameFromUldZipPattern
    /// replaces the placeholders in angle brackets.
    /// </summary>
    private string DefaultZiFileNamePattern => "<Manufacturer_Name>_<Article_Name>_<Article_EAN>_<Lamp_Name>_<Lamp_Power>_<Lamp_Number>_<Lamp_ZVEI>_<Lamp_Flux>_<Lamp_CCT>_<Lamp_Socket>_<Lamp_LightColour>_<Lamp_CRI>_<Lamp_Type>_<Lamp_Ilcos>";

    public UldZipExporter(DBA dba, string folderPath)
    {
        _dba = dba;
        _folderPath = folderPath;
    }

    [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
    public void ExportUldForEachEquipment(int articleNodeId)
    {
        Article article = _dba.GetLuminaireUsingFileCache(articleNodeId, languageId: 0);
        IProductDisp6 uldToSplit = ULDEngine.CreateComplexULD(article, forceRecreate: false);
        // This check must run before splitting, because the split takes its count from the first
        // LEO and applies each index to every LEO.
        CheckLeosForLampDataCountEquality(uldToSplit);

        // ToList runs the lazy iterator to the end, so every copy exists before any naming or
        // saving.
        var ulds = CreateUldsWithOneEquipment(uldToSplit).ToList();
        ZipAndSaveUlds(ulds, article);
    }

    private void CheckLeosForLampDataCountEquality(IProductDisp6 uldToSplit)
    {
        var leos = uldToSplit.GetLeos();
        // Throws if the ULD has no LEOs at all.
        int lampDataCountOfFirstLeo = leos[0].NrLampData;

        if (!leos.TrueForAll(leo => leo.NrLampData == lampDataCountOfFirstLeo))
        {
            throw new InvalidOperationException("ULD requires the same amount of Equipments and Lamps for all LEOs");
        }
    }

    private IEnumerable<IProductDisp6> CreateUldsWithOneEquipment(IProductDisp6 uldToSplit)
    {
        // For example, three entries per LEO give three copies, and copy i keeps entry i in every
        // LEO.
        var lampDataCount = uldToSplit.GetLeos()[0].NrLampData;
        for (int i = 0; i < lampDataCount; i++)
        {
            IProductDisp6 singleEquipmentUld = uldToSplit.CreateCopy();
            singleEquipmentUld.RemoveAllLampDatasExcept(i);
            yield return singleEquipmentUld;
        }
    }

    private void ZipAndSaveUlds(List<IProductDisp6> ulds, Article article)
    {
        var uldsWithNames = new List<Tuple<string, byte[]>>();
        HashSet<string> existingFileNames = new();
        for (int i = 0; i < ulds.Count; i++)
        {
            string uldFileName = GetUldFilename(ulds[i], article, existingFileNames);
            byte[] savedUldBuffer = (byte[])ulds[i].SaveSafeArray();
            uldsWithNames.Add(new Tuple<string, byte[]>(uldFileName, savedUldBuffer));
        }

        // All entries are named and serialized in memory before the zip file is opened.
        string zipFilePath = GetZipFilePath(article);
        CreateZipArchive(uldsWithNames, zipFilePath);
    }

    private void CreateZipArchive(IEnumerable<Tuple<string, byte[]>> uldsWithNames, string zipFilePath)
    {
        using FileStream zipStream = new(zipFilePath, FileMode.Create);
        using ZipArchive archive = new(zipStream, ZipArchiveMode.Create);
        foreach (var uldWithName in uldsWithNames)
        {
            ZipArchiveEntry entry = archive.CreateEntry(uldWithName.Item1, CompressionLevel.Optimal);
            using Stream entryStream = entry.Open();
            using MemoryStream uldStream = new(uldWithName.Item2);
            uldStream.CopyTo(entryStream);
        }
    }

    private string GetZipFilePath(Article article)
    {
        // Prefers the helper's ULD file name with its extension changed to .zip, and falls back to
        // the cleaned article name in language 0.
        if (Helper.CreateUldFileName(article, out string zipFilename))
        {
            return Path.Combine(_folderPath, Path.ChangeExtension(zipFilename, "zip"));
        }

        zipFilename = Helper.CreateProperFileName(article.GetName(0));
        return Path.Combine(_folderPath, zipFilename + ".zip");
    }

    private string GetUldFilename(IProductDisp6 uld, Article article, HashSet<string> existingFileNames)
    {
        // The GUID fallback is returned as is: it gets no .uld extension and is not added to the
        // set of names.
        if (!CreateFileNameFromUldZipPattern(uld, article, out string? uldFilename))
        {
            return Guid.NewGuid().ToString();
        }

        uldFilename = Helper.CreateProperFileName(uldFilename);
        // The name is made unique before the extension check, so the _n suffix comes before any
        // .uld that is appended.
        uldFilename = IncrementFileNameIfRequired(uldFilename, existingFileNames);
        // The extension test ignores case, so a name already ending in .ULD is kept as it is.
        if (!uldFilename.ToLower().EndsWith(".uld"))
        {
            return uldFilename + ".uld";
        }

        return uldFilename;
    }

    public bool CreateFileNameFromUldZipPattern(IProductDisp6? uld, Article article, out string? fileName)
    {
        // The setting defaults to the empty string, which selects the default pattern below.
        string pattern = ToolSettingsAccess.GetOptionSave("UldZipFileNamePattern", string.Empty);

        fileName = string.Empty;
        // When this returns false, fileName is left as the empty string.
        if (uld == null || article == null)
        {
            return false;
        }

        // For a split ULD, this is the single entry kept in the first LEO, so the name describes
        // that equipment.
        ILampDataDisp5 lampData = (ILampDataDisp5)uld.GetLeos().First().LampData[0];

        if (string.IsNullOrEmpty(pattern))
        {
            pattern = DefaultZiFileNamePattern;
        }

        pattern = pattern.Replace("<Manufacturer_Name>", article.Manufacturer);
        pattern = pattern.Replace("<Article_ID>", article.ID.ToString());
        pattern = pattern.Replace("<Article_Name>", article.GetName());
        pattern = pattern.Replace("<Article_Number>", article.GetNumber());
        pattern = pattern.Replace("<Article_Identifier>", article.InternalIdentifier);
        pattern = pattern.Replace("<Article_EAN>", article.Ean);
        pattern = pattern.Replace("<Lamp_Name>", lampData.Name[0]);
        pattern = pattern.Replace("<Lamp_Power>", lampData.LampLoad.ToString(CultureInfo.InvariantCulture));
        pattern = pattern.Replace("<Lamp_Number>", lampData.ArticleNo[0]);
        pattern = pattern.Replace("<Lamp_Flux>", lampData.TotalFlux.ToString(CultureInfo.InvariantCulture));
        pattern = pattern.Replace("<Lamp_CCT>", lampData.ColorTemperature.ToString());
        pattern = pattern.Replace("<Lamp_Socket>", lampData.Socket);
        pattern = pattern.Replace("<Lamp_LightColour>", lampData.Color[0]);
        pattern = pattern.Replace("<Lamp_CRI>", lampData.ColorIndex.ToString());
        pattern = pattern.Replace("<Lamp_Type>", lampData.LampType);
        // This cleaned name is cleaned again by GetUldFilename before it is used.
        fileName = Helper.CreateProperFileName(pattern);
        return true;
    }

    /// <summary>
    /// Every returned name is recorded, so later calls in the same export see it as taken.
    /// </summary>
    private string IncrementFileNameIfRequired(string fileName, HashSet<string> existingFileNames)
    {
        if (existingFileNames.Contains(fileName))
        {
            fileName = AppendFileNameIncrement(fileName, existingFileNames);
        }

        existingFileNames.Add(fileName);
        return fileName;
    }

    private string AppendFileNameIncrement(string fileName, HashSet<string> existingFileNames)
    {
        int fileNameIncrement = 1;
        string newFileName = fileName;
        while (existingFileNames.Contains(newFileName))
        {
            // Each suffix is added to the original name, not to the previous try: with "A" and
            // "A_1" taken, the result is "A_2".
            newFileName = fileName + $"_{fileNameIncrement++}";
        }

        return newFileName;
    }
}
