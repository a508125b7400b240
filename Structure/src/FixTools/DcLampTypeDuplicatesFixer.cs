/*
 * Merges lamp types whose texts differ only in letter case into the one with the lowest ID.
 * FixIssue loads the lamp type list once, finds each case-insensitive group with more than one
 * entry, and passes every extra ID to CleanDuplicates. CleanDuplicates moves links from the
 * duplicate's node to the kept node, then deletes the duplicate's node, link and info rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.FixTools
{
	internal class DcLampTypeDuplicatesFixer : IIssueFixer
	{
		public void FixIssue(string pathToDatabaseToUpdate)
		{
			using (var productDbaConnectionScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
			{
				DBA productDba = productDbaConnectionScope.Dba;

				List<LanguageDependentInformation> lampTypes = productDba.GetLampTypeList(0);
				var handledNames = new HashSet<string>();

				foreach (var lampType in lampTypes)
				{
					// Each group is merged once: every ID other than the lowest is removed in one pass,
					// so the list does not need to be reloaded.
					if (handledNames.Add(lampType.Content.ToLower()) && lampTypes.Count(l => l.Content.ToLower().Equals(lampType.Content.ToLower())) > 1)
					{
						var ldIs = lampTypes.Where(l => l.Content.ToLower().Equals(lampType.Content.ToLower())).Select(d => d.ID).ToArray();

						// Example: "LED" with ID 7, "led" with ID 3 and "Led" with ID 9 give min
						// 3, so 7 and 9 are cleaned and 3 is kept.
						var min = ldIs.Min();

						foreach (var idToDelete in ldIs.Where(i => i != min))
						{
							this.CleanDuplicates(min, idToDelete, productDba);
						}
					}
				}
			}
		}


		public bool UpdateRequired()
		{
			return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.0");
		}

		private void CleanDuplicates(int ldiIdCorrect, int ldiIdToDelete, DBA dba)
		{
			// Both arguments are info IDs; the NodeLink and Node steps below work on their parent
			// node IDs found through LanguageDependentInfoLink.
			int parentId = this.GetParentId(ldiIdToDelete, dba);
			int correctParentId = this.GetParentId(ldiIdCorrect, dba);

			// The link from parent 2 must be removed before MapIds. MapIds rewrites every NodeLink
			// row pointing at the duplicate node, and would otherwise add a second link from 2 to
			// the kept node.
			this.DeleteFromNodeLinkTable(parentId, dba);
			this.MapIds(parentId, correctParentId, dba);
			this.CleanLinkTables(parentId, dba);

			var cmdParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, ldiIdToDelete)
			};

			string sql = "DELETE FROM LanguageDependentInfo WHERE ID = [ID:]";
			dba.ExecuteDBNonQuery(sql, cmdParams);
		}

		private int GetParentId(int id, DBA dba)
		{
			string sql = "SELECT * FROM LanguageDependentInfoLink WHERE ChildID = [ChildID:]";
			var cmdParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, id)
			};
			using (DataTable dtChildren = dba.ExecuteDBQuery(sql, cmdParams))
			{
				// Returns 0 when the info has no link row, and only the first row's ParentID when
				// there are several.
				int ret = 0;
				if (dtChildren.Rows.Count > 0)
				{
					ret = Convert.ToInt32(dtChildren.Rows[0]["ParentID"]);
				}
				return ret;
			}
		}

		private void DeleteFromNodeLinkTable(int id, DBA dba)
		{
			string sql = "DELETE FROM NodeLink WHERE ParentID = 2 AND ChildID = [ChildID:]";
			var cmdParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, id)
			};
			dba.ExecuteDBNonQuery(sql, cmdParams);
		}

		private void MapIds(int oldId, int newId, DBA dba)
		{
			string sql = "UPDATE NodeLink SET ChildID = [NewID:] WHERE ChildID = [ChildID:]";
			var cmdParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("[NewID:]", OleDbType.Integer, newId),
				new OleDatabaseCommandParameter("[ChildID:]", OleDbType.Integer, oldId)
			};
			dba.ExecuteDBNonQuery(sql, cmdParams);
		}

		/// <summary>
		/// Deletes the duplicate node and its link to the info row; the same parameter collection
		/// serves both statements.
		/// </summary>
		private void CleanLinkTables(int id, DBA dba)
		{
			const string NodeSql = "DELETE FROM Node WHERE ID = [ID:]";
			const string LdiSql = "DELETE FROM LanguageDependentInfoLink WHERE ParentID = [ID:]";
			var cmdParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("[ID:]", OleDbType.Integer, id)
			};
			dba.ExecuteDBNonQuery(NodeSql, cmdParams);
			dba.ExecuteDBNonQuery(LdiSql, cmdParams);
		}
	}
}
