/*
 * Splits lamp geometry nodes that several parent geometries share, so each extra parent gets its
 * own copy. FixIssue queries parent and lamp pairs for LampData with absolute photometry, groups
 * them by lamp geometry and passes each group of more than one row to FixMultipleFakeLamp. Errors
 * go into the caller-supplied _errors list instead of being thrown. The connection is closed only
 * if it is still open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Structure;
using StructureEnums;

namespace Structure.FixTools;

internal class MultipleUsedFakelampFixer : IIssueFixer
{
	private readonly List<ErrorItem> _errors;

	private string _pathToDatabase;

	public MultipleUsedFakelampFixer(List<ErrorItem> errors)
	{
		_errors = errors;
	}

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
		{
			return;
		}
		_pathToDatabase = pathToDatabaseToUpdate;
		DBA dba = new DBA(_pathToDatabase, syncWithDatafile: false);
		try
		{
			dba.OpenDBConnection();
			using DataTable dataTable = dba.ExecuteDBQuery("SELECT Node.ID AS ParentGeometry, Link.ParentID AS LampGeometry FROM Node INNER JOIN (NodeLink INNER JOIN (LampData INNER JOIN Link ON LampData.ID = Link.ChildID) ON NodeLink.ChildID = Link.ParentID) ON Node.ID = NodeLink.ParentID WHERE (((Link.ChildTableNameID)=12) AND ((LampData.IsAbsolutePhotometry)=1) AND ((Node.NodeTypeID)=2) AND ((Node.NodeSubTypeID)=0)) ORDER BY Link.ParentID;");
			dataTable.Rows.Cast<DataRow>().GroupBy((DataRow row) => row["LampGeometry"]).Where((IGrouping<object, DataRow> group) => group.Count() > 1)
				.ToList()
				.ForEach(delegate(IGrouping<object, DataRow> rows)
				{
					FixMultipleFakeLamp(rows, dba);
				});
		}
		catch (Exception exception)
		{
			_errors.Add(new ErrorItem(exception, "Exception occured in MultipleUsedFakelampFixer."));
		}
		finally
		{
			if (dba.State == ConnectionState.Open)
			{
				dba.CloseDBConnection();
			}
		}
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger("3.7.99.9", Helper.LastOpenendWithDmsVersion) && !Helper.IsSecondVersionBigger("3.8.1.0", Helper.LastOpenendWithDmsVersion);
	}

	/// <summary>
	/// The first parent in the group keeps the original lamp, and every further parent gets a
	/// freshly saved copy that replaces its link. For example, with lamp 40 used by parents 5, 8
	/// and 9, parent 5 keeps 40 while 8 and 9 each get a new lamp. A key that is not a boxed int
	/// throws and lands in the outer catch.
	/// </summary>
	private void FixMultipleFakeLamp(IGrouping<object, DataRow> fakeLampsWithParentNodes, DBA dba)
	{
		int num = (int)fakeLampsWithParentNodes.Key;
		IEnumerable<int> enumerable = fakeLampsWithParentNodes.ToList().Select((DataRow row) => int.Parse(row["ParentGeometry"].ToString()));
		try
		{
			LampGeometry lampUsingFileCache = dba.GetLampUsingFileCache(num);
			foreach (int item in enumerable.Skip(1))
			{
				int num2 = -1;
				try
				{
					// The copy is saved before the transaction begins, so rollback cannot remove
					// it. The catch therefore deletes it whenever num2 shows that it was created.
					num2 = dba.SaveLamp(lampUsingFileCache, true);
					dba.BeginTransaction();
					dba.DeleteLink(item, num, TableNames.Node);
					dba.CreateLink(item, TableNames.Node, num2, TableNames.Node);
					dba.EndTransaction();
				}
				catch (Exception exception)
				{
					string details = "Exception in MultipleUsedFakelampFixer. Could not fix LampNode " + lampUsingFileCache.ID;
					_errors.Add(new ErrorItem(exception, details));
					dba.RollBackTransaction();
					if (num2 > 0)
					{
						dba.DeleteLamp(num2, removeTrace: true, forceRefresh: false);
					}
				}
			}
		}
		catch (Exception exception2)
		{
			_errors.Add(new ErrorItem(exception2, "Exception occured in MultipleUsedFakelampFixer. While transaction."));
		}
	}
}
