/*
 * Builds the data for one article's PDF sheet and hands it to a PdfDocument that renders and saves
 * the file. CreatePdf fills a PdfArticle through CreatePdfArticle, which collects several kinds of
 * data. Names and texts come from the article in the requested language, falling back to language
 * 0. Mounting type and two size attributes come from database queries through DBA. The picture and
 * polar LDC chart come from PictureRepository. Equipment lines are built from the article's lamp
 * data. The chosen LEO drives both the LDC file and the flux that scales the chart.
 */
using Dial.Data.OleDatabases;
using Dial.Infrastructure.Logging;
using Dial.PlugInComponents.Translations;
using PdfDocument.Model;
using Structure;
using GeometricUtilities;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;

namespace PdfDocument.StructureArticle
{
    public class PdfCreator
    {
        /// <summary>
        /// One renderer per creator; CreatePdf disposes it in its finally block whether or not
        /// rendering succeeded.
        /// </summary>
        private readonly PdfDocument _pdfDocument;
        private readonly PdfManufacturerInfo _pdfManufacturerInfo;
        private readonly PictureRepository _pictureRepository;
        private readonly DBA _dba;
        private readonly ILogger _logger;

        /// <summary>
        /// Passed unchanged to the renderer; it is not read anywhere else in this class.
        /// </summary>
        public string Font { get; set; }

        public PdfCreator(DBA dba, PdfManufacturerInfo pdfManufacturerInfo, ILogger logger)
        {
            _dba = dba;
            _pdfManufacturerInfo = pdfManufacturerInfo;
            _logger = logger;
            _pdfDocument = new PdfDocument(logger);
            _pictureRepository = new PictureRepository(logger);
        }

        public void CreatePdf(Article article, int langId, string pdfFilePath)
        {
            // Shows both group names by default.
            CreatePdf(article, langId, pdfFilePath, true, true);
        }

        public void CreatePdf(Article article, int langId, string pdfFilePath, bool showGroup1, bool showGroup2)
        {
            try
            {
                var pdfArticle = CreatePdfArticle(article, langId, showGroup1, showGroup2);

                _pdfDocument.CreatePdfAndSaveToFile(pdfArticle, _pdfManufacturerInfo, pdfFilePath, Font, langId);
            }
            finally
            {
                // The null-conditional guards nothing in practice, because the readonly field is
                // always set in the constructor.
                _pdfDocument?.Dispose();
            }
        }

        /// <summary>
        /// Fields are filled in order; the first exception is logged and passed on, so no sheet is
        /// rendered from a partly filled article.
        /// </summary>
        private PdfArticle CreatePdfArticle(Article article, int langId, bool showGroup1, bool showGroup2)
        {
            var result = new PdfArticle();
            try
            {
                result.Name = GetLdiName(() => article.GetName(langId), () => article.GetName(0));
                result.Number = GetLdiName(() => article.GetNumber(langId), () => article.GetNumber(0));
                result.Description = GetLdiName(() => article.GetDescription(langId), () => article.GetDescription(0));

                result.MountigType = GetMountingType(article, langId);
                result.IP = GetIp(article, langId);
                result.IK = article.IkRating;

                result.Dimensions = GetDimensions(article);
                result.ArticlePicture = _pictureRepository.GetImageAsBase64String(article.Picture);

                // Throws when no LEO or no LDC exists.
                var ldcFile = GetLdc(article);
                var equipmentFlux = GetEquipmentFlux(article);

                result.Ldc = _pictureRepository.GetPolarLdcAsSvg(ldcFile, equipmentFlux);

                // A group that the article does not have is left empty and filling continues.
                if (showGroup1)
                {
                    var group1 = article.Groups.FirstOrDefault(g => g.NodeSubType == NodeSubType.Group1);
                    if (group1 != null)
                        result.Group1 = GetLdiName(() => group1.GetName(langId), () => group1.GetName(0));
                }

                if (showGroup2)
                {
                    var group2 = article.Groups.FirstOrDefault(g => g.NodeSubType == NodeSubType.Group2);
                    if (group2 != null)
                        result.Group2 = GetLdiName(() => group2.GetName(langId), () => group2.GetName(0));
                }

                result.Equipment = GetEquipment(article, langId);
            }
            catch (Exception ex)
            {
                _logger.Error($"Can't create PdfArticle for article {article.ID}. {ex.Message}");
                throw;
            }

            return result;
        }

        /// <summary>
        /// A fixed mounting node takes priority over the optional mountings, of which only the
        /// first is named; with neither, the sheet gets an empty string.
        /// </summary>
        private string GetMountingType(Article article, int langId)
        {
            if (article.MountingNode != null)
            {
                return _dba.GetMountingTypeName(article.MountingNode.MountingType,
                    article.MountingNode.DialDefined, langId, false);
            }

            if (article.MountingOptionalsNode != null && article.MountingOptionalsNode.Mountings.Any())
            {
                var mounting = article.MountingOptionalsNode.Mountings.First();
                return _dba.GetMountingTypeName(mounting.MountingType, mounting.DialDefined, langId, false);
            }

            return string.Empty;
        }

        private string GetIp(Article article, int langId)
        {
            // Uses the name of the first Ip design category in the requested language only, with
            // no language-0 fallback; a name "65" becomes "IP65", and a missing category or empty
            // name gives an empty string.
            string ipValue = article.DesignCategories
                .FirstOrDefault(dc => dc.NodeSubType == NodeSubType.Ip)?.GetName(langId);
            if (!string.IsNullOrEmpty(ipValue))
            {
                return $"IP{ipValue}";
            }
            return string.Empty;
        }

        private string GetDimensions(Article article)
        {
            // Each value is read from LS_AttributeValues and is 0 when the attribute or the value
            // row is missing, so a missing size simply fails the shape tests below.
            double length = GetNumericLumSearchInfo(article.ID, "4ff360bf30b2442ea7046b50ac672eb3");
            double width = GetNumericLumSearchInfo(article.ID, "f541a542d25944b695e494d970e1c7d9");
            double height = GetNumericLumSearchInfo(article.ID, "3e76e2c678d54090ad506d147a37df5e");
            double diameter = GetNumericLumSearchInfo(article.ID, "9e40b171b6f840afa4bb35c3de401aa3");
            // The products are positive only when every factor is nonzero and an even number of
            // them are negative. For example, height 0.25 and diameter 0.5 make a cylinder even
            // when length is 0.
            bool isCylinder = height * diameter > 0;
            bool isRectangular = height * length * width > 0;

            // The cylinder test wins when both hold; with neither, the size comes from the LEO
            // geometry instead.
            if (isCylinder || isRectangular)
            {
                return FormatDimensions(length, width, height, diameter, isCylinder);
            }
            return GetPreformatedDimensions(article);
        }

        /// <summary>
        /// The LDC file is picked for the same LEO that GetEquipmentFlux later uses, so chart and
        /// flux match.
        /// </summary>
        private File GetLdc(Article article)
        {
            var leo = GetLeo(article);
            var ldcId = GetLdcId(leo);

            return _dba.GetFile(ldcId, true, false);
        }

        private LEO GetLeo(Article article)
        {
            IEnumerable<LEO> leos = article.GetDataItems().SelectMany(d => d.LEOList);
            // Prefers the first non-emergency LEO; when all are emergency the first one is taken,
            // and when there are none, First throws.
            LEO leo = leos.Any(l => !l.LightEmittingSurface.Emergency) ? leos.First(l => !l.LightEmittingSurface.Emergency) : leos.First();
            return leo;
        }

        /// <summary>
        /// When the surface lets the lamp override photometry, it tries these sources in order: the
        /// LEO's equipment file, the fixed lamp's file, a file inside the fixed module, and then
        /// the first optional lamp with a file. Only after those does it use the surface's own LDC.
        /// </summary>
        private int GetLdcId(LEO leo)
        {
            if (leo.LightEmittingSurface.LampCanOverridePhotometry)
            {
                var equipment = GetEquipment(leo);
                if (equipment != null && equipment.LampCanOverridePhotometry && equipment.PhotometryFile != null)
                {
                    return equipment.PhotometryFile.ID;
                }
                if (leo.LampData != null && leo.LampData.Equip.LampCanOverridePhotometry && leo.LampData.Lamp != null && leo.LampData.Lamp.PhotometryFile != null)
                {
                    return leo.LampData.Lamp.PhotometryFile.ID;
                }
                // The surface flag here is already known to be true from the enclosing if.
                if (leo.LampData != null && leo.LampData.Module != null
                     && leo.LampData.Equip.LampCanOverridePhotometry
                     && leo.LightEmittingSurface.LampCanOverridePhotometry)
                {
                    int ldcId = GetLdcIdFromModule(leo.LampData.Module);
                    // A result of 0 from the module search means nothing was found, so the search
                    // moves on to the optional lamps.
                    if (ldcId > 0)
                    {
                        return ldcId;
                    }
                }
                foreach (var lampData in leo.LampDataOptionals)
                {
                    if (lampData.Equip.LampCanOverridePhotometry && lampData.Lamp != null && lampData.Lamp.PhotometryFile != null)
                    {
                        return lampData.Lamp.PhotometryFile.ID;
                    }
                }
            }
            // Also reached when no override source gave a file, so an override-capable surface
            // still falls back to its own LDC.
            if (leo.LightEmittingSurface != null && leo.LightEmittingSurface.LDC != null)
            {
                return leo.LightEmittingSurface.LDC.ID;
            }

            throw new Exception("No LDC found.");
        }

        /// <summary>
        /// Fixed lamp data wins over the optionals; the optionals only count when there is no fixed
        /// lamp data, and the result is null when neither exists.
        /// </summary>
        private Equipment GetEquipment(LEO leo)
        {
            Equipment result = null;
            if (leo.LampDataOptionals != null)
            {
                // Sorting happens in place, so the LEO's optional list stays reordered for later
                // callers such as GetLampFluxFromLeo and IsEmergency.
                leo.LampDataOptionals.Sort();
                if (leo.LampDataOptionals.Count > 0)
                {
                    result = leo.LampDataOptionals[0].Equip;
                }
            }
            if (leo.LampData != null) result = leo.LampData.Equip;
            return result;
        }

        /// <summary>
        /// Returns the ID of the first file whose subtype is File, or 0 when none is found. LED
        /// modules are searched through their photometric geometries and LED engines through all
        /// their channel geometries. Any module then gets a second pass over the equipment and lamp
        /// geometries of its channels.
        /// </summary>
        private static int GetLdcIdFromModule(Module module)
        {
            if (module == null)
            {
                return 0;
            }

            // Led module.
            if (module.NodeSubType == NodeSubType.LedModule)
            {
                foreach (Geometry geometry in module.Geometries)
                {
                    if (geometry is PhotometricGeometry)  // Geometry: Photometric.
                    {
                        foreach (File file in geometry.Files)  // Files of Photometric.
                        {
                            if (file.NodeSubType == NodeSubType.File)
                            {
                                return file.ID;
                            }
                        }
                    }
                }
            }
            // LedEngine module.
            else if (module.NodeSubType == NodeSubType.LedEngine)
            {
                foreach (Channel channel in module.Channels)
                {
                    foreach (Geometry geometry in channel.Geometries)
                    {
                        foreach (File file in geometry.Files)
                        {
                            if (file.NodeSubType == NodeSubType.File)
                            {
                                return file.ID;
                            }
                        }
                    }
                }
            }

            // A module that found nothing above still reaches this generic channel search; without
            // channels it stops with 0.
            if (module.Channels == null)
            {
                return 0;
            }

            foreach (Channel channel in module.Channels)
            {
                foreach (Geometry geometry in channel.Geometries)
                {
                    if (geometry is Equipment)
                    {
                        if (geometry.Files != null)
                        {
                            foreach (File file in geometry.Files)
                            {
                                if (file.NodeSubType == NodeSubType.File)
                                {
                                    return file.ID;
                                }
                            }
                        }
                    }
                    else if (geometry is LampGeometry)
                    {
                        if (geometry.Files != null)
                        {
                            foreach (File file in geometry.Files)
                            {
                                if (file.NodeSubType == NodeSubType.File)
                                {
                                    return file.ID;
                                }
                            }
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// The chart flux is the rounded flux of one lamp unit times the number of lamps on the
        /// LEO's equipment. For example, 1200.4 lm with NoLamps 2 gives 1200 × 2 = 2400.
        /// </summary>
        private int GetEquipmentFlux(Article article)
        {
            var leo = GetLeo(article);
            var equipment = GetEquipment(leo);
            
            // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 before the multiplication.
            return Convert.ToInt32(GetLampFluxFromLeo(leo)) * equipment.NoLamps;
        }

        /// <summary>
        /// Flux of one fixed lamp, or the sum over module channels of lamps per channel times lamp
        /// flux. Otherwise it is the
        /// first optional lamp, or 0.
        /// </summary>
        private double GetLampFluxFromLeo(LEO leo)
        {
            if (leo.LampData != null)
            {
                if (leo.LampData.Lamp != null)
                {
                    return leo.LampData.Lamp.LampData.Flux;
                }

                if (leo.LampData.Module != null)
                {
                    // Two channels with 2 lamps of 500 lm and 1 lamp of 800 lm give 2×500 + 1×800
                    // = 1800.
                    return leo.LampData.Module.Channels.Sum(c => c.Equipment.NoLamps * c.Lamp.LampData.Flux);
                }
            }

            // Reached when there is no fixed lamp data, or when the fixed lamp data has neither a
            // lamp nor a module.
            if (leo.LampDataOptionals.Any())
            {
                return leo.LampDataOptionals.First().Lamp.LampData.Flux;
            }

            return 0;
        }

        /// <summary>
        /// Values are stored in metres and printed in millimetres. A cylinder prints its diameter
        /// twice: height 0.25 and diameter 0.5 give "500x500x250" followed by the millimetre unit
        /// text.
        /// </summary>
        private string FormatDimensions(double length, double width, double height, double diameter, bool isCylinder)
        {
            string dimensions;
            if (isCylinder)
            {
                dimensions = $"{diameter * 1000}x{diameter * 1000}x{height * 1000} {Translations.MillimeterUnit}";
            }
            else
            {
                dimensions = $"{length * 1000}x{width * 1000}x{height * 1000} {Translations.MillimeterUnit}";
            }
            return dimensions;
        }

        private string GetPreformatedDimensions(Article article)
        {
            string dataItemWithLeoSizeInMilliMeter = GetFirstDataItemWithLeoSizeInMilliMeter(article);
            var isValidLeoSizeInMilliMeter = !string.IsNullOrWhiteSpace(dataItemWithLeoSizeInMilliMeter);

            // The LEO size is shown only when the article has exactly one data item; otherwise the
            // dimensions field is empty.
            return article.GetDataItems().Count == 1 && isValidLeoSizeInMilliMeter
                ? dataItemWithLeoSizeInMilliMeter + " " + Translations.MillimeterUnit
                : string.Empty;
        }

        private string GetFirstDataItemWithLeoSizeInMilliMeter(Article article)
        {
            // The article's LEO dimensions are scaled from metres to millimetres; the variable
            // name keeps the word metre.
            Vector3D leoSizeInMeter = article.GetFirstDataItemWithLeoDimensionsInMeter() * 1000;

            // Math.Round rounds midpoints to even, so 0.5 mm becomes 0 and is then raised to 1
            // below.
            leoSizeInMeter.X = Math.Round(leoSizeInMeter.X, 0);
            leoSizeInMeter.Y = Math.Round(leoSizeInMeter.Y, 0);
            leoSizeInMeter.Z = Math.Round(leoSizeInMeter.Z, 0);

            // Each size of zero or less is shown as 1 mm, so (0.6, 1.2, 0) m becomes 600, 1200 and
            // 1.
            if (leoSizeInMeter.X <= 0)
            {
                leoSizeInMeter.X = 1;
            }

            if (leoSizeInMeter.Y <= 0)
            {
                leoSizeInMeter.Y = 1;
            }

            if (leoSizeInMeter.Z <= 0)
            {
                leoSizeInMeter.Z = 1;
            }

            // Y is printed before X, so the example above reads "1200x600x1".
            return $"{leoSizeInMeter.Y}x{leoSizeInMeter.X}x{leoSizeInMeter.Z}";
        }

        /// <summary>
        /// Needs two queries: one maps the replication ID to an attribute ID, and one reads the
        /// article's value for it. A missing attribute or value gives 0.
        /// </summary>
        private double GetNumericLumSearchInfo(int articleNodeId, string replicationId)
        {
            var attributeId = GetAttributeIdFromReplicationId(replicationId);
            if (attributeId != 0)
            {
                var sql = "SELECT SingleValue FROM LS_AttributeValues WHERE ArticleNodeID = [ArticleNodeID:] AND AttributeID = [AttributeID:]";

                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
                {
                    { new OleDatabaseCommandParameter("[ArticleNodeID:]", OleDbType.Integer, articleNodeId) },
                    { new OleDatabaseCommandParameter("[AttributeID:]", OleDbType.Integer, attributeId) },
                };
                var datatable = _dba.ExecuteDBQuery(sql, parameters, false);
                if (datatable.Rows.Count > 0)
                {
                    // The invariant culture makes a decimal point parse the same on any machine
                    // locale.
                    return Convert.ToDouble(datatable.Rows[0][0], CultureInfo.InvariantCulture);
                }
            }
            return 0;
        }

        /// <summary>
        /// Only the first matching row is used; 0 means the replication ID is unknown.
        /// </summary>
        private int GetAttributeIdFromReplicationId(string replicationId)
        {
            var sql = "SELECT AttributeID FROM LS_Attribute WHERE ReplicationID = [ReplicationID:]";
            var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                { new OleDatabaseCommandParameter("[ReplicationID:]", OleDbType.VarChar, replicationId) }
            };
            var dataTable = _dba.ExecuteDBQuery(sql, parameters, false);
            if (dataTable.Rows.Count > 0)
            {
                return Convert.ToInt32(dataTable.Rows[0][0]);
            }
            return 0;
        }

        /// <summary>
        /// At most ten equipment lines are produced. equipmentCount also counts lamp data with
        /// neither a lamp nor a module, which add no line but still affect the layout choice and
        /// the overflow marker.
        /// </summary>
        private List<PdfEquipment> GetEquipment(Article article, int langId)
        {
            var result = new List<PdfEquipment>();
            var allLampData = article.GetLampData();
            var equipmentCount = allLampData.Count;

            foreach (var lampData in allLampData)
            {
                if (result.Count == 10)
                {
                    break;
                }
                if (lampData.Lamp != null)
                {
                    result.Add(GetEquipmentForLamp(lampData, langId, equipmentCount, article));
                }
                else if (lampData.Module != null)
                {
                    result.Add(GetEquipmentForModule(lampData, langId, equipmentCount, article));
                }
            }
            // With 12 lamp data entries the sheet gets 10 lines plus one empty PdfEquipment after
            // them.
            if (equipmentCount > 10)
            {
                result.Add(new PdfEquipment());
            }
            return result;
        }

        /// <summary>
        /// Power is the equipment's total load rounded to two decimals; flux is one lamp's rounded
        /// flux times the lamp count. For example, NoLamps 2 and 1500 lm give "2x name" and
        /// "3000lm".
        /// </summary>
        private PdfEquipment GetEquipmentForLamp(LampData lampData, int langId, int equipmentCount, Article article)
        {
            var lampGeometry = lampData.Lamp;
            string lampName = GetLdiName(() => lampGeometry.GetName(langId), () => lampGeometry.GetName(0));
            string equipmentName = "";
            var result = new PdfEquipment();
            var equipment = lampData.Equip;
            var isEmergency = IsEmergency(equipment, article);
            if (isEmergency) 
                equipmentName = " (" + Translations.EmergencyLightingOnly + ")";
            result.Name = $"{equipment.NoLamps}x {lampName}{equipmentName}";

            var power = Math.Round(equipment.TotalLoad, 2);

            var flux = Math.Round(lampGeometry.LampData.Flux);
            // With more than five entries, power, flux and colour temperature share one line
            // separated by " | "; otherwise each value is on its own line.
            if (equipmentCount > 5)
            {
                if (!string.IsNullOrEmpty(lampGeometry.LampData.ColorTemperature))
                {
                    // The lowercase k is removed before the K is appended, so "3000K" and "3000k"
                    // both print as "3000K".
                    result.TechnicalInfo = $"{power}W | {equipment.NoLamps * flux}lm | {lampGeometry.LampData.ColorTemperature.ToLower().Replace("k", "")}K";
                }
                else
                {
                    result.TechnicalInfo = $"{power}W | {equipment.NoLamps * flux}lm";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(lampGeometry.LampData.ColorTemperature))
                {
                    result.TechnicalInfo = $"{power}W \r\n{equipment.NoLamps * flux}lm \r\n{lampGeometry.LampData.ColorTemperature.ToLower().Replace("k", "")}K";
                }
                else
                {
                    result.TechnicalInfo = $"{power}W \r\n{equipment.NoLamps * flux}lm";
                }
            }
            return result;
        }

        /// <summary>
        /// Module power and flux are per module and are multiplied by the equipment's lamp count. A
        /// 25 W, 1800 lm module with NoLamps 2 prints "50W" and "3600lm".
        /// </summary>
        private PdfEquipment GetEquipmentForModule(LampData lampData, int langId, int equipmentCount, Article article)
        {
            var module = lampData.Module;
            string moduleName = GetLdiName(() => module.GetName(langId), () => module.GetName(0));

            string equipmentName = "";

            var result = new PdfEquipment();

            var equipment = lampData.Equip;
            var isEmergency = IsEmergency(equipment, article);
            if (isEmergency)
                equipmentName = " (" + Translations.EmergencyLightingOnly + ")";
            result.Name = $"{equipment.NoLamps}x {moduleName}{equipmentName}";

            var power = Math.Round(GetModulePower(module), 2);

            // The sum is over lamps per channel times lamp flux, the same as in
            // GetLampFluxFromLeo.
            var flux = Math.Round(module.Channels.Sum(c => c.Equipment.NoLamps * c.Lamp.LampData.Flux));
            if (equipmentCount > 5)
            {
                result.TechnicalInfo = $"{equipment.NoLamps * power}W | {equipment.NoLamps * flux}lm";
            }
            else
            {
                result.TechnicalInfo = $"{equipment.NoLamps * power}W \r\n{equipment.NoLamps * flux}lm";
            }
            return result;
        }

        /// <summary>
        /// The emergency flag comes from the first LEO, in data item order, whose fixed or optional
        /// lamp data uses equipment with the same ID. When no LEO uses it, the result is false.
        /// </summary>
        private bool IsEmergency(Equipment equipment, Article article)
        {
            var leos = article.GetDataItems().SelectMany(d => d.LEOList);
            foreach (var leo in leos)
            {
                if (leo.LampData != null && leo.LampData.Equip.ID == equipment.ID)
                {
                    return leo.LightEmittingSurface.Emergency;
                }
                if (leo.LampDataOptionals.Any())
                {
                    foreach (var lampData in leo.LampDataOptionals)
                    {
                        if (lampData.Equip.ID == equipment.ID)
                            return leo.LightEmittingSurface.Emergency;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A positive module load is used as is. Otherwise it is the sum over channels of lamps
        /// times lamp power: 2 lamps of 10 W plus 1 lamp of 5 W give 25.
        /// </summary>
        private double GetModulePower(Module module)
        {
            if (module.TotalLoad > 0)
            {
                return module.TotalLoad;
            }

            return module.Channels.Sum(c => c.Equipment.NoLamps * c.Lamp.LampData.Power);
        }

        /// <summary>
        /// The fallback is only run when the first value is null, empty or whitespace; callers pass
        /// language 0 as the fallback.
        /// </summary>
        private string GetLdiName(Func<string> value, Func<string> fallback)
        {
            var attemptedValue = value();
            return string.IsNullOrWhiteSpace(attemptedValue) ? fallback() : attemptedValue;
        }
    }
}
