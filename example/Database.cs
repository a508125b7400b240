using System.Data;
using System.Globalization;
using Structure;
using StructureEnums;
using File = System.IO.File;
using ImportModule = Dial.PhotometrySuite.Import.Module;

namespace Example {
   internal static partial class Program {
      /// <summary>A new, empty luminaire database from the template.</summary>
      private static void DbNew(string[] args) {
         Helper.CreateNewDatabaseFromTemplate(args[0], false);
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         Console.WriteLine($"Created:          {args[0]} (structure version {scope.Dba.GetDatabaseStatus("MinRequiredDMTVersion", false)})");
      }

      /// <summary>
      /// Saves a luminaire: its lamp first (lamps are shared), then the article with one data item
      /// whose light-emitting object holds the photometry, the equipment and a link to the lamp.
      /// </summary>
      private static void DbAddLuminaire(string[] args) {
         var photometryBytes = File.ReadAllBytes(args[3]);
         using var stream = new MemoryStream(photometryBytes);
         var photometry = ImportModule.CreatePhotometryParser(Dial.PhotometrySuite.Core.Public.LorReturnMode.CalculatedResult).Parse(stream);
         var lampSet = photometry.Equipments[0];

         using var scope = new DbaConnectionScope(new DBA(args[0]));
         var lamp = new LampGeometry { LampData = new LampDataObj { Flux = lampSet.LuminousFlux, Power = lampSet.ConnectedLoad, ColorTemperature = lampSet.CCT, ColorIndex = lampSet.CRI } };
         lamp.LangDepInfos.Add(new LanguageDependentInformation { DialDefined = 1, InformationTypeID = (int)LanguageDependentInfoTypes.Name, LangID = 0, Content = lampSet.LampName });
         lamp.ID = scope.Dba.SaveLamp(lamp, true);
         lamp.LinkOnly = true;

         var article = NewArticle(args[1], args[2], Path.GetFileName(args[3]), photometryBytes, lamp, lampSet.Count, lampSet.ConnectedLoad);
         if (args.Length > 4) {
            article.Files.Add(new Structure.File(Path.GetFileName(args[4]), File.ReadAllBytes(args[4])) { NodeSubType = 60, FileCategory = 1 });
         }
         var id = scope.Dba.SaveSimpleLuminaire(article, forceRefresh: true);
         Console.WriteLine($"Saved:            luminaire {id} ({args[1]}, {args[2]}), lamp {lamp.ID}");
      }

      /// <summary>An article of one data item with one light-emitting object.</summary>
      internal static Article NewArticle(string number, string name, string photometryName, byte[] photometry, LampGeometry lamp, int lampCount, double load) {
         var article = new Article { InternalIdentifier = number, Manufacturer = "Example Lighting Ltd", TimeStamp = DateTime.Now, LastModified = DateTime.Now };
         article.SetNumber(0, number);
         article.SetName(0, name);
         article.Geometries.Add(new Geometry { NodeSubType = (int)GeometrySubType.DataItem, SizeX = 0.6, SizeY = 0.6, SizeZ = 0.1 });
         var surface = new PhotometricGeometry { SizeX = 0.5, SizeY = 0.5 };
         surface.LDC = new Structure.File(photometryName, photometry);
         var lampSet = new GeometryCombi();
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
         using var table = scope.Dba.GetLuminaireTable(forceRefresh: false);
         foreach (DataRow row in table.Rows) {
            Console.WriteLine($"{row["ArticleNodeID"],6}  {row["ArticleNumber"],-16} {row["Content"]}");
         }
         Console.WriteLine($"Luminaires:       {table.Rows.Count}");
      }

      /// <summary>Loads a luminaire and prints its tree, lamps, files and photometry.</summary>
      private static void DbShow(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         var article = scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[1], CultureInfo.InvariantCulture));
         Console.WriteLine($"Luminaire:        {article.ID} {article.GetNumber()} {article.GetName()} ({article.InternalIdentifier}, {article.Manufacturer})");
         foreach (var dataItem in ULDEngine.GetDataItems(article)) {
            Console.WriteLine(Invariant($"Data item:        {dataItem.Geo.SizeX} x {dataItem.Geo.SizeY} x {dataItem.Geo.SizeZ} m, {dataItem.LEOList.Count} LEO"));
            foreach (var leo in dataItem.LEOList) {
               var equipment = leo.LampData?.Equip;
               Console.WriteLine(Invariant($"  LEO:            {leo.LightEmittingSurface.SizeX} x {leo.LightEmittingSurface.SizeY} m, photometry {leo.LightEmittingSurface.LDC?.FileName}"));
               Console.WriteLine(Invariant($"  Equipment:      {equipment?.NoLamps} lamp(s), {equipment?.TotalLoad} W"));
               Console.WriteLine(Invariant($"  Lamp:           {leo.LampData?.Lamp?.ID} {leo.LampData?.Lamp?.GetName()} {leo.LampData?.Lamp?.LampData?.Flux} lm"));
            }
         }
         foreach (var file in article.Files) {
            Console.WriteLine($"File:             {file.FileName} ({file.BinaryContent?.Length} bytes, {file.Checksum})");
         }
         Console.WriteLine(Invariant($"Luminaire flux:   {article.GetLuminaireLuminousFlux():F1} lm"));
      }
   }
}
