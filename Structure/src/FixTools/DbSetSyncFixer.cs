/*
 * Copies rows from a template database table into the product table wherever no matching row
 * exists yet, so subclasses can fill in missing reference data. Three shorthand overloads fill in
 * defaults and forward to the full method: the key column defaults to "ID" and the check columns
 * default to the insert columns. The full method reads every template row and builds a
 * parameterized existence query and an INSERT for it. It runs the INSERT only when that query
 * returns nothing.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
	internal abstract class DbSetSyncFixer : IIssueFixer
	{
		public abstract void FixIssue(string pathToDatabaseToUpdate);

		public abstract bool UpdateRequired();

		protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string idColumnn, string[] insertColumns)
		{
			this.SyncTableIfDbSetsAreMissing(prod, tpl, table, idColumnn, insertColumns, insertColumns);
		}

		protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string[] insertColumns)
		{
			this.SyncTableIfDbSetsAreMissing(prod, tpl, table, "ID", insertColumns, insertColumns);
		}

		protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string[] checkColumns, string[] insertColumns)
		{
			this.SyncTableIfDbSetsAreMissing(prod, tpl, table, "ID", checkColumns, insertColumns);
		}

		/// <summary>
		/// A match means equal values in every check column that is also an insert column. Example:
		/// check columns {ID, Name} and row (5, null) give "SELECT * FROM T WHERE ID=[ID:] AND Name
		/// IS NULL AND  1;" with one check parameter.
		/// </summary>
		protected void SyncTableIfDbSetsAreMissing(DBA prod, DBA tpl, string table, string idColumnn, string[] checkColumns, string[] insertColumns)
		{
			string columns = string.Join(", ", insertColumns);
			string tplSql = string.Format("SELECT {0} FROM {1}", columns, table);
			using (DataTable rows = tpl.ExecuteDBQuery(tplSql))
				foreach (DataRow row in rows.Rows)
				{
					// properties to query for existance / rows to get fresh id
					var insertColumnsSql = "INSERT INTO " + table + "(" + columns + ") VALUES (";
					var checkColumnsSql = "SELECT * FROM " + table + " WHERE ";
					var cmdParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
					var checkParams = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();

					var cmdInsertColumns = new string[insertColumns.Length];
					for (int i = 0; i < insertColumns.Length; ++i)
					{
						string insertColumn = insertColumns[i];
						object value = row[insertColumn];
						OleDbType type = OleDbType.Variant;
						cmdInsertColumns[i] = "["+insertColumn+":]";
						if (value is string)
						{
							type = OleDbType.VarWChar;
						}
						else if (value is int)
							type = OleDbType.Integer;

						cmdParams.Add(new OleDatabaseCommandParameter(cmdInsertColumns[i], type, value));
						if (checkColumns.Contains(insertColumns[i]))
						{
							// Null is tested with IS NULL and gets no parameter, since "= NULL"
							// never matches in SQL.
							if (value == null || value == DBNull.Value)
								checkColumnsSql += insertColumns[i] + " IS NULL AND ";
							else
							{
								checkColumnsSql += insertColumns[i] + "=" + cmdInsertColumns[i] + " AND ";
								checkParams.Add(new OleDatabaseCommandParameter(cmdInsertColumns[i], type, value));
							}
						}
					}
					// The constant 1 closes the trailing AND. When no insert column is a check
					// column, the WHERE is just 1, so the row is inserted only into an empty
					// table.
					checkColumnsSql += " 1;"; // It is an endless " AND "-chain otherweise
					insertColumnsSql += string.Join(", ", cmdInsertColumns);
					insertColumnsSql += ");";

					using (DataTable q = prod.ExecuteDBQuery(checkColumnsSql, checkParams, true))
						if (q.Rows.Count <= 0) // matching node not existing
						{
							// As some tables are not intended to be reused we give them a new ID, if needed
							if (!insertColumns.Any(x => x.Equals("ID")) && idColumnn == "ID")
							{
								int id = prod.GetNextFreeID(table, idColumnn, true);
								cmdParams.Add(new OleDatabaseCommandParameter("ID:", OleDbType.Integer, id));
								insertColumnsSql = "INSERT INTO " + table + "(" + columns + ", ID) VALUES (";
								insertColumnsSql += string.Join(", ", cmdInsertColumns);
								insertColumnsSql += ", [ID:]);";
							}

							// Insert node as it is missing
							prod.ExecuteDBNonQuery(insertColumnsSql, cmdParams, true);
						}
				}
		}
	}
}
