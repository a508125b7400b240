/*
 * Deletes every LS_AttributeValues row that belongs to an attribute in the "MountingType"
 * attribute group. FixIssue opens the connection and GetAttributeGroupId finds the group rows by
 * internal name. GetLs_Attributes collects the AttributeIDs of all attributes in those groups. One
 * DELETE is then run per attribute ID before the connection is closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
	internal class DeleteLsMountingTypeAttributes : IIssueFixer
	{
		public void FixIssue(string pathToDatabaseToUpdate)
		{
			var productDatabaseAccess = new DBA(pathToDatabaseToUpdate);
			productDatabaseAccess.OpenDBConnection();

			using (DataTable attributeGroupId = GetAttributeGroupId(productDatabaseAccess, "MountingType"))
			{
				var attributeIds = this.GetLs_Attributes(attributeGroupId, productDatabaseAccess);

				try
				{
					// Any exception ends the loop without a report, so attributes after the
					// failing one keep their values; the connection is still closed in finally.
					foreach (var attributeId in attributeIds)
					{
						var deleteLsAttributeValues = string.Format("DELETE FROM LS_AttributeValues WHERE AttributeID = {0};", attributeId);
						productDatabaseAccess.ExecuteDBNonQuery(deleteLsAttributeValues, null, true);
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					productDatabaseAccess.CloseDBConnection();
				}
			}
		}

        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.5.1");
        }

        /// <summary>
        /// Returns the query result table for the caller to dispose; it holds several rows if more
        /// than one group has this internal name.
        /// </summary>
        private static DataTable GetAttributeGroupId(DBA dba, string groupName)
		{
			DataTable result;
			using (var connectionScope = new DbaConnectionScope(dba))
			{
				string sql = "SELECT AttributeGroupID FROM LS_AttributeGroup WHERE InternalName = [InternalName:];";
				var cmdParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
				{
					new OleDatabaseCommandParameter("[InternalName:]", OleDbType.VarWChar, groupName)
				};
				result = connectionScope.Dba.ExecuteDBQuery(sql, cmdParams);
			}
			return result;
		}

		private List<int> GetLs_Attributes(DataTable attributeGroupId, DBA productDatabaseAccess)
		{
			var list = new List<int>();
			using (var connectionScope = new DbaConnectionScope(productDatabaseAccess))
			{
				try
				{
					foreach (DataRow dataRow in attributeGroupId.Rows)
					{
						string sql = string.Format("SELECT AttributeID FROM LS_Attribute WHERE AttributeGroupId = {0};", dataRow["AttributeGroupId"]);
						using (var attributeTable = connectionScope.Dba.ExecuteDBQuery(sql))
						{
                            // Cast<int> requires the column values to be boxed int. Any failure is
                            // written to the console, and the IDs gathered from earlier groups are
                            // still returned.
                            var attributeIds = attributeTable.Rows.OfType<DataRow>()
                                .Select(row => row["AttributeID"])
                                .Cast<int>()
                                .ToList();

							list.AddRange(attributeIds);
						}
					}
				}
				catch (Exception ex)
				{
                    Console.WriteLine(ex);
				}
				return list;
			}
		}
	}
}
