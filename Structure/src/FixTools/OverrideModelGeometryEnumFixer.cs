/*
 * Adds the new-style override geometry information to nodes that still carry only the old one.
 * FixIssue opens a DBA inside a connection scope and reads every Information row of type 32 or 69,
 * together with the parent ID it is linked under. It hands that table to the conversion step. That
 * step groups the rows by parent and creates one type-69 Information plus a Node link for each
 * parent that has a type-32 row but no type-69 row. Parents that already have type 69 are skipped,
 * so a second run adds nothing.
 */
using Dial.Data.OleDatabases;
using StructureEnums;
using System;
using System.Data;
using System.Linq;

namespace Structure.FixTools
{
    /// <summary>
    /// Converts override geometry infos (LuDaT --> LuRis) to the new general enum information.
    /// </summary>
    internal class OverrideModelGeometryEnumFixer : IIssueFixer
    {
        /// <summary>
        /// Both steps share one scoped connection, and the using block disposes the scope once the
        /// conversion returns or throws.
        /// </summary>
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var dbaScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                var currentInfos = GetCurrentInfoFromDbs(dbaScope.Dba);
                ConvertOverrideInfosToNewEnumInfos(dbaScope.Dba, currentInfos);
            }
        }

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.1");
        }

        private System.Data.DataTable GetCurrentInfoFromDbs(DBA dba)
        {
            // The inner join on ChildId yields one row per link, so an information linked under
            // two parents appears once for each parent and is judged per parent.
            var query = "SELECT Info.Id, InfoLink.ParentId, Info.NumericContent, Info.InformationTypeID FROM Information AS Info INNER JOIN InformationLink AS InfoLink ON Info.Id = InfoLink.ChildId WHERE Info.InformationTypeID = 32 OR Info.InformationTypeID = 69";
            var dt = dba.ExecuteDBQuery(query, new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>());
            return dt;
        }

        private void ConvertOverrideInfosToNewEnumInfos(DBA dba, System.Data.DataTable dt)
        {
            // Grouping by parent lets the check below see every old and new info under one node at
            // once.
            var groupedByLinkParentId = dt.Rows.Cast<System.Data.DataRow>().GroupBy(row => row.Field<int>("ParentId"));
            var oldEnumInfoTypeId = 32;
            var newEnumInfoTypeId = 69;
            foreach (var parentIdGroup in groupedByLinkParentId)
            {
                var infoTypes = parentIdGroup.Select(row => row.Field<int>("InformationTypeID"));
                // Only the first type-32 row of a parent is read; any further ones are ignored.
                var oldEnumOverrideInfo = parentIdGroup.FirstOrDefault(row => row.Field<int>("InformationTypeID") == oldEnumInfoTypeId);
                if (oldEnumOverrideInfo != null && !infoTypes.Contains(newEnumInfoTypeId))
                {// migration needed
                    var parentId = parentIdGroup.Key;
                    // Example: NumericContent 0.0 becomes LuDaT, while 1.0 or any other non-zero
                    // value becomes LuRis.
                    var overrideGeomEnumValue = oldEnumOverrideInfo.Field<double>("NumericContent").Equals(0.0) ? OverrideModelGeometryEnum.LuDaT : OverrideModelGeometryEnum.LuRis;

                    // The ID is fetched before saving so that the same value serves as the saved
                    // ID and as the link's child.
                    var infoId = dba.GetNextFreeID(StructureEnums.TableNames.Information.ToString());
                    var newEnumInformation = new Information { ID=infoId, InformationTypeID=newEnumInfoTypeId, NumericContent = (int)overrideGeomEnumValue, Content=String.Empty };
                    dba.SaveInformation(newEnumInformation, false);
                    dba.CreateLink(parentId, TableNames.Node, newEnumInformation.ID, TableNames.Information);
                }
            }
        }
    }
}
