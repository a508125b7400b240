/*
 * Writes three Content entries into LanguageDependentInfo for language 1053, under IDs 136, 138
 * and 141. FixIssue returns without action when the path is empty or the file is missing.
 * Otherwise it opens the connection and calls Upsert for each entry, which updates the row for
 * that ID and language if one exists and inserts it if not. Any exception is recorded in the error
 * list handed to the constructor. The connection is closed afterwards only if it is open.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Structure.FixTools
{
    public class SwedishTranslationsFixer : IIssueFixer
    {
        private DBA _dba;

        private readonly List<ErrorItem> _errors;

        /// <summary>
        /// The caller's list is held by reference, so errors added here are visible to the caller
        /// after FixIssue returns.
        /// </summary>
        public SwedishTranslationsFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }

        public void FixIssue(string pathToDatabaseToUpdate)
        {
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
                return;
            _dba = new DBA(pathToDatabaseToUpdate, false);

            try
            {
                _dba.OpenDBConnection();

                // The calls run in sequence; an exception in one skips the remaining ones and is
                // recorded by the catch below.
                Upsert("LanguageDependentInfo", "Ingen", "136", "1053");
                Upsert("LanguageDependentInfo", "Stående", "138", "1053");
                Upsert("LanguageDependentInfo", "Pendlat montage", "141", "1053");
            }
            catch (Exception exc)
            {
                _errors.Add(new ErrorItem(exc, "Exception occurred in SwedishTranslationsFixer"));
            }
            finally
            {
                // Checking the state avoids closing a connection whose open call threw.
                if (_dba.State == ConnectionState.Open)
                    _dba.CloseDBConnection();
            }
        }

        public bool UpdateRequired()
        {
            // Runs for previous database versions below 25.
            return 25 > Helper.PreviousDatabaseVersion;
        }

        private void Upsert(string dataTable, string value, string id, string languageId)
        {
            //Check if id exists
            var selectStatement = $"Select * from {dataTable} where ID = {id} and LanguageID = {languageId}";
            var updateStatement = $"UPDATE {dataTable} SET Content = '{value}' WHERE ID = {id} AND LanguageID = {languageId}";
            // Inserted rows get DialDefined 1 and SortNo 0; the update changes only Content and
            // leaves those columns as they are.
            var insertStatement = $"Insert into {dataTable} (ID, LanguageID, DialDefined, SortNo, Content) values ({id}, {languageId}, 1, 0, '{value}') ";

            using (var data = _dba.ExecuteDBQuery(selectStatement))
            {
                if (data.Rows.Count > 0)
                {
                    _dba.ExecuteDBNonQuery(updateStatement);
                }
                else
                {
                    _dba.ExecuteDBNonQuery(insertStatement);
                }
            }
        }
    }
}
