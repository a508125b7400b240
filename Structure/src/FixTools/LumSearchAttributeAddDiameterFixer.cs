/*
 * Restores a search attribute record and its display names when they are absent. If no
 * LS_Attribute row carries the fixed ReplicationID, it inserts one attribute row with ID 1300 and
 * then six LS_AttributeText rows, one per language ID. The check and the inserts run on one
 * connection with the transaction flag false. Exceptions are added to the caller's error list
 * instead of being thrown, and a missing database file makes the call do nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Data.OleDb;
using Dial.Data.OleDatabases;


namespace Structure.FixTools
{
    /// <summary>
    /// Necessary for fixing the missing diameter attribute description. Missing due to DEV-12099
    /// </summary>
    internal class LumSearchAttributeAddDiameterFixer : IIssueFixer
    {
        #region Private DataMembers

        /// <summary>
        /// Created anew in each FixIssue call and shared with the private helpers, which expect the
        /// connection to be open already.
        /// </summary>
        private DBA _dba;

        /// <summary>
        /// The caller's list; exceptions from the check or from the inserts are appended here
        /// instead of propagating.
        /// </summary>
        private readonly List<ErrorItem> _errors;

        #endregion Private DataMembers
        #region Constructor
        public LumSearchAttributeAddDiameterFixer(List<ErrorItem> errors)
        {
            _errors = errors;
        }
        #endregion
        #region IIssueFixer Implementation

        /// <summary>
        /// Adds the old attribute again if needed
        /// in 3.10.3 the diameter attribute was replaced by the diameter with the new replication id. Unfortunatelly
        /// the attribute snippet was not included in the package
        /// </summary>
        /// <param name="pathToDatabaseToUpdate">Path to old database</param>
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            // An empty or missing path returns before any DBA is created, so no error is recorded.
            if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate)) return;

            _dba = new DBA(pathToDatabaseToUpdate, false);

            try
            {
                _dba.OpenDBConnection();
                // The presence check keeps the inserts from running twice: once the attribute row
                // exists, later runs add nothing.
                if (IsDiameterAttributeMissing())
                {
                    InsertDiameterAttribute();
                }
            }
            catch (Exception e)
            {
                _errors.Add(new ErrorItem(e, "Exception ocurred in LumSearchAttributeAddDiameterFixer"));
            }
            finally
            {
                // The state check skips closing when opening the connection failed.
                if (_dba.State == ConnectionState.Open) _dba.CloseDBConnection();
            }
        }

        /// <summary>
        /// Checks if the diameter attribute is missing
        /// </summary>
        /// <returns>true when missing</returns>
        private bool IsDiameterAttributeMissing()
        {
            // Any row with this ReplicationID counts as the attribute being present, whatever its
            // other columns hold.
            const string sql = "SELECT * FROM LS_Attribute WHERE ReplicationID = '9e40b171b6f840afa4bb35c3de401aa3'";
            using (var attributeTable = _dba.ExecuteDBQuery(sql, null, false))
            {
                return attributeTable.Rows.Count == 0;
            }
        }

        private void InsertDiameterAttribute()
        {
            // Values for the attribute row: ID 1300, group 74, the same ReplicationID that
            // IsDiameterAttributeMissing looks for, internal name, parent 0 and type 1. Each
            // parameter name includes its brackets, exactly as the placeholder is written in the
            // SQL text.
            var diameterAttributeParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[attributeGroupID:]",OleDbType.Integer, 74),
                new OleDatabaseCommandParameter("[replicationID:]",OleDbType.LongVarChar, "9e40b171b6f840afa4bb35c3de401aa3"),
                new OleDatabaseCommandParameter("[internalName:]",OleDbType.LongVarChar, "Diameter"),
                new OleDatabaseCommandParameter("[parentID:]",OleDbType.Integer, 0),
                new OleDatabaseCommandParameter("[attributeType:]",OleDbType.Integer, 1),
            };
            var attributeStatement = "INSERT INTO LS_Attribute (AttributeID, AttributeGroupID, ReplicationID, InternalName, ParentID, AttributeType) VALUES ([attributeGroupID:],[replicationID:], [internalName:], [parentID:], [attributeType:], [attributeID:])";


            // step 2 write strings
            var diameterStringParametersEn = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",OleDbType.Integer, 0),
                new OleDatabaseCommandParameter("[displayName:]",OleDbType.LongVarChar, "Diameter")
            };
            // Each language gets its own collection with the same attribute ID 1300, a language ID
            // and its display text; the collection above uses language 0.
            var diameterStringParametersDe = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",OleDbType.Integer, 1031),
                new OleDatabaseCommandParameter("[displayName:]",OleDbType.LongVarChar, "Durchmesser")
            };
            var diameterStringParametersUs = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",OleDbType.Integer, 2057),
                new OleDatabaseCommandParameter("[displayName:]",OleDbType.LongVarChar, "Diameter")
            };
            var diameterStringParametersEs = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",OleDbType.Integer, 1040),
                new OleDatabaseCommandParameter("[displayName:]",OleDbType.LongVarChar, "Diametro")
            };
            var diameterStringParametersRu = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
                new OleDatabaseCommandParameter("[attributeID:]",OleDbType.Integer, 1300),
                new OleDatabaseCommandParameter("[languageID:]",OleDbType.Integer, 1049),
                new OleDatabaseCommandParameter("[displayName:]",OleDbType.LongVarChar, "диаметр")
            };
            var diameterStringParametersTr = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
            {
	            new OleDatabaseCommandParameter("[attributeID:]", OleDbType.Integer, 1300),
	            new OleDatabaseCommandParameter("[languageID:]", OleDbType.Integer, 1055),
	            new OleDatabaseCommandParameter("[displayName:]", OleDbType.LongVarChar, "çap")
            };
            // One statement text is reused for all six language rows; only the parameter
            // collection changes.
            var stringStatementDisplayNameInsert = "INSERT INTO LS_AttributeText (AttributeID, LanguageID, DisplayName) VALUES ([attributeID:], [languageID:], [displayName:])";

            // The attribute row is written before its texts, which all carry AttributeID 1300.
            _dba.ExecuteDBNonQuery(attributeStatement, diameterAttributeParameters, false);

            // The six inserts run one after another. If one throws, the rest are skipped, the rows
            // already inserted stay, and FixIssue records the exception.
            _dba.ExecuteDBNonQuery(stringStatementDisplayNameInsert, diameterStringParametersEn, false);
            _dba.ExecuteDBNonQuery(stringStatementDisplayNameInsert, diameterStringParametersDe, false);
            _dba.ExecuteDBNonQuery(stringStatementDisplayNameInsert, diameterStringParametersUs, false);
            _dba.ExecuteDBNonQuery(stringStatementDisplayNameInsert, diameterStringParametersEs, false);
            _dba.ExecuteDBNonQuery(stringStatementDisplayNameInsert, diameterStringParametersRu, false);
            _dba.ExecuteDBNonQuery(stringStatementDisplayNameInsert, diameterStringParametersTr, false);
        }

        public bool UpdateRequired()
        {
            // planned filter is version 3.10.3.0
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.10.3.0");
        }
        #endregion IIssueFixer Implementation
    }
}
