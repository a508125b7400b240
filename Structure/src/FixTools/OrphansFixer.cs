/*
 * Detaches orphaned nodes and then runs the DBA cleanup routines, each step on its own connection.
 * CleanupNodes does all of its link deletions in one transaction, which is rolled back and
 * rethrown on failure. Because of that rethrow, CleanupDatabase runs only when CleanupNodes
 * succeeded. UpdateRequired always returns true.
 */
using System;
using System.Data;
using Dial.Data.OleDatabases;
using Structure;
using StructureEnums;

namespace Structure.FixTools;

internal class OrphansFixer : IIssueFixer
{
	public void FixIssue(string pathToDatabaseToUpdate)
	{
		CleanupNodes(pathToDatabaseToUpdate);
		CleanupDatabase(pathToDatabaseToUpdate);
	}

	private void CleanupNodes(string pathToDatabaseToUpdate)
	{
		DBA dBA = new DBA(pathToDatabaseToUpdate);
		try
		{
			dBA.OpenDBConnection();
			dBA.BeginTransaction();
			OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
			// The LEFT JOIN with ChildID null keeps nodes that no NodeLink row names as a child,
			// limited to IDs above 10.
			using (DataTable dataTable = dBA.ExecuteDBQuery("SELECT Node.ID AS NodeID, NodeType.[Label] AS NodeType FROM NodeType INNER JOIN (Node LEFT JOIN NodeLink ON Node.[ID] = NodeLink.[ChildID]) ON NodeType.ID = Node.NodeTypeID WHERE (((Node.ID)>10) AND ((NodeLink.ChildID) Is Null))", parameters, true))
			{
				for (int i = 0; i < dataTable.Rows.Count; i++)
				{
					int num = Convert.ToInt32(dataTable.Rows[i]["NodeID"]);
					// Each such orphan has its link under parent 0 removed.
					dBA.DeleteLink(0, num, TableNames.Node);
				}
				// After the orphans, every remaining sub-node of node 0 also loses its link to
				// node 0, inside the same transaction.
				foreach (Node subNode in dBA.GetSubNodes(0))
				{
					dBA.DeleteLink(0, subNode.Id, TableNames.Node);
				}
				dBA.EndTransaction();
			}
		}
		catch
		{
			dBA.RollBackTransaction();
			throw;
		}
		finally
		{
			dBA.CloseDBConnection();
		}
	}

	private void CleanupDatabase(string pathToDatabaseToUpdate)
	{
		DBA dBA = new DBA(pathToDatabaseToUpdate);
		try
		{
			dBA.OpenDBConnection();
			dBA.CleanUpUnusedInfos(forceRefresh: false);
			dBA.CleanUpDatabase();
		}
		finally
		{
			dBA.CloseDBConnection();
		}
	}

	public bool UpdateRequired()
	{
		return true;
	}
}
