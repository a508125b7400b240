using Dial.FilepathGenerator.FilepathGeneration.Structure;
using Dial.FilepathGenerator.FilepathGeneration.Structure.Abstractions;
using Dial.FilepathGenerator.GenerationPattern;
using Dial.FilepathGenerator.LegacyPatternConversion.StringPattern;
using Dial.FilepathGenerator.LegacyPatternConversion.StringPattern.Abstractions;
using Dial.Infrastructure.Logging;
using Dial.Infrastructure.Logging.Impl;
using Dial.PhotometryExport.Import.Structure.Abstractions;
using Dial.PhotometryExport.Import.Structure.Abstractions.Handlers;
using Dial.PhotometryExport.Import.Structure.Abstractions.System;
using Dial.PhotometryExport.Import.Structure.Handlers;
using Dial.PhotometryExport.Import.Structure.System;
using Dial.PhotometryExport.Model;
using Dial.PhotometryExport.Model.Enumerations;
using M3DToolBox.Abstract;
using Structure;

namespace Dial.PhotometryExport.Import.Structure;

/// <summary>
/// Turns each article's light emitting objects into photometry file models, one set per requested
/// file type, with geometry, light source data and target paths filled in.
/// </summary>
public class Importer : IImporter
{
    private readonly ILogger _logger;

    private readonly IModelHandler _modelHandler;
    private readonly IGeometryHandler _geometryHandler;
    private readonly ILightSourceHandler _lightSourceHandler;
    private readonly IStringPatternConverter _patternConverter;
    private readonly IStructureFilepathGenerator _structureFilepathGenerator;

    /// <summary>
    /// Takes every collaborator from outside, so the logger and handlers can be replaced without
    /// touching the file system or the debugger.
    /// </summary>
    internal Importer(ILoggerFactory loggerFactory, IModelHandler modelHandler, IGeometryHandler geometryHandler, ILightSourceHandler lightSourceHandler, IStringPatternConverter patternConverter, IStructureFilepathGenerator structureFilepathGenerator)
    {
        _logger = loggerFactory.CreateForType<Importer>();
        _modelHandler = modelHandler;
        _geometryHandler = geometryHandler;
        _lightSourceHandler = lightSourceHandler;
        _patternConverter = patternConverter;
        _structureFilepathGenerator = structureFilepathGenerator;
    }

    /// <summary>
    /// Builds the real collaborators. Creating the logger factory also creates the log directory,
    /// so this constructor throws on any platform other than Windows or Unix.
    /// </summary>
    public Importer()
    {
        var loggerFactory = GetLoggerFactory(new DebuggerProvider(), new EnvironmentProvider(),
            new DirectoryProvider());

        _logger = loggerFactory.CreateForType<Importer>();
        _modelHandler = new ModelHandler(loggerFactory);
        _geometryHandler = new GeometryHandler();
        _lightSourceHandler = new LightSourceHandler();
        _patternConverter = new StringPatternConverter();
        _structureFilepathGenerator = new StructureFilepathGenerator();
    }

    /// <summary>
    /// Builds one log file per UTC day and creates its directory before returning. Windows writes
    /// under the user's documents folder and Unix under /var/log, or under the user's local
    /// application data when /var/log may not be written; any other platform throws.
    /// </summary>
    internal string GetLogFilePath(IEnvironmentProvider environmentProvider,
        IDirectoryProvider directoryProvider)
    {
        string logFilePath;
        if (environmentProvider.GetCurrentPlatformId() == PlatformID.Win32NT)
        {
            logFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                "LANDENO GmbH", "Logs", "Photometry Export",
                $"{DateTime.UtcNow:yyyy_MM_dd}_LANDENO_PhotometryExport_Log.txt");
        }
        else if (environmentProvider.GetCurrentPlatformId() == PlatformID.Unix)
        {
            logFilePath = Path.Combine(
                "/var", "log", "LANDENO_GmbH", "Photometry_Export",
                $"{DateTime.UtcNow:yyyy_MM_dd}_LANDENO_PhotometryExport_Log.txt");
        }
        else
        {
            throw new InvalidOperationException(
                "The current operation system is not supported. Only Windows and UNIX based operating systems are supported.");
        }

        // The directory has to exist before a file logger opens the path. CreateDirectory does
        // nothing if it is already there.
        var logFileDirectory = directoryProvider.GetDirectoryNameThrows(logFilePath);
        try
        {
            directoryProvider.CreateDirectory(logFileDirectory);
        }
        catch (UnauthorizedAccessException) when (environmentProvider.GetCurrentPlatformId() == PlatformID.Unix)
        {
            logFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "LANDENO_GmbH", "Photometry_Export", Path.GetFileName(logFilePath));
            logFileDirectory = directoryProvider.GetDirectoryNameThrows(logFilePath);
            directoryProvider.CreateDirectory(logFileDirectory);
        }

        return logFilePath;
    }

    internal ILoggerFactory GetLoggerFactory(IDebuggerProvider debuggerProvider,
        IEnvironmentProvider environmentProvider, IDirectoryProvider directoryProvider)
    {
        // The path is resolved, and its directory created, even when a debugger is attached and
        // the console logger is used instead.
        var logFilePath = GetLogFilePath(environmentProvider, directoryProvider);

        ILoggerFactory loggerFactory;
        if (debuggerProvider.IsDebuggerAttached())
        {
            loggerFactory = new ConsoleLoggerFactory();
        }
        else
        {
            loggerFactory = new SimpleTextLoggerFactory(logFilePath);
        }

        return loggerFactory;
    }

    /// <inheritdoc />
    public List<PhotometryFileModel> Parse(List<Article> articles, FileType fileType, string pattern,
        string folderPath, double g0Rotation = 0, bool useLeoShapeAsCaseShape = false,
        bool overwriteDateAndOperator = true, int languageId = 0)
    {
        // Results are appended in article order. An empty list gives an empty result.
        var returnValue = new List<PhotometryFileModel>();

        foreach (var article in articles)
        {
            returnValue.AddRange(Parse(article, fileType, pattern, folderPath, g0Rotation,
                useLeoShapeAsCaseShape, overwriteDateAndOperator, languageId));
        }

        return returnValue;
    }

    /// <inheritdoc />
    public List<PhotometryFileModel> Parse(Article article, FileType fileType, string pattern,
        string folderPath, double g0Rotation = 0, bool useLeoShapeAsCaseShape = false,
        bool overwriteDateAndOperator = true, int languageId = 0)
    {
        // A legacy string pattern is converted on every call and then handed to the
        // FilenamePattern overload.
        var converted = _patternConverter.Convert(pattern);
        return Parse(article, fileType, converted, folderPath, g0Rotation,
            useLeoShapeAsCaseShape, overwriteDateAndOperator, languageId);
    }

    /// <inheritdoc />
    public List<PhotometryFileModel> Parse(Article article)
    {
        // Defaults to LDT with an empty pattern and folder, so the file path comes from whatever
        // the generator makes of empty input.
        return Parse(article, FileType.Ldt, string.Empty, string.Empty);
    }

    /// <inheritdoc />
    public List<PhotometryFileModel> Parse(List<Article> articles, FileType fileType,
        FilenamePattern pattern, string folderPath, double g0Rotation = 0,
        bool useLeoShapeAsCaseShape = false, bool overwriteDateAndOperator = true, int languageId = 0)
    {
        var returnValue = new List<PhotometryFileModel>();

        foreach (var article in articles)
        {
            returnValue.AddRange(Parse(article, fileType, pattern, folderPath, g0Rotation,
                useLeoShapeAsCaseShape, overwriteDateAndOperator, languageId));
        }

        return returnValue;
    }

    /// <inheritdoc />
    public List<PhotometryFileModel> Parse(Article article, FileType fileType, FilenamePattern pattern,
        string folderPath, double g0Rotation = 0, bool useLeoShapeAsCaseShape = false,
        bool overwriteDateAndOperator = true, int languageId = 0)
    {
        // Validation runs first, so a bad file-type flag or a null article throws before any model
        // data is loaded.
        ValidateArguments(article, fileType);

        var parsedModels = new List<PhotometryFileModel>();

        var dataItemList = ULDEngine.GetDataItems(article);
        var articleName = article.GetName(languageId);
        var articleNumber = article.GetNumber(languageId);
        var manufacturer = article.Manufacturer;

        // One M4D description is loaded per article and then matched to each data item by part
        // name.
        var m4dDescr = _modelHandler.LoadM4DDescr(article.M4D?.BinaryContent, article.InternalIdentifier);

        foreach (var dataItem in dataItemList)
        {
            var m3dDescr = _modelHandler.LoadM3DDescr(dataItem.Geo.M3D?.BinaryContent, article.InternalIdentifier);
            var matchingDescr = _modelHandler.GetMatchingDataItemDescr(m4dDescr, dataItem.Geo.PartName);

            // An M3D description on the data item itself wins over the one matched from the M4D.
            // If both are null, geometry falls back to the article's own sizes.
            ProcessLeo(article, fileType, pattern, g0Rotation, useLeoShapeAsCaseShape,
                dataItem, parsedModels, articleName, articleNumber, manufacturer, m3dDescr ?? matchingDescr, folderPath,
                overwriteDateAndOperator, languageId);
        }

        return parsedModels;
    }

    private void ProcessLeo(Article article, FileType fileType, FilenamePattern pattern, double g0Rotation,
        bool useLeoShapeAsCaseShape, DataItem dataItem, List<PhotometryFileModel> returnValue,
        string articleName, string articleNumber, string manufacturer, IM3dDescr? m3dDescr, string folderPath,
        bool overwriteDateAndOperator, int languageId)
    {
        // Each LEO gets its own fresh set, so models are never shared between LEOs or between file
        // types.
        foreach (var leo in dataItem.LEOList)
        {
            // The main lamp data is added after the optional ones, then nulls are dropped and the
            // list is sorted by equipment sort number. This makes the output order depend on
            // SortNo and not on list position.
            var lampDataList = new List<LampData>(leo.LampDataOptionals ?? Enumerable.Empty<LampData>()) { leo.LampData };
            lampDataList = lampDataList
                .Where(data => data != null)
                .OrderBy(lampData => lampData.Equip.SortNo)
                .ToList();

            // FileType is a flag set, so both LDT and IES can be produced for the same LEO.
            if ((fileType & FileType.Ldt) != 0)
            {
                returnValue.AddRange(ParseForLdt(article, lampDataList, new HashSet<PhotometryFileModel>(),
                    dataItem, leo, articleName, articleNumber, pattern, g0Rotation, manufacturer, m3dDescr,
                    useLeoShapeAsCaseShape, folderPath, overwriteDateAndOperator, languageId));
            }

            if ((fileType & FileType.Ies) != 0)
            {
                returnValue.AddRange(ParseForIes(article, lampDataList, new HashSet<PhotometryFileModel>(),
                    dataItem, leo, articleName, articleNumber, pattern, g0Rotation, manufacturer, m3dDescr,
                    useLeoShapeAsCaseShape, folderPath, overwriteDateAndOperator, languageId));
            }
        }
    }

    /// <summary>
    /// This method validates the arguments provided to the <see cref="Parse(Article, FileType, FilenamePattern, string, double, bool, bool, int)"/> method.
    /// </summary>
    /// <param name="article">Structure article object</param>
    /// <param name="fileType">File type flag</param>
    /// <exception cref="InvalidOperationException">
    /// Thrown if <paramref name="fileType"/> does not contain a valid flag,
    /// or if <paramref name="article"/> is null.
    /// </exception>
    internal void ValidateArguments(Article? article, FileType fileType)
    {
        // At least one of the LDT or IES flags must be set. Other bits are ignored here.
        if ((fileType & FileType.Ldt) == 0 && (fileType & FileType.Ies) == 0)
        {
            _logger.Error("Invalid file-type flag detected; Parsing aborted.");
            throw new InvalidOperationException("Invalid file-type flag detected; Parsing aborted.");
        }

        if (article == null)
        {
            _logger.Error("Article may not be null; Parsing aborted.");
            throw new InvalidOperationException("Article may not be null; Parsing aborted.");
        }
    }

    /// <summary>
    /// Extracts all necessary data from the structure item to create all necessary PxObjects
    /// and FileSettings for an Ies export file.
    /// Called from within the ProcessLeo-Method.
    /// </summary>
    /// <param name="article">structure article object</param>
    /// <param name="lampDataList">a list of lampData object to be parsed into a photometryFile</param>
    /// <param name="fileModels">A list of already exported file models</param>
    /// <param name="dataItem">structure dataItem object</param>
    /// <param name="leo">structure leo-object</param>
    /// <param name="articleName">ArticleName for the export file headers</param>
    /// <param name="articleNumber">ArticleNumber for the export file headers</param>
    /// <param name="fileNamePattern">The filename pattern as <see cref="FilenamePattern"/></param>
    /// <param name="g0Rotation">G0 Rotation for LDC definition</param>
    internal IEnumerable<PhotometryFileModel> ParseForIes(Article article, IList<LampData> lampDataList,
        HashSet<PhotometryFileModel> fileModels, DataItem dataItem, LEO leo, string articleName,
        string articleNumber, FilenamePattern fileNamePattern,
        double g0Rotation, string manufacturer, IM3dDescr? m3dDescr, bool useLeoShapeAsCaseShape,
        string folderPath, bool overwriteDateAndOperator, int languageId)
    {
        // IES makes a separate file model for every lamp data entry.
        foreach (var lampData in lampDataList)
        {
            var fileModel = new PhotometryFileModel();
            fileModel.OverwriteDateAndOperator = overwriteDateAndOperator;
            LoadHeaders(manufacturer, articleName, articleNumber, fileModel);
            fileModel.PhotometryData = leo.LightEmittingSurface.LDC.BinaryContent;

            ProcessLampData(fileModel, dataItem, leo, lampData, fileModels, g0Rotation, m3dDescr,
                useLeoShapeAsCaseShape, FileType.Ies, fileNamePattern, article, folderPath, languageId);
        }

        return fileModels;
    }

    /// <summary>
    /// Extracts all necessary data from the structure item to create all necessary PxObjects
    /// and FileSettings for an Ldt export file.
    /// Called from within the ProcessLeo-Method.
    /// </summary>
    /// <param name="article">structure article object</param>
    /// <param name="lampDataList">a list of lampData object to be parsed into a photometryFile</param>
    /// <param name="fileModels">A list of already exported file models</param>
    /// <param name="dataItem">structure dataItem object</param>
    /// <param name="leo">structure leo-object</param>
    /// <param name="articleName">ArticleName for the export file headers</param>
    /// <param name="articleNumber">ArticleNumber for the export file headers</param>
    /// <param name="fileNamePattern">The filename pattern as <see cref="FilenamePattern"/></param>
    /// <param name="g0Rotation">G0 Rotation for LDC definition</param>
    internal IEnumerable<PhotometryFileModel> ParseForLdt(Article article, IList<LampData> lampDataList,
        HashSet<PhotometryFileModel> fileModels, DataItem dataItem, LEO leo, string articleName,
        string articleNumber, FilenamePattern fileNamePattern,
        double g0Rotation, string manufacturer, IM3dDescr? m3dDescr, bool useLeoShapeAsCaseShape,
        string folderPath, bool overwriteDateAndOperator, int languageId)
    {
        // LDT starts from one shared model for all lamp data. ProcessLampData clones it only when
        // a lamp's photometric data differs from the LEO's data.
        var fileModel = new PhotometryFileModel();
        fileModel.OverwriteDateAndOperator = overwriteDateAndOperator;
        LoadHeaders(manufacturer, articleName, articleNumber, fileModel);
        foreach (var lampData in lampDataList)
        {
            fileModel.PhotometryData = leo.LightEmittingSurface.LDC.BinaryContent;

            ProcessLampData(fileModel, dataItem, leo, lampData, fileModels, g0Rotation, m3dDescr,
                useLeoShapeAsCaseShape, FileType.Ldt, fileNamePattern, article, folderPath, languageId);
        }

        return fileModels;
    }

    /// <summary>
    /// Processes the given lampdata objects and creates an export filemodel for the lampdata.
    /// </summary>
    /// <param name="lampData">lamp, module or channel data of an article</param>
    /// <param name="leo">light emitting obj from the structure item</param>
    /// <param name="fileType">the file-type to be exported</param>
    /// <param name="fileModels">hashset of all already parsed export file models</param>
    /// <param name="m3dDescr">m3d model info</param>
    /// <param name="fileModel">the export file model that should be filled with the processed information. May be replaced with a differing copy in the process if lampdata contains different photometric data.</param>
    /// <param name="article">the structure article</param>
    /// <param name="g0Rotation">the rotation for the ldc</param>
    internal void ProcessLampData(PhotometryFileModel fileModel, DataItem dataItem, LEO leo, LampData lampData,
        HashSet<PhotometryFileModel> fileModels, double g0Rotation, IM3dDescr m3dDescr, bool useLeoShapeAsCaseShape,
        FileType fileType, FilenamePattern fileNamePattern, Article article, string targetFolderPath, int languageId)
    {
        fileModel.ExportFileTypes = fileType;

        // A g0Rotation of exactly 0 means "not given", so the LEO's own LDC rotation is used. That
        // makes an explicit 0 impossible to force.
        fileModel.G0Rotation = g0Rotation != 0 ? g0Rotation : leo.LightEmittingSurface.LDCRotation;

        var equipmentModel = new EquipmentModel();

        var photometricData = _lightSourceHandler.GetPhotometricData(leo, lampData);
        // Cloning keeps a differing photometry from overwriting the shared model. From here on,
        // only the local reference points to the clone.
        if (!(fileModel.PhotometryData.SequenceEqual(photometricData)))
        {
            fileModel = fileModel.Clone();
            fileModel.PhotometryData = photometricData;
        }

        // Geometry and heights must be loaded after any clone, so they land on the model that is
        // actually stored.
        fileModel.EquipmentModels.Add(equipmentModel);
        _geometryHandler.LoadGeometries(dataItem, leo, fileModel, m3dDescr, useLeoShapeAsCaseShape, article);

        _lightSourceHandler.LoadCHeights(leo, fileModel);

        // If no path can be generated, FilePath keeps whatever value it already had.
        if (_structureFilepathGenerator.TryGetFilepath(fileNamePattern, article, lampData, targetFolderPath,
                out var filepath, languageId))
        {
            fileModel.FilePath = filepath;
        }

        // A lamp entry is final: it adds the model and returns, so the module branch never runs
        // for it.
        if (lampData.Lamp != null)
        {
            _lightSourceHandler.LoadLightSourceInformation(lampData, equipmentModel);
            _lightSourceHandler.LoadEquipmentInformation(lampData, equipmentModel);

            fileModels.Add(fileModel);
            return;
        }

        //Type Module
        if (lampData.Module != null)
        {
            // For modules, a channel with its own photometry file may set a new path. LoadChannel
            // is responsible for adding the resulting models to the set.
            foreach (var channel in lampData.Module?.Channels)
            {
                if (channel.Lamp?.PhotometryFile != null
                    && _structureFilepathGenerator.TryGetFilepath(
                        fileNamePattern,
                        article,
                        channel,
                        targetFolderPath,
                        out filepath,
                        languageId))
                {
                    fileModel.FilePath = filepath;
                }

                _lightSourceHandler.LoadChannel(lampData.Module, channel, equipmentModel, fileModel, fileModels,
                    photometricData, lampData.Equip.NoLamps);
            }
        }
    }

    /// <summary>
    /// Loads the headers relevant for any export filetype in the filemodel.
    /// </summary>
    internal void LoadHeaders(string manufacturer, string articleName, string articleNumber,
        PhotometryFileModel fileModel)
    {
        fileModel.ArticleName = articleName;
        fileModel.ArticleNumber = articleNumber;
        fileModel.Manufacturer = manufacturer;
    }
}
