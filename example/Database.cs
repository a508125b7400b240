/*
 * Commands on a luminaire database file. Each command opens a DBA on the path in args[0] inside a
 * DbaConnectionScope that is disposed when the command ends. The "add" forms save first and then
 * list, so the new entry appears in the listing. DbAddLuminaire parses the photometry file and
 * saves its lamp to get an ID. It then builds the article tree with NewArticle and saves that
 * article, which DbShow reads back through ULDEngine. Number and the int parses use the invariant
 * culture.
 */
using System.Data;
using System.Globalization;
using Structure;
using Structure.LumSearchDataAccess.DataStructure;
using StructureEnums;
using File = System.IO.File;
using ImportModule = Dial.PhotometrySuite.Import.Module;

namespace Example {
   internal static partial class Program {
      /// <summary>A new, empty luminaire database from the template.</summary>
      private static void DbNew(string[] args) {
         // The file is created from the template first, then opened to read the structure version
         // status from the new database.
         Helper.CreateNewDatabaseFromTemplate(args[0], false);
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         Console.WriteLine($"Created:          {args[0]} (structure version {scope.Dba.GetDatabaseStatus("MinRequiredDMTVersion", false)})");
      }

      /// <summary>
      /// Saves a luminaire: its lamp first (lamps are shared), then the article with one data item
      /// whose light-emitting object holds the photometry, the equipment and a link to the lamp.
      /// </summary>
      private static void DbAddLuminaire(string[] args) {
         // The bytes are read once: they are parsed here and also stored unchanged as the
         // article's photometry file.
         var photometryBytes = File.ReadAllBytes(args[3]);
         using var stream = new MemoryStream(photometryBytes);
         var photometry = ImportModule.CreatePhotometryParser(Dial.PhotometrySuite.Core.Public.LorReturnMode.CalculatedResult).Parse(stream);
         var lampSet = photometry.Equipments[0];

         using var scope = new DbaConnectionScope(new DBA(args[0]));
         // The file states the whole set (an absolute file's count is -1: one lamp); a lamp holds its own flux and power.
         var lampCount = Math.Max(lampSet.Count, 1);
         // Flux and power are split evenly per lamp; for example, a set of 2 lamps with 6000 lm
         // gives 3000 lm each. An absolute file's count of -1 becomes 1, so the whole value stays
         // on the one lamp.
         var lamp = new LampGeometry { LampData = new LampDataObj { Flux = lampSet.LuminousFlux / lampCount, Power = lampSet.ConnectedLoad / lampCount, ColorTemperature = lampSet.CCT, ColorIndex = lampSet.CRI } };
         lamp.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, LangID = 0, Content = lampSet.LampName });
         lamp.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.LampColor, LangID = 0, Content = lampSet.CCT });
         // SaveLamp returns the new ID, which is kept on the lamp. The lamp is then marked
         // LinkOnly before it goes into the article, just as the group is in DbGroups.
         lamp.ID = scope.Dba.SaveLamp(lamp, true);
         lamp.LinkOnly = true;

         // The article receives the per-lamp data through the lamp, but the set's total connected
         // load and the lamp count go to its equipment.
         var article = NewArticle(args[1], args[2], Path.GetFileName(args[3]), photometryBytes, lamp, lampCount, lampSet.ConnectedLoad);
         if (args.Length > 4) {
            // The optional fifth argument is a picture file; Structure.File is written out in full
            // because File here means System.IO.File.
            article.Picture = new Structure.File(Path.GetFileName(args[4]), File.ReadAllBytes(args[4]));
         }
         var id = scope.Dba.SaveSimpleLuminaire(article, forceRefresh: true);
         Console.WriteLine($"Saved:            luminaire {id} ({args[1]}, {args[2]}), lamp {lamp.ID}");
      }

      /// <summary>An article of one data item with one light-emitting object.</summary>
      internal static Article NewArticle(string number, string name, string photometryName, byte[] photometry, LampGeometry lamp, int lampCount, double load) {
         // Builds this tree: data item, light-emitting object (surface with the photometry file),
         // and under it a lamp set holding the equipment and the lamp. DbShow walks it back as
         // data item, LEOList, LightEmittingSurface and LampData. Number and name are set for
         // language 0, and the timestamps use local time.
         var article = new Article { InternalIdentifier = number, Manufacturer = "Example Lighting Ltd", TimeStamp = DateTime.Now, LastModified = DateTime.Now };
         article.SetNumber(0, number);
         article.SetName(0, name);
         article.Geometries.Add(new Geometry { NodeSubType = (int)GeometrySubType.DataItem, Shape3D = (int)Shape3D.Cuboid, SizeX = 0.6, SizeY = 0.6, SizeZ = 0.1 });
         article.MountingNode = new Mounting();
         var surface = new PhotometricGeometry { SizeX = 0.5, SizeY = 0.5 };
         surface.LDC = new Structure.File(photometryName, photometry);
         var lampSet = new GeometryCombi();
         // Equipment gets the lamp count and the total load, so DbShow reports the same values as
         // NoLamps and TotalLoad.
         lampSet.Geometries.Add(new Equipment(-1, lampCount, load));
         lampSet.Geometries.Add(lamp);
         var leo = new GeometryCombi();
         leo.Geometries.Add(surface);
         leo.GeometryCombis.Add(lampSet);
         article.GeometryCombis.Add(leo);
         return article;
      }

      /// <summary>The luminaire table of a database.</summary>
      private static void DbList(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         // One row per luminaire, with its node ID, article number and content text; the table is
         // disposed with the command.
         using var table = scope.Dba.GetLuminaireTable(forceRefresh: false);
         foreach (DataRow row in table.Rows) {
            Console.WriteLine($"{row["ArticleNodeID"],6}  {row["ArticleNumber"],-16} {row["Content"]}");
         }
         Console.WriteLine($"Luminaires:       {table.Rows.Count}");
      }

      /// <summary>Loads a luminaire and prints its tree, lamps, files and photometry.</summary>
      private static void DbShow(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         // The ID comes from DbList's first column.
         var article = scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[1], CultureInfo.InvariantCulture));
         Console.WriteLine($"Luminaire:        {article.ID} {article.GetNumber()} {article.GetName()} ({article.InternalIdentifier}, {article.Manufacturer})");
         foreach (var dataItem in ULDEngine.GetDataItems(article)) {
            Console.WriteLine(Invariant($"Data item:        {dataItem.Geo.SizeX} x {dataItem.Geo.SizeY} x {dataItem.Geo.SizeZ} m, {dataItem.LEOList.Count} LEO"));
            foreach (var leo in dataItem.LEOList) {
               var equipment = leo.LampData?.Equip;
               Console.WriteLine(Invariant($"  LEO:            {leo.LightEmittingSurface.SizeX} x {leo.LightEmittingSurface.SizeY} m, photometry {leo.LightEmittingSurface.LDC?.FileName}"));
               Console.WriteLine(Invariant($"  Equipment:      {equipment?.NoLamps} lamp(s), {equipment?.TotalLoad} W"));
               Console.WriteLine(Invariant($"  Lamp:           {leo.LampData?.Lamp?.ID} {leo.LampData?.Lamp?.GetName()} {leo.LampData?.Lamp?.LampData?.Flux} lm"));
               // The photometry is parsed again from the bytes stored in the database, so the
               // printed angles, LOR and maximum intensity reflect the saved file. LOR prints as a
               // percentage, for example 0.85 becomes "85.0 %".
               using var ldc = new MemoryStream(leo.LightEmittingSurface.LDC.BinaryContent);
               var photometry = ImportModule.CreatePhotometryParser(Dial.PhotometrySuite.Core.Public.LorReturnMode.CalculatedResult).Parse(ldc);
               Console.WriteLine(Invariant($"  Photometry:     {photometry.CAngles.Length} x {photometry.GAngles.Length} angles, LOR {photometry.LightOutputRatio:P1}, {photometry.Calculations.GetMaxIntensity():F0} cd max"));
            }
         }
         // Group names are read for language 0, and regions use their string form.
         Console.WriteLine($"Groups, regions:  {string.Join(", ", article.Groups.Select(g => g.GetName(0)))}; {string.Join(", ", article.Regions)}");
         foreach (var file in article.Files) {
            Console.WriteLine($"File:             {file.FileName} ({file.BinaryContent?.Length} bytes, {file.Checksum})");
         }
         Console.WriteLine(Invariant($"Luminaire flux:   {article.GetLuminaireLuminousFlux():F1} lm"));
      }
         /// <summary>Lists the lamps; with "add name flux power" saves a new lamp first.</summary>
      private static void DbLamps(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         // Adding needs five arguments, for example "lamps.dxb add T5 2600 28" for flux 2600 and
         // power 28. With fewer arguments, or any other word than "add", the command only lists.
         if (args.Length > 4 && args[1] == "add") {
            // Flux and power are parsed with Number, so "2600.5" works and "2600,5" throws.
            var lamp = new LampGeometry { LampData = new LampDataObj { Flux = Number(args[3]), Power = Number(args[4]) } };
            lamp.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, LangID = 0, Content = args[2] });
            Console.WriteLine($"Saved:            lamp {scope.Dba.SaveLamp(lamp, true)}");
         }
         using var table = scope.Dba.GetLampList(0, false, false);
         foreach (DataRow row in table.Rows) {
            Console.WriteLine($"Lamp:             {row["ID"]} {row["Name"]}, {row["Flux"]} lm, {row["Power"]} W, used {row["Used"]}x");
         }
         Console.WriteLine($"Lamps:            {table.Rows.Count}");
      }

      /// <summary>Lists regions and countries; with "add name code [...]" saves a region of those countries.</summary>
      private static void DbRegions(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         // Adding needs a name and at least one country code.
         if (args.Length > 3 && args[1] == "add") {
            var countries = scope.Dba.GetAllCountries(false);
            var region = new Region();
            region.SetName(0, args[2]);
            foreach (var code in args.Skip(3)) {
               // Codes are matched exactly against the existing countries. An unknown code is
               // saved as a new country whose name is the code itself, so the region can still
               // hold it.
               var country = countries.FirstOrDefault(c => c.CountryCode == code);
               if (country == null) {
                  country = new Country { CountryCode = code };
                  country.SetName(0, code);
                  scope.Dba.SaveCountry(country, false);
               }
               region.Countries.Add(country);
            }
            Console.WriteLine($"Saved:            region {scope.Dba.SaveRegion(region, false)}");
         }
         foreach (var region in scope.Dba.GetAllRegions(false)) {
            Console.WriteLine($"Region:           {region.ID} {region}");
         }
         Console.WriteLine($"Countries:        {string.Join(", ", scope.Dba.GetAllCountries(false).Select(c => c.CountryCode))}");
      }

      /// <summary>Lists the groups of the first kind; with "add name [luminaire id]" saves a group and puts the luminaire in it.</summary>
      private static void DbGroups(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         // The group is created as a first-kind group and named through a language-0 name entry.
         if (args.Length > 2 && args[1] == "add") {
            var group = new Group { NodeType = (int)NodeTypes.Group, NodeSubType = NodeSubType.Group1 };
            group.ContentList.Add(new NumberedObject { Content = new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)InfoTypes.Name, LangID = 0, Content = args[2] } });
            group.ID = scope.Dba.SaveGroup(group, true);
            Console.WriteLine($"Saved:            group {group.ID}");
            if (args.Length > 3) {
               // When a luminaire ID follows, that luminaire is loaded, the saved group is added
               // to it as a link, and the luminaire is saved again.
               var article = scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[3], CultureInfo.InvariantCulture));
               group.LinkOnly = true;
               article.Groups.Add(group);
               scope.Dba.SaveSimpleLuminaire(article, forceRefresh: false);
            }
         }
         foreach (var group in scope.Dba.GetGroupList(NodeSubType.Group1, 0)) {
            Console.WriteLine($"Group:            {group.ID} {group.GetName(0)}");
         }
      }

      /// <summary>Lists accessories; with "add number name [luminaire id]" saves one and offers it with the luminaire.</summary>
      private static void DbAccessories(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         // Adding needs a number and a name; the accessory stores both as language-0 entries.
         if (args.Length > 3 && args[1] == "add") {
            var accessory = new Accessory();
            accessory.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.ProductionItemNumber, LangID = 0, Content = args[2] });
            accessory.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, LangID = 0, Content = args[3] });
            var id = scope.Dba.SaveAccessory(accessory, false);
            Console.WriteLine($"Saved:            accessory {id}");
            if (args.Length > 4) {
               var articleId = int.Parse(args[4], CultureInfo.InvariantCulture);
               // A combination holding just this accessory is saved and offered with the
               // luminaire. All of the luminaire's combinations are then printed with their
               // accessory names.
               var combination = scope.Dba.SaveAccessoryCombination(new List<int> { id }, false, false);
               scope.Dba.SaveLuminaireAccessoryCombination(articleId, combination, false);
               foreach (var combinationId in scope.Dba.GetAccessoryCombinationsFromSelectedLuminaire(articleId, false)) {
                  var names = scope.Dba.GetAccessoriesFromCombination(combinationId, false).Select(a => scope.Dba.GetAccessory(a, false).GetName(0));
                  Console.WriteLine($"Combination:      {combinationId} of luminaire {articleId}: {string.Join(", ", names)}");
               }
            }
         }
         using var table = scope.Dba.GetAccessoryList(0);
         foreach (DataRow row in table.Rows) {
            // Every column of the row is printed, joined with commas.
            Console.WriteLine($"Accessory:        {string.Join(", ", row.ItemArray)}");
         }
         Console.WriteLine($"Accessories:      {table.Rows.Count}");
      }

      /// <summary>A luminaire's search attributes; with "name value" defines a text attribute and sets it.</summary>
      private static void DbAttributes(string[] args) {
         // The DBA is kept in its own variable because the attribute calls go through its
         // LumsearchDataAccess while the scope holds the connection.
         var dba = new DBA(args[0]);
         using var scope = new DbaConnectionScope(dba);
         var articleId = int.Parse(args[1], CultureInfo.InvariantCulture);
         if (args.Length > 3) {
            var attributes = dba.LumsearchDataAccess.GetAttributeList();
            // An attribute with the same replication ID keeps its ID; otherwise the next free ID
            // is taken. For example, IDs 3 and 7 give 8, and with no attributes DefaultIfEmpty(0)
            // gives 1.
            var id = attributes.FirstOrDefault(a => a.ReplicationId == args[2])?.Id ?? attributes.Select(a => a.Id).DefaultIfEmpty(0).Max() + 1;
            var attribute = new ArticleAttribute { Id = id, ReplicationId = args[2], LocalizedDisplayName = args[2], Type = AttributeType.String };
            // The text attribute is saved inside group 1, "General", before any value is set for
            // it.
            dba.LumsearchDataAccess.SaveAttributeGroups(new List<AttributeGroup> { new AttributeGroup { Id = 1, ReplicationId = "General", GroupDisplayName = "General", Attributes = { attribute } } });
            var value = dba.LumsearchDataAccess.GetLocalizedAttributeInitData(args[2], articleId);
            value.Data = args[3];
            // The value starts from the attribute's init data for this article, then gets the text
            // and is marked as a confirmed change before saving.
            value.DataState = DataState.ConfirmedChange;
            dba.LumsearchDataAccess.SaveAttributeData(value, articleId);
         }
         foreach (var attribute in dba.LumsearchDataAccess.GetAttributesByArticleId(articleId, false)) {
            Console.WriteLine($"Attribute:        {attribute.ReplicationId} ({attribute.Type}) = {attribute.Data}");
         }
      }

      /// <summary>
      /// Invariant parse, so "2600.5" works and "2600,5" throws FormatException.
      /// </summary>
      private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);
   }
}
