/*
 * Holds raw photometry bytes and offers static helpers that parse such bytes with the photometry
 * parser in PhotometrySum LOR mode. An instance is filled from a file, which is read as text and
 * re-encoded as ASCII, or from a byte array, and it can render that content as a polar LDC chart
 * image. The static methods classify a photometry as absolute (A), relative (R) or unknown (U),
 * derive a luminaire shape size, and convert a stored LDT to absolute form inside a database
 * transaction. Relative classification depends on a LOR tolerance stored in the tool settings,
 * which is written with a default of 3 the first time it is missing.
 */
namespace Structure
{
    using Dial.Dialux.extern_legacy;
    using Dial.Dialux.UnifiedLuminaireData;
    using Dial.IO;
    
    using Dial.PhotometrySuite.Charts;
    using Dial.PhotometrySuite.Charts.DataImpl;
    using Dial.PhotometrySuite.Charts.DataInterface;
    using Dial.PhotometrySuite.Charts.Public;
    using Dial.PhotometrySuite.Core.Public;
    using Dial.PhotometrySuite.Gfx.Factory;
    using Dial.PhotometrySuite.Import;
    using Dial.PhotometrySuite.Import.Public;
    using Dial.Security.Cryptography;
    using Structure.IO;
    using Structure.IO.FileEntities.Base;
    using Structure.PhotometryCorrection.Implementation;
    using Structure.PhotometryCorrection.Interface;
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using StructureEnums;

    public class Photometry
    {
        public const string DefaultLorToleranceFactor = "3";
        public static int DefaultPhotometrySize;

        /// <summary>
        /// Shared by all instances; GetPictureAsImage copies these settings on each call and
        /// overrides only the canvas dimensions.
        /// </summary>
        public static IPolarLdcSettings PolarLdcSettings { get; set; }

        public Photometry()
        {
            FileName = string.Empty;
        }

        public Photometry(string fileName)
        {
            FileContent = ReadPhotometryFile(fileName);
            FileName = fileName;
        }

        /// <summary>
        /// Keeps a reference to the caller's array, unlike LoadByteArray, which clones it.
        /// </summary>
        public Photometry(byte[] fileData)
        {
            FileName = string.Empty;
            FileContent = fileData;
        }

        public Photometry(byte[] fileData, string fileName)
        {
            FileContent = fileData;
            FileName = fileName;
        }

        public string FileName { get; set; }

        public byte[] FileContent { get; private set; }

        /// <summary>
        /// A null or empty name is ignored, leaving the current content and name unchanged.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                FileContent = ReadPhotometryFile(fileName);
                FileName = fileName;
            }
        }

        public void LoadByteArray(byte[] fileData)
        {
            // The clone means later edits to the caller's array do not reach FileContent; null
            // input throws a NullReferenceException.
            FileContent = (byte[])fileData.Clone();
            FileName = string.Empty;
        }

        public void LoadByteArray(byte[] fileData, string fileName)
        {
            FileContent = (byte[])fileData.Clone();
            FileName = fileName;
        }

        private byte[] ReadPhotometryFile(string fileName)
        {
            // The empty check comes first, and both argument checks throw before the file system
            // is touched; a path that does not exist raises FileNotFoundException.
            if (fileName == string.Empty)
            {
                throw new ArgumentException();
            }

            if (fileName == null)
            {
                throw new ArgumentNullException();
            }

            if (!System.IO.File.Exists(fileName))
            {
                throw new FileNotFoundException();
            }

            // File.ReadAllText detects the encoding itself, then ASCII encoding turns any
            // character outside ASCII into '?'.
            return new ASCIIEncoding().GetBytes(System.IO.File.ReadAllText(fileName));
        }

        public System.Drawing.Image GetPictureAsImage(int pictureSize)
        {
            return this.GetPictureAsImage(pictureSize, GfxFormat.Bmp);
        }

        /// <summary>
        /// The chart is drawn on a square canvas, for example pictureSize 300 gives 300 by 300, and
        /// encoded in the given format; the overload above uses Bmp.
        /// </summary>
        public System.Drawing.Image GetPictureAsImage(int pictureSize, GfxFormat imageFormat)
        {
            System.Drawing.Image image;
            IPhotometryParser parser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.PhotometrySum);

            using (var inputStreamLdt = new MemoryStream(this.FileContent))
            {
                var photometry = parser.Parse(inputStreamLdt);

                var polarLdc = new PolarLdcSettings(PolarLdcSettings)
                {
                    Dimensions = new CanvasSize(pictureSize, pictureSize)
                };

                var polarLdcChart = Dial.PhotometrySuite.Charts.Module.Charts.CreatePolarLdcChart(photometry, polarLdc);

                // The image is read from a stream that is left open, because GDI+ may go back to
                // that stream for as long as the image is in use.
                var outputStreamImage = new MemoryStream(new GfxFactory(imageFormat).SaveToByteArray(polarLdcChart.Create(imageFormat)));
                image = System.Drawing.Image.FromStream(outputStreamImage);
            }

            return image;
        }

        /// <summary>
        /// Gets the Type of the photometry from a photometry <see cref="byte[]"/> array.
        /// </summary>
        /// <param name="bytes">photometry.</param>
        /// <param name="fileName">The file name.</param>
        /// <returns>
        /// The <see cref="PhotometryMeasurementType"/>.
        /// </returns>
        public static PhotometryMeasurementType GetPhotometryType(byte[] bytes, string fileName)
        {
            // Any exception from parsing or from the tolerance check is swallowed and execution
            // falls through to U, so an unreadable file and an out-of-tolerance file give the same
            // result.
            try
            {
                using (var inputStreamLdt = new MemoryStream(bytes))
                {
                    IPhotometryParser parser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.PhotometrySum);
                    IPhotometryData photometry = parser.Parse(inputStreamLdt);

                    if (photometry.IsAbsolutePhotometry)
                    {
                        return (PhotometryMeasurementType.A);
                    }

                    // The LOR is a fraction and is scaled to percent before the check, for example
                    // 0.985 becomes 98.5.
                    return IsWithinLorToleranceFactor(photometry.ReadModel.LightOutputRatio * 100)
                    ? PhotometryMeasurementType.R
                    : PhotometryMeasurementType.U;
                }
            }
            catch (Exception)
            {
            }

            return (PhotometryMeasurementType.U);
        }

        /// <summary>
        /// With throwsException true the same classification runs but parser exceptions reach the
        /// caller; with false it delegates to the swallowing overload.
        /// </summary>
        public static PhotometryMeasurementType GetPhotometryType(byte[] bytes, string fileName, bool throwsException)
        {
            if (throwsException == true)
            {
                using (var inputStreamLdt = new MemoryStream(bytes))
                {
                    IPhotometryParser parser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.PhotometrySum);
                    IPhotometryData photometry = parser.Parse(inputStreamLdt);

                    if (photometry.IsAbsolutePhotometry)
                    {
                        return (PhotometryMeasurementType.A);
                    }

                    return IsWithinLorToleranceFactor(photometry.ReadModel.LightOutputRatio * 100)
                    ? PhotometryMeasurementType.R
                    : PhotometryMeasurementType.U;
                }
            }
            else
            {
                return GetPhotometryType(bytes, fileName);
            }
        }

        /// <summary>
        /// Returns false both for relative photometries and for input that fails to parse.
        /// </summary>
        public static bool IsAbsolutePhotometry(byte[] photometry)
        {
            using (var inputStreamLdt = new MemoryStream(photometry))
            {
                IPhotometryParser parser = Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.PhotometrySum);
                try
                {
                    var photometric = parser.Parse(inputStreamLdt);
                    return (photometric.IsAbsolutePhotometry);
                }
                catch (Exception)
                {
                }
            }

            return (false);
        }

        /// <summary>
        /// The shape ID comes from the LDC data and the dimensions from a light-emitting object
        /// loaded from the same bytes; X, Y and Z are always copied, whatever the shape.
        /// </summary>
        public static LeoShapeSize GetLeoShapeSize(byte[] ldcRawData)
        {
            LeoShapeSize size = new LeoShapeSize();

            LdcData ldc = Helper.GetLdcDataFromByteArray(ldcRawData);
            var lightEmittingObj = new LightEmittingObjClass();
            lightEmittingObj.LoadFromSafearray(ldcRawData);
            var lightEmittingObjSize = lightEmittingObj.Size;

            size.Shape2DId = ldc.Shape2DId;
            size.X = (decimal)lightEmittingObjSize.m_X;
            size.Y = (decimal)lightEmittingObjSize.m_Y;
            size.Z = (decimal)lightEmittingObjSize.m_Z;

            switch (ldc.Shape2DId)
            {
                // For shape 1, when one axis is zero, width and length come from the other two:
                // X=0, Y=1200, Z=80 gives Width 80 and Length 1200; Y=0 gives Width X and Length
                // Z; otherwise X and Y are used.
                case 1:
                    if (lightEmittingObjSize.m_X.Equals(0))
                    {
                        size.Width = (decimal)lightEmittingObjSize.m_Z;
                        size.Length = (decimal)lightEmittingObjSize.m_Y;
                    }
                    else if (lightEmittingObjSize.m_Y.Equals(0))
                    {
                        size.Width = (decimal)lightEmittingObjSize.m_X;
                        size.Length = (decimal)lightEmittingObjSize.m_Z;
                    }
                    else
                    {
                        size.Width = (decimal)lightEmittingObjSize.m_X;
                        size.Length = (decimal)lightEmittingObjSize.m_Y;
                    }

                    break;
                // For shape 2 only Diameter is set, and it is taken from X.
                case 2:
                    size.Diameter = (decimal)lightEmittingObjSize.m_X;
                    break;
                // Every other shape ID gets zero width, length and diameter, while X, Y and Z keep
                // their values.
                default:
                    size.Length = 0;
                    size.Width = 0;
                    size.Diameter = 0;
                    break;
            }

            return size;
        }

        private static bool IsWithinLorToleranceFactor(double ldcLor)
        {
            // A missing option is filled with "3" and written back, so later calls read the stored
            // value.
            if (!(ToolSettingsAccess.GetOption("LORtoleranceFactor") is object LORTolerance))
            {
                LORTolerance = DefaultLorToleranceFactor;
                ToolSettingsAccess.SetOption("LORtoleranceFactor", LORTolerance);
            }

            const int DefaultTolerance = 100;
            try
            {
                // The LOR passes when its distance from 100 is not above the tolerance: with
                // tolerance 3, 98.5 passes (1.5), 97 passes (exactly 3), and 90 fails (10).
                int tolerance = Convert.ToInt32(LORTolerance, System.Globalization.CultureInfo.InvariantCulture);
                if (Math.Abs(DefaultTolerance - ldcLor) > tolerance)
                {
                    return false;
                }

                return true;
            }
            catch
            {
                // Since the string that reads from the TsettingsTable is partly creating an exception that it can't convert the string to
                // an Integer
                return false;
            }
        }

        /// <summary>
        /// Stores an absolute copy of an LDT under a new name, then re-saves the original and
        /// deletes its links, all inside one transaction.
        /// </summary>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static void SetAbsoluteLdtIndicator(Structure.File file, DBA dba)
        {
            // The check is case-insensitive because the name is lowered first, so "A.LDT" passes.
            if (!file.FileName.ToLower().EndsWith("ldt"))
            {
                throw new ArgumentException("Setting absolute indicator is only possible on LDTs", nameof(file));
            }

            // The flag keeps the finally block from ending a transaction that has already been
            // rolled back.
            bool failed = false;
            try
            {
                dba.BeginTransaction();
                var changedLdt = Photometry.SetAbsoluteIndicator(file.BinaryContent);
                var clonedFile = (Structure.File)file.Clone();
                clonedFile.BinaryContent = changedLdt;
                // "_abs" is inserted before the last dot, so "lamp.ldt" becomes "lamp_abs.ldt".
                clonedFile.FileName = file.FileName.Insert(file.FileName.LastIndexOf(".", StringComparison.Ordinal), "_abs");
                dba.SaveFileWithoutNode(clonedFile, true, true);

                // The ID is set to -1 before SaveFile, and DeleteLinks receives file.ID as it
                // stands after that save.
                file.ID = -1;
                dba.SaveFile(file, true);
                dba.DeleteLinks(file.ID, true);
            }
            catch (Exception)
            {
                // The exception is passed on to the caller after rollback.
                failed = true;
                dba.RollBackTransaction();
                throw;
            }
            finally
            {
                if (!failed)
                {
                    dba.EndTransaction();
                }
            }
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static byte[] SetAbsoluteIndicator(byte[] binaryContent)
        {
            // Wraps the bytes in a File so the overload below can hand them to the modifier.
            return Photometry.SetAbsoluteIndicator(new Structure.File(binaryContent));
        }

        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public static byte[] SetAbsoluteIndicator(Structure.File ldtFile)
        {
            var modifier = new PhotometryModifier();

            // The returned bytes are the content of whatever output file the modifier produces.
            modifier.TryConvertRelativeToAbsolute(ldtFile, out Structure.File outputFile);

            return outputFile.BinaryContent;
        }

        /// <summary>
        /// Replaces the first non-empty field after the first one with "-1" when the line has more
        /// than two fields. For example, "1  1000 1" split on a space gives ["1","","1000","1"],
        /// pos ends at 2, and the result is "1  -1 1", because empty fields survive the join.
        /// </summary>
        private static bool ChangeAbsoluteIesIndicatorInLine(char[] separator, string line, out string result)
        {
            result = line;
            string[] values = line.Split(separator);
            if (values.Length > 2)
            {
                int pos = 1;
                for (; string.IsNullOrEmpty(values[pos]); pos++)
                {
                }

                values[pos] = "-1";
                result = string.Join(" ", values);
                return true;
            }

            return false;
        }

        /// <summary>
        /// lineNo is 1-based, and a value above the line count throws; carriage returns are
        /// stripped before splitting on '\n'.
        /// </summary>
        private static string SetLine(string text, int lineNo, string value)
        {
            string[] lines = text.Replace("\r", "").Split('\n');
            if (lines.Count() < lineNo)
            {
                throw new ArgumentException("lineNo is higher than the linecount of the text", nameof(lineNo));
            }

            lines[lineNo - 1] = value;
            // Lines are rejoined with Environment.NewLine, so the text comes back with the
            // platform's line endings whatever it used before.
            return lines.Aggregate((aggregate, next) => aggregate + Environment.NewLine + next);
        }
    }
}
