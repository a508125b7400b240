using Dial.Data.OleDatabases;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;

namespace Structure
{
	/// <summary>
	/// Helpers that find, fill and delete translations in the language-dependent tables. Each
	/// public method leaves the connection as it found it: it opens the connection only if it was
	/// closed, and closes it again in a finally block.
	/// </summary>
	public static class LdiTableHelper
	{
		#region Enums
		/// <summary>
		/// Picks which table GetIncompleteLanguages checks. Any other value makes it throw
		/// ArgumentException.
		/// </summary>
		public enum LanguageDependentTable
		{
			LanguageDependentInformation = 0,
			SearchTable = 1
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Runs selectString once for each language and collects the languages whose count is above
		/// zero. The query must return a column named IdCount and bind the parameter placeholder
		/// [LangIdToCheck:]. Returns how many languages are incomplete, which is 0 when languageIds
		/// is empty.
		/// </summary>
		private static int GetIncompleteLanguages(string selectString,
													IEnumerable<int> languageIds,
													DBA databaseAccess,
													out List<int> incompleteLanguages)
		{
			// Record the state before opening, so the finally block only closes a connection this
			// method opened itself.
			bool wasAlreadyOpen = databaseAccess.State == ConnectionState.Open;
			incompleteLanguages = new List<int>();
			try
			{
				//Open connection, if it was closed
				if (!wasAlreadyOpen && databaseAccess.State != ConnectionState.Open)
				{
					databaseAccess.OpenDBConnection();
				}

				//For each language, check if there is an LDI that does not have a translation
				foreach (int languageId in languageIds)
				{
					//Setup command parameter + select string
					OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> sqlCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
					// The placeholder name, including its trailing colon, must match
					// [LangIdToCheck:] in the select string.
					sqlCommandParameters.Add(new OleDatabaseCommandParameter("LangIdToCheck:", OleDbType.Integer, languageId));

					//Execute select, add id to incomplete languages if there are entries left
					using (DataTable resultTable = databaseAccess.ExecuteDBQuery(selectString, sqlCommandParameters, false))
					{
						// COUNT always returns exactly one row, so reading Rows[0] is safe even
						// when nothing matches.
						if (Convert.ToInt32(resultTable.Rows[0]["IdCount"]) > 0)
						{
							incompleteLanguages.Add(languageId);
						}
					}
				}
			}
			finally
			{
				//If we opened the DBA, close it here
				if (!wasAlreadyOpen && databaseAccess.State != ConnectionState.Closed)
				{
					databaseAccess.CloseDBConnection();
				}
			}
			return incompleteLanguages.Count;
		}
		#endregion

		#region Public Methods, Empty Translation
		/// <summary>
		/// Counts the languages where a non-empty text in language 0 has no non-empty text in that
		/// language. A missing row and an empty row both count as untranslated. Rows whose
		/// language-0 text is itself empty are ignored. Returns how many languages were found, and
		/// lists them in incompleteLanguages.
		/// </summary>
		public static int HasTableEmptyTranslations(List<int> languageIds,
													DBA database,
													out List<int> incompleteLanguages)
		{
			// Record the state first, so the finally block closes the connection only if this
			// method opened it.
			bool wasAlreadyOpen = database.State == ConnectionState.Open;
			incompleteLanguages = new List<int>();

			//Create our select string
			const string SelectString = "SELECT COUNT(ID) AS IdCount FROM LanguageDependentInfo " +
										"WHERE LanguageID=0 " +
										"AND ID NOT IN (SELECT ID FROM LanguageDependentInfo WHERE LanguageID=[LangIdToCheck:] AND Content<>'') " +
										"AND Content<>''";

			//Make sure the DBA is open.
			if (!wasAlreadyOpen)
			{
				database.OpenDBConnection();
			}

			// The connection is opened before the try block, so a failure to open skips the
			// finally block and leaves nothing to close.
			try
			{
				//For each languageId, check if we still have LDIs that are not empty but have an empty translation.
				foreach (int languageId in languageIds)
				{
					//Setup command parameter
					OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> sqlCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
					sqlCommandParameters.Add(new OleDatabaseCommandParameter("LangIdToCheck:", OleDbType.Integer, languageId));

					//Execute Query
					using (DataTable resultTable = database.ExecuteDBQuery(SelectString, sqlCommandParameters, false))
					{
						// COUNT always yields exactly one row. For example, with languages {1, 2}
						// where only language 2 has gaps, incompleteLanguages is [2] and the
						// method returns 1.
						if (Convert.ToInt32(resultTable.Rows[0]["IdCount"]) > 0)
						{
							incompleteLanguages.Add(languageId);
						}
					}
				}
			}
			finally
			{
				//Make sure we close the connection again, if it was closed initially.
				if (!wasAlreadyOpen && database.State != ConnectionState.Closed)
				{
					database.CloseDBConnection();
				}
			}
			return incompleteLanguages.Count;
		}

		/// <summary>
		/// Deletes the rows with empty Content for each given language. Returns the total number of
		/// rows deleted across all the languages.
		/// </summary>
		public static int DeleteEmptyTranslations(List<int> languages, DBA database)
		{
			bool wasAlreadyOpen = database.State == ConnectionState.Open;
			// Accumulates the rows deleted over all the languages, so the caller gets one total.
			int deletedRows =0;
			try
			{
				//If the connection was not open, open it now
				if(!wasAlreadyOpen)
				{
					database.OpenDBConnection();
				}

				//Create our delete command
				const string DeleteCommand = "DELETE FROM LanguageDependentInfo WHERE LanguageID = [LangID:] AND Content = ''";
				
				foreach (int languageId in languages)
				{
					//Cast to character, so the QueryGenerator does not treat it as culture dependent
					char languageCharId = (char)languageId;

					//Setup command parameter
					OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> sqlCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
					sqlCommandParameters.Add(new OleDatabaseCommandParameter("LangId", OleDbType.Integer, languageCharId));

					//Execute Query
					deletedRows += database.ExecuteDBNonQuery(DeleteCommand, sqlCommandParameters, false);

				}
			}
			finally
			{
				//Make sure we close the connection again, if it was closed initially.
				if (!wasAlreadyOpen && database.State != ConnectionState.Closed)
				{
					database.CloseDBConnection();
				}
			}
			return deletedRows;
		}

		#endregion

		#region Public Methods, Fills
		/// <summary>
		/// Fills the missing rows using language 0 as the template.
		/// </summary>
		public static int FillLanguageDependentInfos(List<int> languageIds, DBA databaseAccess)
		{
			return FillLanguageDependentInfos(languageIds, 0, databaseAccess);
		}

		/// <summary>
		/// For each language, copies every template-language row whose ID has no row at all in that
		/// language. Existing rows are never overwritten, so running it twice copies nothing the
		/// second time. CopiedFrom records the template language. Returns the total number of rows
		/// inserted.
		/// </summary>
		public static int FillLanguageDependentInfos(List<int> languageIds, int templateLangId, DBA databaseAccess)
		{
			bool wasAlreadyOpen = databaseAccess.State == ConnectionState.Open;
			int rowsCopied = 0;
			try
			{
				//Open connection, if it was closed
				if (!wasAlreadyOpen && databaseAccess.State != ConnectionState.Open)
				{
					databaseAccess.OpenDBConnection();
				}

				foreach (int languageId in languageIds)
				{
					//Setup command parameter + insert string
					OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> sqlCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
					// Each placeholder appears once in the SQL. That is why the same value is
					// added twice under different names (…1: and …2:), one for each place it is
					// used.
					sqlCommandParameters.Add(new OleDatabaseCommandParameter("MissingLanguageID1:", OleDbType.Integer, languageId));
					sqlCommandParameters.Add(new OleDatabaseCommandParameter("TemplateLangID1:", OleDbType.Integer, templateLangId));
					sqlCommandParameters.Add(new OleDatabaseCommandParameter("TemplateLangID2:", OleDbType.Integer, templateLangId));
					sqlCommandParameters.Add(new OleDatabaseCommandParameter("MissingLanguageID2:", OleDbType.Integer, languageId));

					// The NOT IN subquery skips IDs that already have any row in the target
					// language, including rows whose Content is empty.
					const string InsertString = "INSERT INTO LanguageDependentInfo (ID, LanguageID, DialDefined, SortNo, LanguageDependentInfoTypeID, Content, CopiedFrom) " +
						 			"SELECT LanguageDependentInfo.ID, [MissingLanguageID1:] AS LanguageID, LanguageDependentInfo.DialDefined, LanguageDependentInfo.SortNo, LanguageDependentInfo.LanguageDependentInfoTypeID, LanguageDependentInfo.[Content], [TemplateLangID1:] As CopiedFrom FROM LanguageDependentInfo " +
						 			"WHERE LanguageDependentInfo.LanguageID=[TemplateLangID2:] AND ID NOT IN (SELECT DISTINCT LanguageDependentInfo.ID FROM LanguageDependentInfo WHERE LanguageDependentInfo.LanguageID=[MissingLanguageID2:]);";

					rowsCopied += databaseAccess.ExecuteDBNonQuery(InsertString, sqlCommandParameters, false);
				}
			}
			finally
			{
				//Make sure we close the connection again, if it was closed initially.
				if (!wasAlreadyOpen && databaseAccess.State != ConnectionState.Closed)
				{
					databaseAccess.CloseDBConnection();
				}
			}
			return rowsCopied;
		}
		#endregion

		#region Public Methods, LDI Table
		/// <summary>
		/// Checks for IDs that exist in language 0 but have no row at all in a given language.
		/// Empty translations still count as present here, unlike in HasTableEmptyTranslations.
		/// </summary>
		public static int GetIncompleteLanguages(LanguageDependentTable languageDependentTable,
													List<int> languageIds,
													DBA databaseAccess,
													out List<int> incompleteLanguages)
		{
			//Make the select string, it will be different, depending on which text we want to translate
			string selectString;
			switch (languageDependentTable)
			{
				case LanguageDependentTable.LanguageDependentInformation:
					selectString = "SELECT COUNT(ID) AS IdCount FROM LanguageDependentInfo " +
									"WHERE LanguageID=0 " +
									"AND ID NOT IN (SELECT ID FROM LanguageDependentInfo WHERE LanguageID=[LangIdToCheck:])";
					break;
				case LanguageDependentTable.SearchTable:
					selectString = "SELECT COUNT(ArticleNodeID) AS IdCount FROM SearchTable " +
									"WHERE LanguageID=0 " +
									"AND ID NOT IN (SELECT ID FROM SearchTable WHERE LanguageID=[LangIdToCheck:])";
					break;
				default:
					throw new ArgumentException();
			}
			// Fills incompleteLanguages and returns how many entries it holds.
			return GetIncompleteLanguages(selectString, languageIds, databaseAccess, out incompleteLanguages);
		}

		#endregion

		#region Search Criteria

		/// <summary>
		/// Writes one translation into the name LDI of the search criterion found by name and
		/// default value in language 0. Returns false for a negative language ID, or when saving
		/// fails. Returns true when no matching criterion is found, because nothing had to be
		/// written.
		/// </summary>
		private static bool UpdateSearchCriterion(DBA database, string dcName, string dcValueDefault, string dcValueTranslation, int languageId)
		{
			// Negative language IDs are rejected before any connection is opened.
			if (languageId < 0)
			{
				return false;
			}

			bool wasAlreadyOpen = database.State == ConnectionState.Open;

			//Make sure the DBA is open.
			if (!wasAlreadyOpen)
			{
				database.OpenDBConnection();
			}
			try
			{
				if (database.GetSearchCriterion(dcName, dcValueDefault, 0, false, out DesignCategory designCategory))
				{
					//We got the reference design category so we can get the translations from the LDI
					//Update the entry for the language id...
					LanguageDependentInformation ldi = designCategory.GetNameLDI();
					// An existing translation is overwritten and a missing one is added, so
					// importing the same line twice is harmless.
					if (ldi.Translations.ContainsKey(languageId))
					{
						ldi.Translations[languageId] = dcValueTranslation;
					}
					else
					{
						ldi.Translations.Add(languageId, dcValueTranslation);
					}
					// The save calls below persist the translations only when this flag is set.
					ldi.SaveTranslations = true;

					//...and save the changed LDI.
					if (!database.UpdateLanguageDependentInfo(ldi, false))
					{
						if (!database.SaveLanguageDependentInformation(ldi))
						{
							return false;
						}
					}
				}
			}
			finally
			{
				//Make sure we close the connection again, if it was closed initially.
				if (!wasAlreadyOpen && database.State != ConnectionState.Closed)
				{
					database.CloseDBConnection();
				}
			}
			return true;
		}

		/// <summary>
		/// <para>
		/// Processes the text line fed to it from the translation file and stores the translations into the database.
		/// </para>
		/// <para>
		/// Expects the text line to be formatted in the following way:
		/// &lt;Search criterion name&gt;;&lt;v1&gt;|&lt;v2&gt;|&lt;v3&gt;…;&lt;LangID&gt;;&lt;Search criterion translation&gt;
		/// Only the search criterion translation will be stored in the database.
		/// </para>
		/// </summary>
		/// <param name="database"></param>
		/// <param name="textLine">the text line from the translation file to process.</param>
		private static bool UpdateSearchCriterionFromTextLine(DBA database, string textLine)
		{
			// RemoveEmptyEntries drops empty fields. An empty value field therefore shifts the
			// language ID and the translation one index to the left, and the line ends up rejected
			// or misread.
			string[] splitNameValueSplit = textLine.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

			//In case the export file still uses the old format for search criteria, test for this here
			if (splitNameValueSplit.Length < 4)
			{
				// Lines with fewer than four fields, such as the older format or blank lines,
				// count as unsuccessful rather than raising an error.
				return false;
			}

			//Split the text into its constituents
			string dcName = splitNameValueSplit[0].Trim();
			string dcValueDefault = splitNameValueSplit[1].Trim();
			// The translation is taken from the fourth field. Any further fields after it are
			// ignored.
			string dcValueTranslation = splitNameValueSplit[3].Trim();

			//If we have no translation, do not continue
			if (string.IsNullOrEmpty(dcValueTranslation))
			{
				return false;
			}

			//Get the language id
			if (!int.TryParse(splitNameValueSplit[2], out int languageId))
			{
				return false;
			}

			//Update the search criterion
			return UpdateSearchCriterion(database, dcName, dcValueDefault, dcValueTranslation, languageId);
		}
		
		/// <summary>
		/// Imports a translation file line by line. Returns the number of lines that led to a
		/// successful update. Malformed lines are skipped and do not stop the import.
		/// </summary>
		public static int UpdateSearchCriteriaFromFile(string templateFilePath, DBA database, Encoding encoding)
		{
			bool wasAlreadyOpen = database.State == ConnectionState.Open;
			int successfulUpdates = 0;

			//Make sure the DBA is open.
			if (!wasAlreadyOpen)
			{
				// The connection is opened once for the whole file, so each line's update finds it
				// already open and does not reopen it.
				database.OpenDBConnection();
			}
			try
			{
				using (StreamReader sr = new StreamReader(templateFilePath, encoding))
				{
					//Go through the lines read from the file
					string currentLine;
					while ((currentLine = sr.ReadLine()) != null)
					{					
						if (UpdateSearchCriterionFromTextLine(database, currentLine))
						{
							successfulUpdates++;
						}
					}
				}
			}
			finally
			{
				//Make sure we close the connection again, if it was closed initially.
				if (!wasAlreadyOpen && database.State != ConnectionState.Closed)
				{
					database.CloseDBConnection();
				}
			}
			return successfulUpdates;
		}

		/// <summary>
		/// Uses Encoding.Default. On .NET Core and later, that is UTF-8.
		/// </summary>
		public static int UpdateSearchCriteriaFromFile(string templateFilePath, DBA database)
		{
			Encoding encoding = Encoding.Default;
			return UpdateSearchCriteriaFromFile(templateFilePath, database, encoding);
		}

		/// <summary>
		/// <para>
		/// Receives a list of text lines with search criteria from the translation file and stores the translations into the database.
		/// </para>
		/// <para>
		/// Expects the text lines to be formatted in the following way:
		/// &lt;Search criterion name&gt;;&lt;v1&gt;|&lt;v2&gt;|&lt;v3&gt;…;&lt;LangID&gt;;&lt;Search criterion translation&gt;
		/// Only the search criterion translation part will be stored in the database.
		/// </para>
		/// </summary>
		/// <param name="textBlock"></param>
		/// <param name="database"></param>
		/// <returns></returns>
		public static int UpdateSearchCriteriaFromText(string textBlock, DBA database)
		{
			int successfulUpdates = 0;
			// Splitting on both the '\r' and '\n' characters turns each CRLF into an extra empty
			// entry. That entry fails the field-count check and is not counted.
			string[] lines = textBlock.Split(Environment.NewLine.ToCharArray());
			foreach (string currentLine in lines)
			{
				if (UpdateSearchCriterionFromTextLine(database, currentLine))
				{
					successfulUpdates++;
				}
			}
			return successfulUpdates;
		}
		#endregion
	}
}
