/*
 * Repairs stored photometry files whose intensity table disagrees with the lamp flux. It reads
 * active LDC entries whose lower-cased file name ends in "ldt" or "ies", loads each file's bytes
 * from the file cache and parses them. It keeps only absolute-photometry data that fails the 0.005
 * tolerance check, corrects the intensity table in place, re-exports it in the same format and
 * saves it onto the linked file node. Per-file failures are gathered and reported as one ErrorItem
 * after the connection closes; a failure outside that loop is reported on its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Dial.PhotometrySuite.Core.Public;
using Dial.PhotometrySuite.Export;
using Dial.PhotometrySuite.Import;
using StructureEnums;

namespace Structure.FixTools
{
    internal class AbsPhotometryITableFixer : DbSetSyncFixer
    {
        /// <summary>
        /// Error list owned by the caller; this fixer only appends to it.
        /// </summary>
        private readonly List<ErrorItem> _errors;

        public AbsPhotometryITableFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public override void FixIssue(string pathToDatabaseToUpdate)
        {
            var dba = new DBA(pathToDatabaseToUpdate);

            var listOfProblematicLdcs = new List<string>();

            try
            {
                dba.OpenDBConnection();

                // Deferred LINQ: nothing runs until the foreach below enumerates it, while the
                // connection is open. Each Select wraps the previous anonymous object, so later
                // steps reach earlier values through x.x.x chains. The Tag is parsed as the
                // file-cache id.
                var brokenLdc = dba
                    .GetLDCItems(returnWithInactive: false)
                    .Select(ldcItem => new { ldcItem, ldcFileName = ldcItem.Value.ToLower() })
                    .Where(x => x.ldcFileName.EndsWith("ldt") || x.ldcFileName.EndsWith("ies"))
                    .Select(x => new { x, fileNameId = x.ldcItem.Key })
                    .Select(x => new { x, fileNodeId = GetFileNodeId(dba, x.fileNameId) })
                    .Select(x => new { x, fileContent = dba.GetFileContentUsingFileCache(int.Parse(x.x.x.ldcItem.Tag.ToString()), false) })
                    .Select(x => new { x, ldcData = GetLdcData(x.fileContent, x.x.x.x.ldcFileName) })
                    .Where(x => x.ldcData is { IsAbsolutePhotometry: true } && x.ldcData.ChangeLightDistribution.DoesIdOmegaDifferFromLampFlux(0.005))
                    .Select(x => new { x.x.x.fileNodeId, x.x.x.x.x.ldcFileName, x.ldcData });

                // Exceptions thrown while the query is enumerated happen outside the inner try.
                // Examples are a non-numeric Tag or a missing Link row. They reach the outer catch
                // and stop the remaining files.
                foreach (var ldc in brokenLdc)
                {
                    try
                    {
                        var fileToUpdate = dba.GetFile(ldc.fileNodeId, false, false);
                        // Mutates the parsed data, so the export below writes the corrected table.
                        ldc.ldcData.ChangeLightDistribution.CorrectITableInCaseOfAbsPhotometry(0.005);

                        byte[] exportedPhotometryData;
                        if (ldc.ldcFileName.EndsWith("ldt"))
                        {
                            exportedPhotometryData = ExportLdt(ldc.ldcData);
                        }
                        else if (ldc.ldcFileName.EndsWith("ies"))
                        {
                            exportedPhotometryData = ExportIes(ldc.ldcData);
                        }
                        else
                        {
                            continue;
                        }

                        // Replaces the file's bytes with the export in the same format as the file
                        // name.
                        fileToUpdate.BinaryContent = exportedPhotometryData;
                        dba.SaveFile(fileToUpdate, false);
                    }
                    catch (Exception e)
                    {
                        // Collected rather than thrown so that one bad file does not stop the
                        // others.
                        var error = $"Failed to fix ldc '{ldc.ldcFileName}'. " +
                                    $"Exception: {e.Message}";

                        listOfProblematicLdcs.Add(error);
                    }
                }
            }
            catch (Exception ex)
            {
                var error = $"AbsPhotometryITableFixer failed: {ex.Message}";
                _errors.Add(new ErrorItem(ex, error));
            }
            finally
            {
                // Runs even when opening the connection failed.
                dba.CloseDBConnection();

                if (listOfProblematicLdcs.Any())
                {
                    // Joins the messages with newlines, so "a" and "b" become "a\nb". The Any
                    // guard is needed because Aggregate without a seed throws on an empty
                    // sequence.
                    var errorMessage = listOfProblematicLdcs
                        .Aggregate((aggregate, err) => $"{aggregate}\n{err}");

                    _errors.Add(new ErrorItem(new Exception(errorMessage), errorMessage));
                }
            }
        }

        public override bool UpdateRequired()
        {
            // Runs based on Helper.IsSecondVersionBigger for the last-opened version against
            // 3.10.3.0.
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.10.3.0");
        }

        /// <summary>
        /// Returns the ParentId of the Link row whose child is this id in the FILE table. First
        /// throws when no row exists; with several rows, the first row returned wins.
        /// </summary>
        private static int GetFileNodeId(DBA dba, int filenameId)
        {
            var query = $"SELECT ParentId FROM Link Where ChildTableNameId = {(int)TableNameId.FILE} AND ChildId = {filenameId}";

            using (var dataTable = dba.ExecuteDBQuery(query))
            {
                return dataTable
                    .Rows
                    .OfType<DataRow>()
                    .Select(row => row.Field<int>("ParentId"))
                    .First();
            }
        }

        /// <summary>
        /// Parses with LorWildCard mode. On any failure it logs an ErrorItem and returns null so
        /// the caller skips the file. The stream is disposed on both paths.
        /// </summary>
        private IPhotometryData? GetLdcData(byte[] ldc, string ldcFileName)
        {
            try
            {
                using var ldcStream = new MemoryStream(ldc);
                return Dial.PhotometrySuite.Import.Module.CreatePhotometryParser(LorReturnMode.LorWildCard).Parse(ldcStream);
            }
            catch (Exception e)
            {
                _errors.Add(new ErrorItem(e, $"AbsPhotometryITableFixer: failed to read ldc '{ldcFileName}'"));
                return null;
            }
        }

        /// <summary>
        /// Both exports write text as UTF-8 bytes.
        /// </summary>
        private static byte[] ExportLdt(IPhotometryData ldcData)
        {
            return Dial.PhotometrySuite.Export.Module.CreateLdtExport().ExportAsByteArray(ldcData, Encoding.UTF8);
        }
        
        private static byte[] ExportIes(IPhotometryData ldcData)
        {
            return Dial.PhotometrySuite.Export.Module.CreateIesExport().ExportAsByteArray(ldcData, Encoding.UTF8);
        }
    }
}
