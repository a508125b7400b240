/*
 * Checks how Jet-style SQL behaves through OleDatabaseConnection and OleDatabaseCommand on a fresh
 * file. Each test instance writes an empty file, opens it, creates a Lamp table with a counter key
 * and inserts three rows (IDs 1 to 3, two of them flagged). Dispose closes the connection and
 * deletes the file. Run executes any statement, Query casts its result to a DataTable for selects,
 * and P builds one typed parameter.
 */
using System.Data;
using System.Data.OleDb;
using Dial.Data.OleDatabases;
using Xunit;
using OleDbSchemaGuid = OleDb.Sqlite.OleDbSchemaGuid;

namespace Tests.OleDbReplacement {
   /// <summary>The Jet rules of the OLE DB replacement, through the maker's OleDatabase classes as 006, 008 and 021 call them.</summary>
   public sealed class JetSqlTests : IDisposable {
      private readonly string _path = Path.Combine(Path.GetTempPath(), "jet-" + Guid.NewGuid().ToString("N") + ".db");
      private readonly OleDatabaseConnection _connection;

      public JetSqlTests() {
         File.WriteAllBytes(_path, []);
         _connection = new OleDatabaseConnection(_path, "");
         _connection.Open();
         Run("CREATE TABLE Lamp (ID COUNTER, Name VARCHAR(50), Flag BIT, Made DATETIME, Note MEMO, CONSTRAINT PrimaryKey PRIMARY KEY (ID))");
         Insert("LED A", true, new DateTime(2024, 5, 1));
         Insert("led b", false, new DateTime(2023, 1, 2));
         Insert("Halogen", true, new DateTime(2022, 3, 4));
      }

      public void Dispose() {
         _connection.Close();
         File.Delete(_path);
      }

      private object Run(string sql, params OleDatabaseCommandParameter[] parameters) {
         using var command = new OleDatabaseCommand(_connection.Reference, sql, new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>(parameters));
         return command.Execute();
      }

      private static OleDatabaseCommandParameter P(string name, OleDbType type, object value) => new(name, type, value);

      private DataTable Query(string sql, params OleDatabaseCommandParameter[] parameters) => (DataTable)Run(sql, parameters);

      /// <summary>
      /// The parameter names only loosely follow the placeholders. What counts is their order,
      /// because values bind by position.
      /// </summary>
      private void Insert(string name, bool flag, DateTime made) =>
         Run("INSERT INTO Lamp (Name, Flag, Made) VALUES ([Name:], [Flag:], [Made:])",
             P("Name:", OleDbType.VarWChar, name), P("[Flag:]", OleDbType.Boolean, flag), P("Made", OleDbType.Date, made));

      [Fact]
      public void Placeholders_bind_by_position_and_a_repeated_one_takes_one_value() {
         // There are three placeholders but only two distinct ones: [Wanted:] and [wanted:] count
         // as the same, since case is ignored. So two values fill all three.
         var sql = "SELECT Name FROM Lamp WHERE (Name = [Wanted:] AND Flag = [IsSet:]) OR Note = [wanted:] ORDER BY ID";

         var rows = Query(sql, P("Other", OleDbType.VarWChar, "LED A"), P("Names", OleDbType.Boolean, true));

         Assert.Equal("LED A", Assert.Single(rows.Rows.Cast<DataRow>())["Name"]);
         // A single value fills [Wanted:] and leaves [IsSet:] unfilled, so the command fails with
         // a No value given message.
         var missing = Assert.ThrowsAny<Exception>(() => Query(sql, P("Wanted", OleDbType.VarWChar, "LED A")));
         Assert.Contains("No value given", missing.Message);
      }

      [Fact]
      public void A_bracketed_name_that_is_no_column_of_the_statement_is_a_parameter() {
         Run("CREATE TABLE Fixture (LampID LONG)");
         // [LampID] is a column of Fixture but not of Lamp, so in this statement it is a parameter
         // and takes 2.
         Run("UPDATE Lamp SET Note = [Note:] WHERE ID=[LampID]", P("Note", OleDbType.LongVarWChar, "dimmable"), P("LampID", OleDbType.Integer, 2));

         Assert.Equal("dimmable", Query("SELECT [Note] FROM Lamp WHERE [ID] = 2").Rows[0]["Note"]);
      }

      [Fact]
      public void Top_becomes_a_limit_of_its_own_select() {
         // TOP 2 together with DISTINCT still yields two rows: IDs 3 and 2, by the descending
         // order.
         Assert.Equal(2, Query("SELECT DISTINCT TOP 2 [ID], [Name] FROM [Lamp] ORDER BY ID DESC").Rows.Count);
         Assert.Equal(1, Query("SELECT Count(*) AS N FROM (SELECT TOP 1 ID FROM Lamp) AS T").Rows[0]["N"]);
      }

      [Fact]
      public void Jet_functions_literals_and_concatenation_run() {
         // SWITCH picks the first true condition: flagged rows get on, and the True fallback gives
         // the rest off. Double-quoted text is a string literal.
         Run("UPDATE Lamp SET Lamp.Note = SWITCH(Lamp.Flag, \"on\", True, \"off\")");
         var row = Query("SELECT Left(Name, 3) & \"-\" & LCase(Name) AS Short, IIf(Count(ID)=0,'false','true') AS Any, First(Name) AS FirstName, First(Note) AS Note " +
                         "FROM Lamp WHERE Flag = True GROUP BY Left(Name, 3) & \"-\" & LCase(Name) ORDER BY 1").Rows[0];

         // Traced: Flag = True keeps LED A and Halogen, grouped as LED-led a and Hal-halogen.
         // ORDER BY 1 puts Hal-halogen first, and its First(Note) is on.
         Assert.Equal("Hal-halogen", row["Short"]);
         Assert.Equal("true", row["Any"]);
         Assert.Equal("Halogen", row["FirstName"]);
         Assert.Equal("on", row["Note"]);
      }

      [Fact]
      public void Values_come_back_as_their_Jet_types_and_text_compares_without_case() {
         var row = Query("SELECT ID, Flag, Made, Name FROM Lamp WHERE Name = 'LED B'").Rows[0];

         // ID comes back as an int, Flag as a bool and Made as a DateTime; otherwise these object
         // comparisons would fail. The row itself was found by 'LED B' although it is stored as
         // led b.
         Assert.Equal(2, row["ID"]);
         Assert.Equal(false, row["Flag"]);
         Assert.Equal(new DateTime(2023, 1, 2), row["Made"]);
      }

      [Fact]
      public void Identity_delete_star_and_MSysObjects_work() {
         Insert("Spot", false, DateTime.Today);
         // The constructor's rows used IDs 1 to 3, so the fourth insert's identity is 4.
         Assert.Equal(4, Query("SELECT @@IDENTITY;").Rows[0][0]);

         Run("DELETE * FROM [Lamp] ;");

         Assert.Equal(0, Query("SELECT Count(*) FROM Lamp").Rows[0][0]);
         // After the delete the table is empty but still listed. Lamp is the only user table here,
         // so it comes first.
         Assert.Equal("Lamp", Query("SELECT Name FROM MSysObjects WHERE Type=1 AND Flags=0 ORDER BY Name ;").Rows[0]["Name"]);
      }

      [Fact]
      public void The_schema_rowsets_describe_the_tables_as_Jet_does() {
         var schema = _connection.Reference;
         var columns = schema.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, [null, null, "Lamp"]).Rows.Cast<DataRow>().ToDictionary(r => (string)r["COLUMN_NAME"]);
         var key = Assert.Single(schema.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, [null, null, "Lamp"]).Rows.Cast<DataRow>());

         Assert.Equal(OleDbType.WChar, (OleDbType)columns["Note"]["DATA_TYPE"]);
         // A MEMO column reports WChar with a maximum length of 0, and a VARCHAR(50) column
         // reports its 50.
         Assert.Equal("0", columns["Note"]["CHARACTER_MAXIMUM_LENGTH"].ToString());
         Assert.Equal("50", columns["Name"]["CHARACTER_MAXIMUM_LENGTH"].ToString());
         Assert.Equal(OleDbType.Boolean, (OleDbType)columns["Flag"]["DATA_TYPE"]);
         Assert.Equal("PrimaryKey", key["PK_NAME"]);
         Assert.Equal("Lamp", schema.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, [null, null, null, "TABLE"]).Rows[0]["TABLE_NAME"]);
      }

      [Fact]
      public void Index_names_belong_to_their_table() {
         Run("CREATE TABLE Other (Name VARCHAR(255))");
         Run("CREATE INDEX Name ON Lamp (Name);");
         Run("CREATE UNIQUE INDEX Name ON Other (Name);");

         // Both tables may have an index called Name. Restricting by index name and table finds
         // only the index on Other, and dropping the one on Lamp leaves none there.
         Assert.Single(_connection.Reference.GetSchema("Indexes", [null, null, "Name", null, "Other"]).Rows);
         Run("DROP INDEX Name ON Lamp;");
         Assert.Empty(_connection.Reference.GetSchema("Indexes", [null, null, "Name", null, "Lamp"]).Rows);
      }

      [Fact]
      public void Altering_a_column_or_the_key_rebuilds_the_table_with_its_rows() {
         Run("ALTER TABLE Lamp ALTER COLUMN Name TEXT(255);");
         Run("ALTER TABLE [Lamp] DROP CONSTRAINT PrimaryKey;");
         Run("ALTER TABLE [Lamp] ADD CONSTRAINT LampKey PRIMARY KEY ([ID], [Name]);");
         Run("ALTER TABLE Lamp ADD COLUMN `Socket` VarChar(255) DEFAULT \"E27\"");

         var keys = _connection.Reference.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, [null, null, "Lamp"]).Rows.Cast<DataRow>();
         Assert.Equal(new[] { "ID", "Name" }, keys.Select(k => (string)k["COLUMN_NAME"]));
         Assert.Equal("LampKey", keys.First()["PK_NAME"]);
         var columns = _connection.Reference.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, [null, null, "Lamp", "Name"]);
         Assert.Equal("255", columns.Rows[0]["CHARACTER_MAXIMUM_LENGTH"].ToString());
         // All three existing rows survive the rebuilds and get the E27 default of the added
         // column.
         Assert.Equal(3, Query("SELECT Count(*) FROM Lamp WHERE Socket = 'E27'").Rows[0][0]);
      }
   }
}
