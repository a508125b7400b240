/*
 * Capitalises the slash-separated parts of each LumDistType text using the row's own culture, then
 * rewrites them joined by " / ". Rows whose parts already all start with an upper-case letter are
 * left alone. All updates share one transaction, and any failure rolls it back and is swallowed,
 * so the upgrade goes on with the table unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using Dial.Data.OleDatabases;

namespace Structure.FixTools
{
	public class LumDistTypeFixer : IIssueFixer
	{
		private readonly DBA _dba;

		public LumDistTypeFixer(string pathToDatabaseToUpdate)
		{
			_dba = new DBA(pathToDatabaseToUpdate, false);
		}

		/// <summary>
		/// ToTitleCase upper-cases the first letter of each word and lower-cases the rest, but
		/// leaves words that are entirely upper case unchanged. For example, "wide beam" becomes
		/// "Wide Beam".
		/// </summary>
		private static void ConvertFirstCharToUpper(IList<string> strings, TextInfo textInfo)
		{
			for (int i = 0; i < strings.Count; i++)
			{
				if (!string.IsNullOrEmpty(strings[i]))
				{
					strings[i] = textInfo.ToTitleCase(strings[i]);
				}
			}
		}

		#region IIssueFixer Implementation

		public void FixIssue(string pathToDatabaseToUpdate)
		{
			try
			{
				_dba.OpenDBConnection();
				using (var table = _dba.ExecuteDBQuery("SELECT * FROM LumDistType;", null, false))
				{
					//Look in each LumDistType
					_dba.BeginTransaction();
					foreach (var row in table.Rows.Cast<System.Data.DataRow>())
					{
						//Check the beginning letter
						var id = (int)row["ID"];
						var langId = (int)row["LanguageID"];
						var type = row["Content"].ToString();
						// For example, "direct/indirect" splits into "direct" and "indirect" and
						// is later written back as "Direct / Indirect".
						var splitValues = type.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
						if (!Array.TrueForAll(splitValues, x => char.IsUpper(x[0])))
						{
							//fix it
							var culture = CultureInfo.GetCultureInfo(langId);
							ConvertFirstCharToUpper(splitValues, culture.TextInfo);
							type = string.Join(" / ", splitValues);

							_dba.ExecuteDBNonQuery("UPDATE LumDistType SET LumDistType.Content = [Content:] WHERE ID = [Id:] AND LanguageID = [LangId:];", new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
							{
								new OleDatabaseCommandParameter("Content", OleDbType.LongVarWChar, type),
								new OleDatabaseCommandParameter("Id", OleDbType.Integer, id),
								new OleDatabaseCommandParameter("LangId", OleDbType.Integer, langId)
							}, true);
						}
					}

					_dba.EndTransaction();
				}
			}
			catch
			{
				_dba.RollBackTransaction();
			}
			finally
			{
				_dba.CloseDBConnection();
			}
		}

		public bool UpdateRequired()
		{
			return 28 > Helper.PreviousDatabaseVersion;
		}

		#endregion IIssueFixer Implementation
	}
}
