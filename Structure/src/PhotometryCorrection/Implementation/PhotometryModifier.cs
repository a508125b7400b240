using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Structure.PhotometryCorrection.Interface;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Export.Public;
using Dial.PhotometrySuite.Import;
using Dial.PhotometrySuite.Import.Public;
using Import = Dial.PhotometrySuite.Import;
using Export = Dial.PhotometrySuite.Export;

namespace Structure.PhotometryCorrection.Implementation
{
    /// <summary>
    /// Parses LDT and IES photometry, converts relative files to absolute ones and corrects
    /// intensity tables. Exports keep the input's format: IES stays IES and every other type is
    /// written as LDT.
    /// </summary>
    public class PhotometryModifier : IPhotometryModifier
    {
        /// <summary>
        /// Trys to convert the Relative Photometery File to absolute (method is in IPhotometryData available)
        /// </summary>
        /// <param name="inputLdc">the File object of the ldc file</param>
        /// <param name="outputLdcFile">the converted File object or null if the input file is missing or the conversion has failed</param>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public bool TryConvertRelativeToAbsolute(Structure.File inputLdc, out Structure.File outputLdcFile, Int32 lorToleranceFactor)
        {
            outputLdcFile = null;

            // A tolerance of zero or less is rejected because no light output ratio could pass it.
            if (inputLdc == null || lorToleranceFactor <= 0)
            {
                return false;
            }

            using (var stream = new MemoryStream(inputLdc.BinaryContent))
            {
                var photometryParser = Import.Module.CreatePhotometryParser(LorReturnMode.ReturnUnchangedIfAbove100Percent);
                
                // A file that cannot be parsed returns false here.
                IPhotometryData photometryData;
                try
                {
                    photometryData = photometryParser.Parse(stream);
                }
                catch (Exception)
                {
                    return false;
                }

                // The light output ratio is a fraction, so it is scaled to percent. With a
                // tolerance of 5, a ratio of 0.96 gives 96 and passes, and 0.94 gives 94 and
                // fails.
                var lor = photometryData.ReadModel.LightOutputRatio * 100;
                if (Math.Abs(100 - lor) > lorToleranceFactor)
                {
                    return false;
                }
            }
            // Any conversion failure is turned into false with outputLdcFile left null.
            try
            {
                outputLdcFile = ConvertRelativeToAbsolute(inputLdc);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Trys to convert the Relative Photometery File to absolute, no LoR was checked (method is in IPhotometryData available)
        /// </summary>
        /// <param name="inputLdc">the File object of the ldc file</param>
        /// <param name="outputLdcFile">the converted File object or null if the input file is missing or the conversion has failed</param>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public bool TryConvertRelativeToAbsolute(Structure.File inputLdc, out Structure.File outputLdcFile)
        {
            outputLdcFile = null;

            if (inputLdc == null)
            {
                return false;
            }

            try
            {
                outputLdcFile = ConvertRelativeToAbsolute(inputLdc);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts the relative photometry file to an absolute photometry file
        /// </summary>
        /// <param name="inputLdc">the photometry file</param>
        /// <returns>the converted photometry file</returns>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private Structure.File ConvertRelativeToAbsolute(Structure.File inputLdc)
        {
            try
            {
                using (var contentStream = new MemoryStream(inputLdc.BinaryContent))
                {
                    var photometryParser = Import.Module.CreatePhotometryParser(LorReturnMode.ReturnUnchangedIfAbove100Percent);
                    // The type detector reads the stream before the parser reads the same stream;
                    // the parser then depends on the stream state the detector leaves behind.
                    var photometryType = Import.Module.CreateFileTypeDetector().GetPhotometryTypeByContent(contentStream);
                    var photometryData = photometryParser.Parse(contentStream);

                    photometryData.ConvertFromRelativeToAbsolute();

                    return ExportPhotometryAsStructureFileByFileType(inputLdc, photometryType, photometryData);
                }
            }
            catch (Exception ex)
            {
                // Every parse or export error comes out as an ArgumentException that wraps the
                // cause.
                throw new ArgumentException("Unable to parse the photometry file.", ex);
            }
        }

        /// <summary>
        /// Trys to correct the Absolute Photometery File
        /// </summary>
        /// <param name="inputLdcFile">the File object of the ldc file</param>
        /// <param name="outputLdcFile">the corrected File object</param>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        public bool TryCorrectITablesInAbsolutePhotometryFile(Structure.File inputLdcFile, out Structure.File outputLdcFile)
        {
            // Null throws, but parse failures return false with a null output.
            if (inputLdcFile == null)
            {
                throw new ArgumentNullException(nameof(inputLdcFile));
            }
            IPhotometryData correctedPhotometryData;
            double lor = 0;
            PhotometryFileType photometryType;

            try
            {
                photometryType = this.GetPhotometryFileTypeFromStructureFile(inputLdcFile);
                correctedPhotometryData = this.CorrectPhotometryFile(inputLdcFile.BinaryContent, ref lor);
            }
            catch (Exception)
            {
                outputLdcFile = null;
                return false;
            }

            // True only when a correction ran and returned a ratio within 0.005 of 1. If no
            // correction was needed, lor stays 0, so this returns false even though the output is
            // still produced.
            bool result = Math.Abs(lor - 1.0) < 0.005;

            // The export runs outside the try block, so export errors propagate to the caller.
            outputLdcFile = this.ExportPhotometryAsStructureFileByFileType(inputLdcFile, photometryType, correctedPhotometryData);

            return result;
        }

        /// <summary>
        /// Trys to correct the Absolute Photometery File
        /// </summary>
        /// <param name="contentStream">the file content</param>
        /// <param name="outputLdcFileAsByteArray">the file content as byte array</param>
        [SuppressMessage("ReSharper", "CognitiveComplexity")]
        public bool TryCorrectITablesInAbsolutePhotometryFile(MemoryStream contentStream, out byte[] outputLdcFileAsByteArray)
        {
            if (contentStream == null)
            {
                throw new ArgumentNullException(nameof(contentStream));
            }
            IPhotometryData correctedPhotometryData;
            double lor = 0;
            PhotometryFileType photometryType;

            try
            {
                // The detector and the parser read the same stream one after the other without
                // rewinding it.
                photometryType = Import.Module.CreateFileTypeDetector().GetPhotometryTypeByContent(contentStream);
                correctedPhotometryData = this.CorrectPhotometryFile(contentStream, ref lor);
            }
            catch (Exception)
            {
                outputLdcFileAsByteArray = null;
                return false;
            }

            // Same rule as the file overload: false when no correction was applied.
            bool result = Math.Abs(lor - 1.0) < 0.005;

            outputLdcFileAsByteArray = this.ExportPhotometryAsByteArrayByFileType(photometryType, correctedPhotometryData);

            return result;
        }

        /// <summary>
        /// Determines the photometry file type from a given file
        /// </summary>
        /// <param name="file">the file to determine the type for</param>
        /// <returns>the file type</returns>
        private PhotometryFileType GetPhotometryFileTypeFromStructureFile(Structure.File file)
        {
            // Throws ArgumentException with the parameter name as the message.
            if (file == null)
            {
                throw new ArgumentException(nameof(file));
            }
            PhotometryFileType type;

            using (MemoryStream contentStream = new MemoryStream(file.BinaryContent))
            {
                type = Import.Module.CreateFileTypeDetector().GetPhotometryTypeByContent(contentStream);
            }
            
            return type;
        }


        /// <summary>
        /// Determines if the given file is a relative or absolute photometry file
        /// </summary>
        /// <param name="structureFile">the file to be determined</param>
        /// <returns>true if the provided file is absolute, otherwise false</returns>
        public bool IsAbsolutePhotometry(Structure.File structureFile)
        {
            // Parse errors propagate as an ArgumentException, unlike the stream overload, which
            // returns false.
            var photometricData = this.ConvertStructureFiletoIPhotometryObject(structureFile);
            
            return photometricData.IsAbsolutePhotometry;
        }

        /// <summary>
        /// Determines if the given file is a relative or absolute photometry file
        /// </summary>
        /// <param name="contentStream">the file content</param>
        /// <returns>true if the provided file is absolute, otherwise false (also if the file could not be parsed at all)</returns>
        [SuppressMessage("ReSharper", "RedundantAssignment")]
        public bool IsAbsolutePhotometry(MemoryStream contentStream)
        {
            if (contentStream == null)
            {
                throw new ArgumentNullException(nameof(contentStream));
            }

            var photometryParser = Import.Module.CreatePhotometryParser(LorReturnMode.ReturnUnchangedIfAbove100Percent);
            try
            {
                var photometryData = photometryParser.Parse(contentStream);
                return photometryData.IsAbsolutePhotometry;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines if correction of the I-Tables is necessary in case of an absolute photometry file
        /// </summary>
        /// <param name="structureFile">>the file to be determined</param>
        /// <returns>true if the provided file is absolute and its I-Tables need a correction, otherwise false (also if the file could not be parsed at all)</returns>
        public bool IsCorrectionOfITablesInAbsolutePhotometryNecessary(Structure.File structureFile)
        {

            if (structureFile == null)
            {
                throw new ArgumentNullException(nameof(structureFile));
            }

            using (var contentStream = new MemoryStream(structureFile.BinaryContent))
            {
                return this.IsCorrectionOfITablesInAbsolutePhotometryNecessary(contentStream);
            }
        }

        /// <summary>
        /// Determines if correction of the I-Tables is necessary in case of an absolute photometry file
        /// </summary>
        /// <param name="contentStream">the file content</param>
        /// <returns>true if the provided file is absolute and its I-Tables need a correction, otherwise false (also if the file could not be parsed at all)</returns>
        [SuppressMessage("ReSharper", "RedundantAssignment")]
        public bool IsCorrectionOfITablesInAbsolutePhotometryNecessary(MemoryStream contentStream)
        {
            if (contentStream == null)
            {
                throw new ArgumentNullException(nameof(contentStream));
            }

            var photometryParser = Import.Module.CreatePhotometryParser(LorReturnMode.ReturnUnchangedIfAbove100Percent);
            try
            {
                var photometryData = photometryParser.Parse(contentStream);
                // 0.005 is the tolerance passed to the difference check, the same value used for
                // the correction.
                return photometryData.IsAbsolutePhotometry && photometryData.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts the Structure.File object to an IPhotometryData object
        /// </summary>
        /// <param name="structureFile">the structure file type object</param>
        /// <returns>an IPhotometryData object</returns>
        public IPhotometryData ConvertStructureFiletoIPhotometryObject(Structure.File structureFile)
        {
            if (structureFile == null)
            {
                throw new ArgumentNullException(nameof(structureFile));
            }
            // The parser keeps light output ratios above 100 percent unchanged instead of capping
            // them.
            IPhotometryParser photometryParser = Import.Module.CreatePhotometryParser(LorReturnMode.ReturnUnchangedIfAbove100Percent);
            IPhotometryData parsedPhotometryFile;

            try
            {
                using (var contentStream = new MemoryStream(structureFile.BinaryContent))
                {
                    parsedPhotometryFile = photometryParser.Parse(contentStream);
                }
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Was not able to parse the photometry file.", ex);
            }

            return parsedPhotometryFile;
        }

        /// <summary>
        /// checks the absolute photometry and corrects it if necessary
        /// </summary>
        /// <param name="contentStream">stream to get the photometry out of.</param>
        /// <param name="lor">the lor variable to be set.</param>
        private IPhotometryData CorrectPhotometryFile(MemoryStream contentStream, ref double lor)
        {
            IPhotometryData photometryData;
            IPhotometryParser photometryParser = Import.Module.CreatePhotometryParser(LorReturnMode.ReturnUnchangedIfAbove100Percent);

            photometryData = photometryParser.Parse(contentStream);

            // The table is rescaled only when it differs from the lamp flux by more than the
            // tolerance; otherwise lor keeps the caller's value.
            if (photometryData.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005))
            {
                lor = photometryData.ChangeLightDistribution.CorrectITableInCaseOfAbsPhotometry(0.005);
            }

            return photometryData;
        }

        /// <summary>
        /// checks the absolute photometry and corrects it if necessary
        /// </summary>
        /// <param name="byteContent">byte content of the file.</param>
        /// <param name="lor">the lor variable to be set.</param>
        private IPhotometryData CorrectPhotometryFile(byte[] byteContent, ref double lor)
        {
            using (var stream = new MemoryStream(byteContent))
            {
                return this.CorrectPhotometryFile(stream, ref lor);
            }
        }

        /// <summary>
        /// Exports the objetct as a structure file depending on the file type.
        /// </summary>
        /// <param name="photometryTypeByContent">The type of the photometry.</param>
        /// <param name="data">The data to be converted into a file.</param>
        /// <returns>byte array.</returns>
        private byte[] ExportPhotometryAsByteArrayByFileType(PhotometryFileType photometryTypeByContent, IPhotometryData data)
        {
            // Same format rule as the file overload: IES stays IES and every other type becomes
            // LDT, UTF-8 encoded.
            byte[] structureFileAsByteArray;
            if (photometryTypeByContent == PhotometryFileType.Ies)
            {
                IIesExport exporter = Export.Module.CreateIesExport(ReferenceSystem.Type_C);
                structureFileAsByteArray = exporter.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            else
            {
                ILdtExport exporter = Export.Module.CreateLdtExport();
                structureFileAsByteArray = exporter.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            return structureFileAsByteArray;
        }

        /// <summary>
        /// Exports the objetct as a structure file depending on the file type.
        /// </summary>
        /// <param name="originalFile">The original file which serves as a template for the new file</param>
        /// <param name="photometryTypeByContent">The type of the photometry.</param>
        /// <param name="data">The data to be converted into a file.</param>
        [Obsolete("Uses the obsolete BinaryFormatter. Please ensure EnableUnsafeBinaryFormatterSerialization is activated when this method is called", DiagnosticId = "SYSLIB0011", UrlFormat = "https://aka.ms/dotnet-warnings/SYSLIB0011")]
        private Structure.File ExportPhotometryAsStructureFileByFileType(Structure.File originalFile, PhotometryFileType photometryTypeByContent, IPhotometryData data)
        {
            if (originalFile == null)
            {
                throw new ArgumentNullException(nameof(originalFile));
            }
            // The clone keeps the original file's metadata; only its content is replaced. If Clone
            // returns something other than a File, the result is null.
            Structure.File structureFile = originalFile.Clone() as Structure.File;
            if (photometryTypeByContent == PhotometryFileType.Ies)
            {
                IIesExport exporter = Export.Module.CreateIesExport(ReferenceSystem.Type_C);
                if (structureFile != null) structureFile.BinaryContent = exporter.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            else
            {
                ILdtExport exporter = Export.Module.CreateLdtExport();
                if (structureFile != null) structureFile.BinaryContent = exporter.ExportAsByteArray(data, System.Text.Encoding.UTF8);
            }
            return structureFile;
        }
    }
}
