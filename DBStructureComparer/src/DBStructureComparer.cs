/*
 * Compares the schema of an OLE DB database against a template database and, when asked, adds to
 * the checked database what it lacks. Compare first calls Connect on each file to prove it can be
 * opened, then runs CheckTables and CheckRelations. Each check reads schema rowsets through the
 * GetAll helpers, ORs flags into a CompareResult and writes lines to Log. Tables are matched by
 * name and fields by name and type, through the Equals methods of ComparerTable and ComparerField.
 * Missing items are built as SQL text from template metadata and executed on the checked
 * connection. The two connections and the last error message are shared state: the GetAll helpers
 * open a connection only when it is closed and close it again afterwards, while the Check methods
 * close both connections in their finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dial.Data.OleDatabases;

namespace DBStructureComparer;

/// <summary>
/// Describes one column as read by GetAllFieldsOfTable. It carries the SQL type text used to build
/// CREATE and ALTER statements, the raw OleDbType used to bind parameters, and the key and default
/// information.
/// </summary>
public class ComparerField : IComparable<ComparerField>, IEquatable<ComparerField>
{
    /// <summary>
    /// Kept without brackets; the Name getter adds them each time, and Equals and ToString use this
    /// raw value.
    /// </summary>
    private string _name;

    #region Constructor

    /// <summary>
    /// Leaves Default null, so CreateField adds no DEFAULT clause for a field built this way.
    /// </summary>
    public ComparerField(
        string name, string type, int ordinal, bool isPartKey, OleDbType oleDbType)
    {
        OleDbType = oleDbType;
        _name = name;
        DataType = type;
        Ordinal = ordinal;
        IsPartOfKey = isPartKey;
    }

    public ComparerField(
        string name,
        string type,
        int ordinal,
        bool isPartOfKey,
        object defaultValue,
        OleDbType oleDbType)
        : this(name, type, ordinal, isPartOfKey, oleDbType)
    {
        Default = defaultValue;
    }

    #endregion

    /// <summary>
    /// Returns the name wrapped in brackets, so "Qty" reads as "[Qty]" and can be pasted straight
    /// into SQL text.
    /// </summary>
    public string Name
    {
        get => $"[{_name}]";
        set => _name = value;
    }

    public string DataType { get; set; }

    public int Ordinal { get; set; }

    public bool IsPartOfKey { get; set; }

    /// <summary>
    /// Name of the primary key constraint this column belongs to, or empty when GetAllFieldsOfTable
    /// found no key row for it.
    /// </summary>
    public string IndexName { get; set; }

    /// <summary>
    /// Holds a value of the kind GetAllFieldsOfTable chose for the type: a quoted string for text
    /// columns, a bool, an int, a double, or null for other types.
    /// </summary>
    public object Default { get; private set; }

    public OleDbType OleDbType { get; private set; }

    /// <summary>
    /// Orders by column position only, so List.Sort in GetAllFieldsOfTable puts fields back in
    /// table order.
    /// </summary>
    public int CompareTo(ComparerField other)
    {
        return Ordinal.CompareTo(other.Ordinal);
    }

    /// <summary>
    /// Ignores ordinal, key flag and default. A column with the same name but another DataType
    /// therefore counts as missing in CheckFields, which sends CreateField into its ALTER COLUMN
    /// fallback. Both names and types are compared without regard to case, so "qty"/"INT" equals
    /// "Qty"/"int".
    /// </summary>
    public bool Equals(ComparerField other)
    {
        if (StringComparer.CurrentCultureIgnoreCase.Equals(_name, other._name) &&
            StringComparer.CurrentCultureIgnoreCase.Equals(DataType, other.DataType))
            return true;

        return false;
    }

    /// <summary>
    /// Prints the raw name without brackets, followed by type, key flag, ordinal and default.
    /// </summary>
    public override string ToString()
    {
        return string.Format("{0} | {1} | {2} | {3} | {4}", _name, DataType, IsPartOfKey, Ordinal, Default);
    }
}

/// <summary>
/// List of fields with a helper to pick out the key columns.
/// </summary>
public class ComparerFieldList : List<ComparerField>
{
    public ComparerFieldList()
    {
    }

    public ComparerFieldList(List<ComparerField> list)
        : this()
    {
        AddRange(list);
    }

    /// <summary>
    /// Builds a new list on each access, holding the key fields in the order they appear in this
    /// list.
    /// </summary>
    public List<ComparerField> PrimaryKeys
    {
        get
        {
            var pKeys = new List<ComparerField>();
            foreach (var field in this)
                if (field.IsPartOfKey)
                    pKeys.Add(field);
            return pKeys;
        }
    }
}

/// <summary>
/// A table known only by its name, as read from the Tables schema rowset.
/// </summary>
public class ComparerTable : IEquatable<ComparerTable>, IComparable<ComparerTable>
{
    public ComparerTable(string name)
    {
        Name = name;
    }

    public string Name { get; private set; }

    /// <summary>
    /// Sorting is case-sensitive while Equals is not, so "orders" and "Orders" sort apart but still
    /// count as the same table.
    /// </summary>
    public int CompareTo(ComparerTable other)
    {
        return string.Compare(Name, other.Name, StringComparison.CurrentCulture);
    }

    /// <summary>
    /// Used by List.Contains in CheckTables, so a table named "orders" in the checked file matches
    /// "Orders" in the template.
    /// </summary>
    public bool Equals(ComparerTable other)
    {
        return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase) == 0;
    }

    public override string ToString()
    {
        return Name;
    }
}

public class DBStructureCompare : IDisposable
{
    /// <summary>
    /// Chooses which of the two connections a helper reads from.
    /// </summary>
    public enum DBSpecifier
    {
        Template = 0,
        DBToCheck = 1
    }

    /// <summary>
    /// Message of the last exception caught by CreateTable or CreateField; the caller logs it
    /// straight after a Fail result, before any later call can overwrite it.
    /// </summary>
    private string _lastErrorMsg = string.Empty;

    /// <summary>
    /// Both connections stay null until Connect creates them, so the Check methods may only run
    /// after Compare has connected both files.
    /// </summary>
    private OleDatabaseConnection _conTemplate;

    private OleDatabaseConnection _conToCheck;

    /// <summary>
    /// Replaced at the start of every Compare, and null before the first call.
    /// </summary>
    public Log Log { get; private set; }

    /// <summary>
    /// The null-conditional calls let this run even if Compare never connected one or both files.
    /// </summary>
    public void Dispose()
    {
        _conTemplate?.Close();
        _conToCheck?.Close();
    }

    /// <summary>
    /// Returns ErrorDuringConnection early, after showing a message box, if either file cannot be
    /// opened. Otherwise it returns the ORed flags of the table and relation checks plus either
    /// Identical or neither, and then exactly one of Fail or Success. When addMissingItems is true,
    /// missing tables, fields, keys and relations are written into the checked file.
    /// </summary>
    public CompareResult Compare(string pathTemplate, string passTemplate, string pathToCheck, string passToCheck,
        bool addMissingItems)
    {
        // A fresh log per run, so SaveLog only ever writes the latest comparison.
        Log = new Log();
        var result = CompareResult.Undefined;
        var b = new StringBuilder();
        b.AppendLine("Involved pathes:");
        b.Append("Template DB: ");
        b.Append(pathTemplate);
        // The template is connected first; if it fails, the second file is never tried.
        if (Connect(DBSpecifier.Template, pathTemplate, passTemplate))
        {
            b.AppendLine(" - connection possible");
        }
        else
        {
            b.AppendLine(" - connection failed");
            _ = MessageBox.Show("Template connection failed");
            return CompareResult.ErrorDuringConnection;
        }

        b.Append("DB to check: ");
        b.Append(pathToCheck);
        if (Connect(DBSpecifier.DBToCheck, pathToCheck, passToCheck))
        {
            b.AppendLine(" - connection possible");
        }
        else
        {
            b.AppendLine(" - connection failed");
            _ = MessageBox.Show("Connection failed");
            return CompareResult.ErrorDuringConnection;
        }

        Log.AddPlain(b.ToString());
        // Tables and their fields are checked before relations. Neither result overwrites the
        // other because both are ORed into the same value.
        result |= CheckTables(addMissingItems);
        result |= CheckRelations(addMissingItems);

        // Only the table and field difference flags are tested here. Together with the numeric
        // bound, this adds Identical only when neither flag is set and no flag at or above 524288
        // was raised.
        if ((result & CompareResult.DifferentFields) != CompareResult.DifferentFields &&
            (result & CompareResult.DifferentTables) != CompareResult.DifferentTables &&
            (int)result < 524288)
            result |= CompareResult.Identical;

        // The same numeric bound decides between Fail and Success, so Success can stand alongside
        // difference flags.
        if ((int)result >= 524288)
            result |= CompareResult.Fail;
        else
            result |= CompareResult.Success;

        return result;
    }

    /// <summary>
    /// The extension test is exact and case-sensitive: "log.rtf" is written as RTF, while "log.RTF"
    /// or "log.txt" go to the plain text writer.
    /// </summary>
    public bool SaveLog(ref string path, bool overwrite)
    {
        if (Path.GetExtension(path) == ".rtf")
            return Log.SaveToRtfFile(ref path, overwrite);

        return Log.SaveToTextFile(ref path, overwrite);
    }

    /// <summary>
    /// Walks every template table and looks it up in the checked file. Found tables go on to
    /// CheckFields when checkFields is set; missing ones are created when createMissing is set.
    /// Extra tables that exist only in the checked file are not reported.
    /// </summary>
    private CompareResult CheckTables(bool createMissing, bool checkFields = true)
    {
        var result = CompareResult.Undefined;
        try
        {
            Log.AddParagraph("Check Tables...");

            // Opening both first means the GetAll helpers see them open and leave them open for
            // the rest of the loop.
            _conTemplate.Open();
            _conToCheck.Open();
            var tableListTemplate = GetAllTables(DBSpecifier.Template);
            var tableListToCkeck = GetAllTables(DBSpecifier.DBToCheck);

            Log.AddPlain("Number of Tables in Template DB: " + tableListTemplate.Count);
            Log.AddPlain("Number of Tables in DB to check: " + tableListToCkeck.Count);

            foreach (var tableInTemplate in tableListTemplate)
            {
                Log.AddSubParagraphBegin("Checking Table " + tableInTemplate);

                // Contains goes through ComparerTable.Equals, so the match ignores case.
                if (tableListToCkeck.Contains(tableInTemplate))
                {
                    Log.Add("Table: " + tableInTemplate + " Found!");
                    // CheckFields closes both connections in its finally block, so later
                    // iterations run with the connections it left closed. CheckFields reopens them
                    // itself, and CreateTable opens the checked one when needed.
                    if (checkFields)
                        result |= CheckFields(tableInTemplate.Name, createMissing);
                }
                else
                {
                    result |= CompareResult.DifferentTables;
                    Log.Add("Table: " + tableInTemplate + " NOT FOUND!", true);
                    // A newly created table is not passed to CheckFields in this run, so it gets
                    // only the column names and types that CreateTable writes.
                    if (createMissing)
                        switch (CreateTable(tableInTemplate.Name))
                        {
                            case NonQueryResult.NoAction:
                                result |= CompareResult.NoActionDuringTableCreation;
                                Log.Add("Table not created: " + tableInTemplate, Color.DarkRed);
                                break;
                            case NonQueryResult.Success:
                                result |= CompareResult.CreatedTables;
                                Log.Add("Table created: " + tableInTemplate);
                                break;
                            case NonQueryResult.Fail:
                                result |= CompareResult.ErrorDuringTableCreation;
                                Log.Add("Error during creation of table: " + tableInTemplate, true);
                                Log.Add("Message: " + _lastErrorMsg, true);
                                break;
                        }
                }

                Log.AddSubParagraphEnd("Checking Table " + tableInTemplate);
            }
        }
        catch
        {
            // Any exception ends the whole loop, so later tables go unchecked. Flags already
            // collected are kept, and the finally block still closes both connections.
            result |= CompareResult.ErrorDuringTableCompare;
        }
        finally
        {
            _conTemplate.Close();
            _conToCheck.Close();
        }

        return result;
    }

    /// <summary>
    /// Builds a CREATE TABLE statement from the template's columns and runs it on the checked file.
    /// It returns NoAction if the connection could not be opened, Success if the command ran, and
    /// Fail with _lastErrorMsg set if anything threw.
    /// </summary>
    private NonQueryResult CreateTable(string tableName)
    {
        var wasOpen = _conToCheck.State == ConnectionState.Open;
        var result = NonQueryResult.NoAction;

        try
        {
            if (!wasOpen)
                _conToCheck.Open();

            if (_conToCheck.State == ConnectionState.Open)
            {
                // Template fields come back sorted by ordinal, so the new table gets the same
                // column order.
                var fields = GetAllFieldsOfTable(tableName, DBSpecifier.Template);
                var b = new StringBuilder("CREATE TABLE [");
                b.Append(tableName);
                b.Append("] ( ");
                // With three fields max is 2, so a comma follows only the fields at i = 0 and 1.
                // With no fields max is -1 and no comma is written.
                var max = fields.Count - 1;
                var i = 0;
                foreach (var field in fields)
                {
                    // Name already carries its brackets, and DataType is the SQL type text chosen
                    // in GetAllFieldsOfTable, or the OleDbType enum name for other types.
                    b.Append(field.Name);
                    b.Append(field.DataType);
                    if (i++ < max)
                        b.Append(", ");
                }

                b.Append(" );");

                using var dbCommand = new OleDatabaseCommand(_conToCheck.Reference, b.ToString());
                dbCommand.Execute();

                result = NonQueryResult.Success;
            }
        }
        catch (Exception e)
        {
            _lastErrorMsg = e.Message;
            result = NonQueryResult.Fail;
        }
        finally
        {
            // Always closes the checked connection, then reopens it only if it was open on entry,
            // so the caller finds it in the state it left it.
            _conToCheck.Close();
            if (wasOpen)
                _conToCheck.Open();
        }

        return result;
    }

    /// <summary>
    /// Compares the columns of one table by name and type, adds or alters missing ones when
    /// createMissing is set, and then, in that mode, rebuilds the primary key from the template.
    /// Extra columns in the checked table are not reported.
    /// </summary>
    private CompareResult CheckFields(string tableName, bool createMissing = false)
    {
        var result = CompareResult.Undefined;
        try
        {
            List<ComparerField> fieldsInTemplateTable;
            List<ComparerField> fieldsInCheckedTable;

            try
            {
                _conTemplate.Open();
                _conToCheck.Open();
                fieldsInTemplateTable = GetAllFieldsOfTable(tableName, DBSpecifier.Template);
                fieldsInCheckedTable = GetAllFieldsOfTable(tableName, DBSpecifier.DBToCheck);

                Log.Add("  Number of fields in template Db, table " + tableName + ": " + fieldsInTemplateTable.Count);
                Log.Add("  Number of fields in Db to check, table " + tableName + ": " + fieldsInCheckedTable.Count);

                // Contains goes through ComparerField.Equals, so the type text must match too,
                // ignoring case.
                foreach (var field in fieldsInTemplateTable)
                    if (fieldsInCheckedTable.Contains(field))
                    {
                        Log.Add("  Field: " + field.Name + " [" + field.DataType + "] Found!");
                    }
                    else
                    {
                        result |= CompareResult.DifferentFields;
                        Log.Add("  Field: " + field.Name + " [" + field.DataType + "] NOT FOUND!", true);
                        if (createMissing)
                            switch (CreateField(tableName, field, true))
                            {
                                case NonQueryResult.NoAction:
                                    result |= CompareResult.NoActionDuringFieldCreation;
                                    Log.Add("  Field not created: " + field.Name + " [" + field.DataType + "]", Color.DarkRed);
                                    break;
                                case NonQueryResult.Success:
                                    result |= CompareResult.CreatedFields;
                                    Log.Add("  Field created: " + field.Name + " [" + field.DataType + "]");
                                    break;
                                case NonQueryResult.Fail:
                                    Log.Add("  Error during field creation of: " + field.Name + " [" + field.DataType + "]", true);
                                    Log.Add("  Message: " + _lastErrorMsg, true);
                                    result |= CompareResult.ErrorDuringFieldCreation;
                                    break;
                                case NonQueryResult.Changed:
                                    result |= CompareResult.CreatedFields;
                                    Log.Add("  Field datatype changed: " + field.Name + " [" + field.DataType + "]", Color.DarkGreen);
                                    break;
                            }
                    }

                // Create or modify the primary key constraint, if required
                var pks = new List<string>();
                var pkName = string.Empty;

                // pks holds the bracketed names of the template's key columns in ordinal order,
                // without duplicates. pkName ends up as the IndexName of the last key column seen.
                foreach (var fieldObj in fieldsInTemplateTable)
                {
                    if (fieldObj.IsPartOfKey && !pks.Contains(fieldObj.Name))
                    {
                        pks.Add(fieldObj.Name);
                        pkName = fieldObj.IndexName;
                    }
                }

                // Looks for the template's constraint name among the checked table's columns with
                // an exact, case-sensitive match; the field list read before any changes is what
                // gets searched.
                var pkExists = fieldsInCheckedTable.Any(f => f.IndexName.Equals(pkName));

                // When adding missing items, the key is rebuilt whenever the template has one, even
                // if the checked table's key already matches.
                if (createMissing && pks.Count > 0)
                {
                    var dropExisting = new StringBuilder();
                    dropExisting.Append("ALTER TABLE [");
                    dropExisting.Append(tableName);
                    dropExisting.Append("] DROP CONSTRAINT ");
                    dropExisting.Append(pkName);
                    dropExisting.Append(";");

                    var b = new StringBuilder();
                    b.Append("ALTER TABLE [");
                    b.Append(tableName);
                    b.Append("] ADD CONSTRAINT ");
                    b.Append(pkName);
                    b.Append(" PRIMARY KEY (");
                    // For key columns Id and Line this yields "PRIMARY KEY ([Id], [Line])".
                    b.Append(string.Join(", ", pks));
                    b.Append(");");

                    // Only drop an existing primary key constraint on the table
                    if (pkExists)
                    {
                        // The drop runs first so that the ADD CONSTRAINT below does not meet an
                        // existing constraint of the same name.
                        using var dbCommand1 = new OleDatabaseCommand(_conToCheck.Reference, dropExisting.ToString());
                        dbCommand1.Execute();
                    }

                    using var dbCommand2 = new OleDatabaseCommand(_conToCheck.Reference, b.ToString());
                    dbCommand2.Execute();
                }
            }
            catch
            {
                // An exception from reading, creating or key building stops the remaining work for
                // this table and is reported only as ErrorDuringFieldCompare.
                result |= CompareResult.ErrorDuringFieldCompare;
            }
        }
        finally
        {
            _conTemplate.Close();
            _conToCheck.Close();
        }

        return result;
    }

    /// <summary>
    /// Tries to add the column. If ADD throws, it retypes an existing column instead. It then fills
    /// NULLs in that column with the template default. The result is Success after ADD, Changed
    /// after ALTER COLUMN, Fail with _lastErrorMsg set if the ALTER also throws, and NoAction if
    /// the connection never opened.
    /// </summary>
    private NonQueryResult CreateField(string tableName, ComparerField fieldInTemplate, bool singleAction = false)
    {
        var wasOpen = _conToCheck.State == ConnectionState.Open;
        var result = NonQueryResult.NoAction;
        try
        {
            if (!wasOpen)
                _conToCheck.Open();

            if (_conToCheck.State == ConnectionState.Open)
            {
                try
                {
                    // A column that exists under another type makes this ADD throw, which is how
                    // the inner catch is reached.
                    var b = new StringBuilder("ALTER TABLE [");
                    b.Append(tableName);
                    b.Append("] ADD ");
                    b.Append(fieldInTemplate.Name);
                    b.Append(" ");
                    b.Append(fieldInTemplate.DataType);
                    // Default is inserted as literal SQL text. For text columns it was already
                    // quoted in GetAllFieldsOfTable; for other types it is the value's invariant
                    // text. A type without one, such as a date, gets no DEFAULT.
                    if (fieldInTemplate.Default != null)
                    {
                        b.Append(" DEFAULT ");
                        b.Append(Convert.ToString(fieldInTemplate.Default, CultureInfo.InvariantCulture));
                    }

                    using (var dbCommand = new OleDatabaseCommand(_conToCheck.Reference, b.ToString()))
                    {
                        dbCommand.Execute();
                    }

                    result = NonQueryResult.Success;
                }
                catch
                {
                    // Same text as the ADD statement but with ALTER COLUMN. If this also throws,
                    // the outer catch turns the result into Fail.
                    var b = new StringBuilder("ALTER TABLE [");
                    b.Append(tableName);
                    b.Append("] ALTER COLUMN ");
                    b.Append(fieldInTemplate.Name);
                    b.Append(" ");
                    b.Append(fieldInTemplate.DataType);
                    if (fieldInTemplate.Default != null)
                    {
                        b.Append(" DEFAULT ");
                        b.Append(Convert.ToString(fieldInTemplate.Default, CultureInfo.InvariantCulture));
                    }

                    using (var dbCommand = new OleDatabaseCommand(_conToCheck.Reference, b.ToString()))
                    {
                        dbCommand.Execute();
                    }

                    result = NonQueryResult.Changed;
                }

                // Use default values for newly added fields in case they are used as primary or foreign key
                var updateQuery = string.Format("UPDATE [{0}] SET {1}=[NewContent:] WHERE {1} IS NULL", tableName, fieldInTemplate.Name);
                // The default is bound as a parameter of the column's OleDbType rather than pasted
                // into the UPDATE text.
                var parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
                // A text default is bound without the quotes it carries as SQL text.
                parameters.Add(new OleDatabaseCommandParameter("[NewContent:]", fieldInTemplate.OleDbType,
                    fieldInTemplate.Default is string text ? text.Substring(1, text.Length - 2) : fieldInTemplate.Default));

                using var dbCommand1 = new OleDatabaseCommand(_conToCheck.Reference, updateQuery, parameters);

                try
                {
                    // A failing UPDATE is only logged and leaves the result as Success or Changed.
                    dbCommand1.Execute();
                }
                catch (Exception)
                {
                    Log.Add(string.Format("Failed to set default values for created or modified field '{0}.{1}'", tableName, fieldInTemplate.Name));
                }
            }
        }
        catch (Exception e)
        {
            _lastErrorMsg = e.Message;
            result = NonQueryResult.Fail;
        }
        finally
        {
            // Without singleAction the connection is left as this method left it, open, for
            // callers that run several statements in a row.
            if (singleAction)
            {
                _conToCheck.Close();
                if (wasOpen)
                    _conToCheck.Open();
            }
        }

        return result;
    }

    /// <summary>
    /// Lists the user tables of one database. It opens the connection only if it was closed and
    /// closes it again in that case.
    /// </summary>
    private List<ComparerTable> GetAllTables(DBSpecifier db)
    {
        var con = db == DBSpecifier.Template
            ? _conTemplate
            : _conToCheck;
        var wasOpen = con.State == ConnectionState.Open;
        if (!wasOpen)
            con.Open();
        var result = new List<ComparerTable>();
        if (wasOpen || con.State == ConnectionState.Open)
        {
            // The fourth restriction is TABLE_TYPE, so only rows of type "TABLE" are returned,
            // leaving out views and system tables.
            var tableInfoTab = con.Reference.GetOleDbSchemaTable(OleDbSchemaGuid.Tables,
                [null, null, null, "TABLE"]);
            foreach (DataRow row in tableInfoTab.Rows)
                result.Add(new ComparerTable(row["TABLE_NAME"].ToString()));

            tableInfoTab.Dispose();
        }

        if (!wasOpen)
            con.Close();

        return result;
    }

    /// <summary>
    /// Reads the columns of one table together with its primary key rows, turns each column into a
    /// ComparerField, and returns them sorted by ordinal. Connection handling matches GetAllTables.
    /// </summary>
    private List<ComparerField> GetAllFieldsOfTable(string tableName, DBSpecifier db)
    {
        var con = db == DBSpecifier.Template
            ? _conTemplate
            : _conToCheck;
        var wasOpen = con.State == ConnectionState.Open;
        if (!wasOpen)
            con.Open();
        var result = new List<ComparerField>();
        if (wasOpen || con.State == ConnectionState.Open)
        {
            // The third restriction is TABLE_NAME, so both rowsets hold only rows for this table.
            var columnInfoTab = con.Reference.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, [null, null, tableName]);
            var primaryKeyInfoTab =
                con.Reference.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, [null, null, tableName]);

            foreach (DataRow row in columnInfoTab.Rows)
            {
                // Unless a case below replaces it, dataTypeStr stays the enum name, such as
                // "Date", and is later used as SQL type text as it stands.
                var pOleDbType = (OleDbType)row["DATA_TYPE"];
                var dataTypeStr = pOleDbType.ToString();
                object defaultValue = null;
                // A missing default reads as DBNull, whose text is empty.
                var strDefaultValue = row["COLUMN_DEFAULT"].ToString();

                switch (dataTypeStr.ToLower())
                {
                    case "wchar":
                        {
                            // Double quotes inside are turned into single quotes before wrapping,
                            // so a default of abc becomes "abc" with the quotes included, and an
                            // empty default becomes just two quote characters.
                            defaultValue = $"\"{strDefaultValue.Replace("\"", "'")}\"";
                            var maxLength = row["CHARACTER_MAXIMUM_LENGTH"].ToString();
                            // A maximum length of "0" maps to MEMO; any other length maps to
                            // VARCHAR(255), whatever the template's own length was.
                            if (maxLength == "0")
                                dataTypeStr = "MEMO";
                            else
                                dataTypeStr = "VARCHAR(255)";
                            break;
                        }
                    case "boolean":
                        // Empty, "0" and "Null" give false; "True" or "False" parse directly;
                        // otherwise "-1", "1" or "Yes" give true and anything else, such as "No",
                        // gives false.
                        if (string.IsNullOrWhiteSpace(strDefaultValue) || strDefaultValue == "0" ||
                            strDefaultValue == "Null")
                            defaultValue = false;
                        else
                        {
                            // Besides "True" and "False", Jet writes a true default as "-1", "1"
                            // or "Yes".
                            defaultValue = bool.TryParse(strDefaultValue, out var b) ? b : strDefaultValue is "-1" or "1" or "Yes";
                        }

                        dataTypeStr = "BIT";
                        break;
                    case "integer":
                        // "5" gives 5; empty or "Null" gives 0. A default that is not a plain
                        // integer makes int.Parse throw, and the exception leaves this method.
                        if (string.IsNullOrWhiteSpace(strDefaultValue) || strDefaultValue == "Null")
                            defaultValue = 0;
                        else
                            defaultValue = int.Parse(strDefaultValue);
                        dataTypeStr = "INT";
                        break;
                    case "double":
                        // Parsed with the invariant culture, so "2.5" gives 2.5 regardless of the
                        // machine's settings. Empty or "Null" gives 0.0.
                        if (string.IsNullOrWhiteSpace(strDefaultValue) || strDefaultValue == "Null")
                            defaultValue = 0.0;
                        else
                            defaultValue = double.Parse(strDefaultValue, CultureInfo.InvariantCulture);
                        dataTypeStr = "DOUBLE";
                        break;
                }

                var colName = row["COLUMN_NAME"].ToString();

                var isPrimaryKey = false;
                try
                {
                    // Single quotes are doubled for the filter, so O'Brien is matched as
                    // 'O''Brien'. The column counts as a key only when exactly one key row names
                    // it.
                    isPrimaryKey = primaryKeyInfoTab.Select($"COLUMN_NAME = '{colName.Replace("'", "''")}'").Length == 1;
                }
                catch
                {
                    // Table has no primary key
                }

                var pkName = string.Empty;
                try
                {
                    // The comparison is exact and case-sensitive. If several key rows named this
                    // column, the last one's PK_NAME would win.
                    foreach (DataRow keyRow in primaryKeyInfoTab.Rows)
                    {
                        if (keyRow["COLUMN_NAME"].Equals(colName))
                            pkName = Convert.ToString(keyRow["PK_NAME"]);
                    }
                }
                catch
                {
                    // PK doesnt exist
                }

                var f = new ComparerField(colName, dataTypeStr, Convert.ToInt32(row["ORDINAL_POSITION"]), isPrimaryKey,
                    defaultValue, pOleDbType)
                {
                    IndexName = pkName
                };

                result.Add(f);
            }

            columnInfoTab.Dispose();
        }

        if (!wasOpen)
            con.Close();
        // Uses ComparerField.CompareTo, so the list comes back in ordinal position order.
        result.Sort();
        return result;
    }

    /// <summary>
    /// Lists the names of stored queries from the Procedures rowset. Connection handling matches
    /// GetAllTables.
    /// </summary>
    private List<string> GetAllQueries(DBSpecifier db)
    {
        var con = db == DBSpecifier.Template
            ? _conTemplate
            : _conToCheck;
        var wasOpen = con.State == ConnectionState.Open;
        if (!wasOpen)
            con.Open();
        var result = new List<string>();
        if (wasOpen || con.State == ConnectionState.Open)
        {
            var queryInfoTab = con.Reference.GetOleDbSchemaTable(OleDbSchemaGuid.Procedures, [null, null, null]);
            foreach (DataRow row in queryInfoTab.Rows)
                result.Add(row["PROCEDURE_NAME"].ToString());

            queryInfoTab.Dispose();
        }

        if (!wasOpen)
            con.Close();

        return result;
    }

    /// <summary>
    /// Turns each foreign key row into one text entry. A relation over two column pairs yields two
    /// entries. Connection handling matches GetAllTables.
    /// </summary>
    private List<string> GetAllRelations(DBSpecifier db)
    {
        var con = db == DBSpecifier.Template
            ? _conTemplate
            : _conToCheck;
        var wasOpen = con.State == ConnectionState.Open;
        if (!wasOpen)
            con.Open();
        var result = new List<string>();
        if (wasOpen || con.State == ConnectionState.Open)
        {
            var relationInfoTab = con.Reference.GetOleDbSchemaTable(OleDbSchemaGuid.Foreign_Keys, [null, null, null]);

            foreach (DataRow row in relationInfoTab.Rows)
            {
                // A row linking Orders.Id to Lines.OrderId becomes "Orders.Id->Lines.OrderId".
                // CheckRelations compares these strings exactly, with case.
                var b = new StringBuilder();
                b.Append(row["PK_TABLE_NAME"]);
                b.Append(".");
                b.Append(row["PK_COLUMN_NAME"]);
                b.Append("->");
                b.Append(row["FK_TABLE_NAME"]);
                b.Append(".");
                b.Append(row["FK_COLUMN_NAME"]);
                result.Add(b.ToString());
            }

            relationInfoTab.Dispose();
        }

        if (!wasOpen)
            con.Close();

        return result;
    }

    /// <summary>
    /// Creates the connection for the given side and proves it opens. It returns false without
    /// creating anything when the file does not exist, and false when opening throws.
    /// </summary>
    private bool Connect(DBSpecifier db, string path, string passwd)
    {
        var b = false;
        if (File.Exists(path))
            try
            {
                switch (db)
                {
                    case DBSpecifier.Template:
                        _conTemplate = new OleDatabaseConnection(path, passwd);
                        _conTemplate.Open();
                        b = true;
                        break;
                    case DBSpecifier.DBToCheck:
                        _conToCheck = new OleDatabaseConnection(path, passwd);
                        _conToCheck.Open();
                        b = true;
                        break;
                }
            }
            catch
            {
                // Do nothing
            }
            finally
            {
                // Both connections are closed whatever happened, so Compare starts the checks with
                // closed connections. The null checks cover the side that has not been created
                // yet.
                _conToCheck?.Close();
                _conTemplate?.Close();
            }

        return b;
    }

    /// <summary>
    /// Matches template query names against the checked file by exact string comparison, in the
    /// same shape as CheckTables.
    /// </summary>
    private CompareResult CheckQueries(bool createMissing)
    {
        var result = CompareResult.Undefined;
        try
        {
            Log.AddParagraph("Check Queries...");

            _conTemplate.Open();
            _conToCheck.Open();
            var queryListTemplate = GetAllQueries(DBSpecifier.Template);
            var queryListToCkeck = GetAllQueries(DBSpecifier.DBToCheck);

            Log.AddPlain("    Number of Queries in Template DB: " + queryListTemplate.Count);
            Log.AddPlain("    Number of Queries in DB to check: " + queryListToCkeck.Count);

            foreach (var queryInTemplate in queryListTemplate)
            {
                result |= CompareResult.DifferentQueries;
                if (queryListToCkeck.Contains(queryInTemplate))
                {
                    result |= CompareResult.Identical;
                    Log.Add("Query: " + queryInTemplate + " Found!");
                }
                else
                {
                    Log.Add("Query: " + queryInTemplate + " NOT FOUND!", true);
                    if (createMissing)
                        switch (CreateQuery(queryInTemplate))
                        {
                            case NonQueryResult.NoAction:
                                result |= CompareResult.NoActionDuringQueryCreation;
                                Log.Add("Query not created: " + queryInTemplate, Color.DarkRed);
                                break;
                            case NonQueryResult.Success:
                                result |= CompareResult.CreatedQueries;
                                Log.Add("Query created: " + queryInTemplate);
                                break;
                            case NonQueryResult.Fail:
                                result |= CompareResult.ErrorDuringQueryCreation;
                                Log.Add("Error during creation of query: " + queryInTemplate, true);
                                Log.Add("Message: " + _lastErrorMsg, true);
                                break;
                        }
                }
            }
        }
        catch
        {
            result |= CompareResult.ErrorDuringQueryCompare;
        }
        finally
        {
            _conTemplate.Close();
            _conToCheck.Close();
        }

        return result;
    }

    private NonQueryResult CreateQuery(string templateQuery)
    {
        var wasOpen = _conToCheck.State == ConnectionState.Open;
        var result = NonQueryResult.NoAction;

        try
        {
        }
        finally
        {
            _conToCheck.Close();
            if (wasOpen)
                _conToCheck.Open();
        }

        return result;
    }

    /// <summary>
    /// Matches relation strings from the template against the checked file and asks CreateRelation
    /// for each one that is missing. Extra relations in the checked file are not reported.
    /// </summary>
    private CompareResult CheckRelations(bool createMissing)
    {
        var result = CompareResult.Undefined;
        try
        {
            Log.AddParagraph("Check Relations...");

            _conTemplate.Open();
            _conToCheck.Open();
            var relationListTemplate = GetAllRelations(DBSpecifier.Template);
            var relationListToCkeck = GetAllRelations(DBSpecifier.DBToCheck);

            Log.AddPlain("    Number of Relations in Template DB: " + relationListTemplate.Count);
            Log.AddPlain("    Number of Relations in DB to check: " + relationListToCkeck.Count);

            foreach (var relationInTemplate in relationListTemplate)
                if (relationListToCkeck.Contains(relationInTemplate))
                {
                    // Each found relation adds Identical here, independent of the table and field
                    // flags tested in Compare.
                    result |= CompareResult.Identical;
                    Log.Add("Relation: " + relationInTemplate + " Found!", false);
                }
                else
                {
                    // The miss is flagged whether or not the relation is then created.
                    result |= CompareResult.DifferentRelations;
                    Log.Add("Relation: " + relationInTemplate + " NOT FOUND!", true);
                    if (createMissing)
                        switch (CreateRelation(relationInTemplate))
                        {
                            case NonQueryResult.NoAction:
                                result |= CompareResult.NoActionDuringRelationCreation;
                                Log.Add("Relation not created: " + relationInTemplate, Color.DarkRed);
                                break;
                            case NonQueryResult.Success:
                                result |= CompareResult.CreatedRelations;
                                Log.Add("Relation created: " + relationInTemplate, false);
                                break;
                            case NonQueryResult.Fail:
                                result |= CompareResult.ErrorDuringRelationCreation;
                                Log.Add("Error during creation of relation: " + relationInTemplate, true);
                                Log.Add("Message: " + _lastErrorMsg, true);
                                break;
                        }
                }
        }
        catch
        {
            // Any exception from opening or reading the foreign key rowsets ends the loop with
            // ErrorDuringRelationCompare.
            result |= CompareResult.ErrorDuringRelationCompare;
        }
        finally
        {
            _conTemplate.Close();
            _conToCheck.Close();
        }

        return result;
    }

    private NonQueryResult CreateRelation(string templateRelation)
    {
        var wasOpen = _conToCheck.State == ConnectionState.Open;
        var result = NonQueryResult.NoAction;

        try
        {
        }
        finally
        {
            _conToCheck.Close();
            if (wasOpen)
                _conToCheck.Open();
        }

        return result;
    }
}
