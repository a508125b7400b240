/*
 * Writes two fixed French texts into LanguageDependentInfo for language ID 1036, updating the row
 * when that ID and language already exist and inserting it otherwise. Errors go into the caller's
 * list rather than being thrown, so the upgrade carries on.
 */
namespace Structure.FixTools;

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

public class FrenchTranslationsFixer : IIssueFixer
{
	#region Private DataMembers

	private DBA _dba;
	private readonly List<ErrorItem> _errors;

	#endregion Private DataMembers
	#region Constructor
	/// <summary>
	/// The list belongs to the caller; this class only appends to it.
	/// </summary>
	public FrenchTranslationsFixer(List<ErrorItem> errors)
	{
		_errors = errors;
	}
	#endregion Constructor
	#region IIssueFixer Implementation

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		// A missing or empty path does nothing and records no error.
		if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate)) return;

		_dba = new DBA(pathToDatabaseToUpdate, false);

		try
		{
			_dba.OpenDBConnection();
			Upsert("LanguageDependentInfo", "Encastré", "140", "1036");
			Upsert("LanguageDependentInfo", "Plafonnier", "137", "1036");
		}
		catch (Exception e)
		{
			_errors.Add(new ErrorItem(e, "Exception occurred in FrenchTranslationsFixer"));
		}
		finally
		{
			if (_dba.State == ConnectionState.Open) _dba.CloseDBConnection();
		}
	}

	private void Upsert(string dataTable, string value, string id, string languageId)
	{
		var sqlIsPresent = $"Select * from {dataTable} where ID = {id} and LanguageID = {languageId}";
		var sqlUpdate = $"UPDATE {dataTable} SET Content = '{value}' WHERE ID = {id} AND LanguageID = {languageId}";
		var sqlInsert = $"Insert into {dataTable} (ID, LanguageID, DialDefined, SortNo, Content) values ({id}, {languageId}, 1, 0, '{value}') ";
		// Because of this existence check, running the fixer again updates the existing row rather
		// than inserting another one.
		using var table = _dba.ExecuteDBQuery(sqlIsPresent, null, false);
		if (table.Rows.Count > 0)
		{
			_dba.ExecuteDBNonQuery(sqlUpdate, null, false);
			return;
		}
		_dba.ExecuteDBNonQuery(sqlInsert, null, false);
	}

	public bool UpdateRequired()
	{
		// Runs only when the stored previous database version is below 27.
		return 27 > Helper.PreviousDatabaseVersion;
	}

	#endregion
}
