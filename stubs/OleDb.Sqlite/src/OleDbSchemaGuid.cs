// Stands in for System.Data.OleDb.OleDbSchemaGuid (whose fields are empty on Mono): the schema
// rowsets the project asks the SQLite replacement for, under their OLE DB GUIDs.
namespace OleDb.Sqlite;

public static class OleDbSchemaGuid
{
    public static readonly Guid Tables = new("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    public static readonly Guid Columns = new("c8b52214-5cf3-11ce-ade5-00aa0044773d");
    public static readonly Guid Primary_Keys = new("c8b522c5-5cf3-11ce-ade5-00aa0044773d");
    public static readonly Guid Procedures = new("c8b52224-5cf3-11ce-ade5-00aa0044773d");
    public static readonly Guid Foreign_Keys = new("c8b522c4-5cf3-11ce-ade5-00aa0044773d");
}
