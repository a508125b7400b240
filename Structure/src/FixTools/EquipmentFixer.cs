/*
 * Moves the equipment links of a geometry combi that has two or more of them under a new optional
 * combi node. One query returns each pair of a type 2/subtype 0 node (LeoGC) and its type
 * 2/subtype 0 child (EqGC) that itself has type 1/subtype 1 children. The pairs are grouped per
 * LeoGC. Each group of two or more is rewired inside its own transaction, with log entries written
 * before and after.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using StructureEnums;

namespace Structure.FixTools
{
	internal class EquipmentFixer : IIssueFixer
	{
		public void FixIssue(string pathToDatabaseToUpdate)
		{
			using (var productDbaConnectionScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
			{
				// The INNER JOIN to Node_2 drops any EqGC without a type 1/subtype 1 child, so
				// such children are never counted or moved.
				const string sql = @"SELECT Node.ID AS LeoGC, Node_1.ID AS EqGC, Count(Node_2.ID) AS Anzahl
                    FROM (((Node INNER JOIN NodeLink ON Node.ID = NodeLink.ParentID) 
                    INNER JOIN Node AS Node_1 ON NodeLink.ChildID = Node_1.ID) 
                    INNER JOIN NodeLink AS NodeLink_1 ON Node_1.ID = NodeLink_1.ParentID) 
                    INNER JOIN Node AS Node_2 ON NodeLink_1.ChildID = Node_2.ID
                    WHERE (((Node_1.NodeTypeID)=2) AND ((Node_1.NodeSubTypeID)=0) 
                    AND ((Node.NodeTypeID)=2) AND ((Node.NodeSubTypeID)=0) 
                    AND ((Node_2.NodeTypeID)=1) AND ((Node_2.NodeSubTypeID)=1))
                    GROUP BY Node.ID, Node_1.ID ORDER BY Node.ID;";

				using (var equipmentTable = productDbaConnectionScope.Dba.ExecuteDBQuery(sql))
				{
					Dictionary<int, List<int>> combiId2EquipmentIdListDict = new Dictionary<int, List<int>>();
					foreach (DataRow dataRow in equipmentTable.Rows)
					{
						int leoGc = Convert.ToInt32(dataRow["LeoGC"]);
						int eqGc = Convert.ToInt32(dataRow["EqGC"]);

						List<int> value;
						// The first EqGC for a LeoGC creates its list; later rows for the same
						// LeoGC append to it.
						if (!combiId2EquipmentIdListDict.TryGetValue(leoGc, out value))
						{
							combiId2EquipmentIdListDict[leoGc] = new[] { eqGc }.ToList();
							continue;
						}
						value.Add(eqGc);
					}

					foreach (var key in combiId2EquipmentIdListDict.Keys)
					{
						// Example: rows (10, 21), (10, 22) and (11, 30) give {10: [21, 22], 11:
						// [30]}. Only 10 is rewired, ending with 10 linked to the new optional
						// node and that node linked to 21 and 22.
						if (combiId2EquipmentIdListDict[key].Count >= 2)
						{
							var optionalCombi = new GeometryCombiOptional();
							productDbaConnectionScope.Dba.AddLoggingInformation(LoggingEvent.NEW_ARTICLE, Application.ProductVersion, "Example Corp", "GeometryCombi " + key + " has multiple equipments", false);
							productDbaConnectionScope.Dba.BeginTransaction();
							int optCombiId = productDbaConnectionScope.Dba.SaveGeometryCombiOptional(optionalCombi, true);
							productDbaConnectionScope.Dba.CreateLink(key, TableNames.NODE, optCombiId, TableNames.NODE, 0, true);
							foreach (int eqId in combiId2EquipmentIdListDict[key])
							{
								productDbaConnectionScope.Dba.DeleteLink(key, eqId, TableNames.NODE, true);
								productDbaConnectionScope.Dba.CreateLink(optCombiId, TableNames.NODE, eqId, TableNames.NODE, 0, true);
							}
							productDbaConnectionScope.Dba.AddLoggingInformation(LoggingEvent.DC_OPTIONAL_EQ, Application.ProductVersion, "Example Corp", "GeometryCombi " + key + ": equipments are optional now", true);
							productDbaConnectionScope.Dba.EndTransaction();
						}
					}
				}
				return;
			}
		}

		public bool UpdateRequired()
		{
			// Runs for databases last opened with a version older than 3.4.0.6.
			return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.4.0.6");
		}
	}
}
