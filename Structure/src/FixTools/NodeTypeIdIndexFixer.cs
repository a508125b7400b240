/*
 * Creates index NodeTypeID on Node.NodeTypeID when the OLE DB schema lists no such index. The DBA
 * is built in the constructor, and FixIssue ignores its argument and uses that DBA. Errors while
 * creating the index are swallowed, and the connection is closed every time.
 */
using System.Data;
using System.Data.Common;

namespace Structure.FixTools;

public class NodeTypeIdIndexFixer : IIssueFixer
{
	private readonly DBA _dba;

	public NodeTypeIdIndexFixer(string pathToDatabaseToUpdate)
	{
		_dba = new DBA(pathToDatabaseToUpdate, syncWithDatafile: false);
	}

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		try
		{
			_dba.OpenDBConnection();
			_dba.ExecuteDBNonQuery("CREATE INDEX NodeTypeID ON Node (NodeTypeID);");
		}
		catch
		{
		}
		finally
		{
			_dba.CloseDBConnection();
		}
	}

	public bool UpdateRequired()
	{
		// A failed schema lookup counts as no update required.
		try
		{
			return !CheckIfIndexExists("NodeTypeID", "Node");
		}
		catch
		{
			return false;
		}
	}

	private bool CheckIfIndexExists(string indexName, string tableName)
	{
		// OLE DB Indexes restrictions are positional: index name third, table name fifth.
		string[] restrictionValues = new string[5]
		{
			null,
			null,
			indexName,
			null,
			tableName
		};
		_dba.OpenDBConnection();
		DataTable schema = _dba.OleDbConnection.GetSchema("Indexes", restrictionValues);
		_dba.CloseDBConnection();
		return schema.Rows.Count > 0;
	}
}
