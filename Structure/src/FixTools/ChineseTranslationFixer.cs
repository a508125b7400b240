/*
 * Writes six fixed DisplayName texts for language id 2052: three into LS_AttributeGroupText and
 * three into LS_AttributeText. Each is written through an update-or-insert helper on one open
 * connection. It does nothing when the path is empty or the file does not exist. Any exception
 * becomes an ErrorItem, and the connection is closed only if it is open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Structure.FixTools;

public class ChineseTranslationFixer : IIssueFixer
{
    private DBA? _dba;
    private readonly List<ErrorItem> _errors;

    public ChineseTranslationFixer(List<ErrorItem> errors)
    {
        _errors = errors;
    }

    public void FixIssue(string pathToDatabaseToUpdate)
    {
        // Returns before creating a DBA, so no error is logged for a missing file.
        if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate))
        {
            return;
        }

        _dba = new DBA(pathToDatabaseToUpdate, false);

        try
        {
            _dba.OpenDBConnection();

            // The ids here are AttributeGroupID values.
            Upsert("LS_AttributeGroupText", "认证", "56", "2052");
            Upsert("LS_AttributeGroupText", "安全性", "68", "2052");
            Upsert("LS_AttributeGroupText", "光分布", "72", "2052");
            
            // The ids here are AttributeID values.
            Upsert("LS_AttributeText", "上下,左右摆动", "854", "2052");
            Upsert("LS_AttributeText", "格栅式", "849", "2052");
            Upsert("LS_AttributeText", "表面温度", "1107", "2052");
        }
        catch (Exception e)
        {
            _errors.Add(new ErrorItem(e, "Exception ocurred in ChineseTranslationFixer" ));
        }
        finally
        {
            // Checked because OpenDBConnection may have thrown before the connection opened.
            if (_dba.State == ConnectionState.Open)
            {
                _dba.CloseDBConnection();
            }
        }
    }

    public bool UpdateRequired()
    {
        return Helper.IsSecondVersionBigger("3.10.2.0", Helper.LastOpenendWithDmsVersion) == false;
    }

    /// <summary>
    /// Builds select, update and insert statements by string interpolation for the two known
    /// tables. Any other table name returns without touching the database. The value is placed
    /// inside single quotes, and the ids are placed unquoted.
    /// </summary>
    private void Upsert(string dataTable, string value, string id, string languageId)
    {
        var searchStatement = string.Empty;
        var updateStatement = string.Empty;
        var insertStatement = string.Empty;
        if (dataTable == "LS_AttributeGroupText")
        {
            searchStatement =
                $"Select * from {dataTable} where AttributeGroupID = {id} and LanguageID = {languageId}";
            updateStatement =
                $"UPDATE {dataTable} SET DisplayName = '{value}' WHERE AttributeGroupID = {id} AND LanguageID = {languageId}";
            insertStatement = $"Insert into {dataTable} (AttributeGroupID, LanguageID, DisplayName) values ({id}, {languageId}, '{value}') ";
        }
        else if(dataTable == "LS_AttributeText")
        {
            searchStatement =
                $"Select * from {dataTable} where AttributeID = {id} and LanguageID = {languageId}";
            updateStatement =
                $"UPDATE {dataTable} SET DisplayName = '{value}' WHERE AttributeID = {id} AND LanguageID = {languageId}";
            insertStatement = $"Insert into {dataTable} (AttributeID, LanguageID, DisplayName) values ({id}, {languageId}, '{value}') ";
        }
        else
        {
            return;
        }
        
        using (var dataTableResult = _dba.ExecuteDBQuery(searchStatement))
        {
            // If one or more rows match, all of them are updated; otherwise one row is inserted.
            if (dataTableResult.Rows.Count > 0)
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
