/*
 * Replaces an article's DcRotatable link with links to DcAdjustabilityAngle and
 * DcAdjustabilityDirection. FixIssue reads every distinct ArticleID from _ArticleStatus.
 * IsRotatableAndTiltableSet then checks whether a NodeLink row joins that article to the
 * DcRotatable node. For those articles, RemapDcAdjustability deletes that link and creates the two
 * new ones on the same open connection.
 */
using System;
using System.Data;
using Dial.Data.OleDatabases;
using StructureEnums;

namespace Structure.FixTools
{
	internal class DcAdjustabilityFixer : IIssueFixer
	{
		public void FixIssue(string pathToDatabaseToUpdate)
		{
			var productDatabaseAccess = new DBA(pathToDatabaseToUpdate);
			productDatabaseAccess.OpenDBConnection();

			string articleIdQuery = "SELECT DISTINCT ArticleID FROM _ArticleStatus";

			using (DataTable dtArticles = productDatabaseAccess.ExecuteDBQuery(articleIdQuery))
			{
				foreach (DataRow articleRow in dtArticles.Rows)
				{
					int nodeId = Convert.ToInt32(articleRow["ArticleID"]);

					if (this.IsRotatableAndTiltableSet(productDatabaseAccess, nodeId))
					{
						this.RemapDcAdjustability(productDatabaseAccess, nodeId);
					}
				}

				productDatabaseAccess.CloseDBConnection();
			}
		}

		public bool UpdateRequired()
		{
			return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.3.1");
		}

		private bool IsRotatableAndTiltableSet(DBA productDatabaseAccess, int articleNodeId)
		{
			const string sql = "SELECT DISTINCT * FROM NodeLink WHERE ParentID = [ParentID:] AND ChildID = [ChildID:]";
			var cmdParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("[ParentID:]", System.Data.OleDb.OleDbType.Integer, articleNodeId),
				new OleDatabaseCommandParameter("[ChildID:]", System.Data.OleDb.OleDbType.Integer, (int)CommonDataTypeIds.DcRotatable)
			};

			using (DataTable rows = productDatabaseAccess.ExecuteDBQuery(sql, cmdParams))
			{
				// Any matching row counts, so an article linked more than once is still reported
				// as set.
				return rows.Rows.Count > 0;
			}
		}

		/// <summary>
		/// Deletes every NodeLink row from the article to DcRotatable, then adds one link to each
		/// of the two adjustability nodes. It does not check whether those links already exist.
		/// </summary>
		private void RemapDcAdjustability(DBA dba, int articleNodeId)
		{
			const string sql = "DELETE FROM NodeLink WHERE ParentID = [ParentID:] AND ChildID = [ChildID:]";
			var deleteCmdParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("[ParentID:]", System.Data.OleDb.OleDbType.Integer, articleNodeId),
				new OleDatabaseCommandParameter("[ChildID:]", System.Data.OleDb.OleDbType.Integer, (int)CommonDataTypeIds.DcRotatable)
			};

			dba.ExecuteDBNonQuery(sql, deleteCmdParams);

			dba.CreateLink(articleNodeId, TableNames.NODE, (int)CommonDataTypeIds.DcAdjustabilityAngle, TableNames.NODE, 0);
			dba.CreateLink(articleNodeId, TableNames.NODE, (int)CommonDataTypeIds.DcAdjustabilityDirection, TableNames.NODE, 0);
		}
	}
}
