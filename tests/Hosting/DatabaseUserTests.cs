/*
 * Checks login-role management on a local PostgreSQL server from start to end. The test fills the
 * static tool settings, switches the static DBMSType and builds the administrator connection
 * string. Through one DbaConnectionScope it creates a role, changes its password, proves the new
 * password by logging in as that role, and deletes it. The collection definition keeps a parallel
 * test from changing these static settings meanwhile, and the finally block restores DBMSType even
 * when an assert fails.
 */
using System.Data;
using Structure;
using StructureEnums;
using Xunit;

namespace Tests.Hosting {
   /// <summary>Runs alone: DBA.DBMSType and the tool settings are static.</summary>
   [CollectionDefinition(nameof(DatabaseUserTests), DisableParallelization = true)]
   public class DatabaseUserCollection {
   }

   /// <summary>
   /// The licensee's login roles on the local PostgreSQL server, database "structure", as its
   /// administrator "INVALID_admin" (password "admin"); server functions of 021's PostgreSql.sql.
   /// </summary>
   [Collection(nameof(DatabaseUserTests))]
   public class DatabaseUserTests {
      [Fact]
      public void A_user_is_created_listed_given_a_new_password_and_deleted() {
         // Eight hex digits of a fresh GUID give a role name that won't clash with a role left
         // over from an earlier run.
         var user = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
         ToolSettingsAccess.SetOption("LicenseKey", "ACME");
         ToolSettingsAccess.SetOption("DBServerURL", "127.0.0.1");
         ToolSettingsAccess.SetOption("DBServerDB", "structure");
         ToolSettingsAccess.SetOption("DBServerUsername", "admin");
         ToolSettingsAccess.SetOption("DBServerPassword", "admin");
         DBA.DBMSType = DatabaseTypes.PostgreSQL;
         try {
            var connection = Helper.GenerateConnectionString(true);
            // The administrator login comes out with the INVALID_ prefix, port 5432 added and
            // pooling on.
            Assert.Equal("User ID=INVALID_admin;Password=admin;Host=127.0.0.1;Port=5432;Database=structure; Pooling=true;", connection);
            using var scope = new DbaConnectionScope(new DBA(connection));
            string[] Users() => scope.Dba.GetUserTable().Rows.Cast<DataRow>().Select(r => (string)r["Username"]).ToArray();

            // The spaces around the name are dropped: the listing then holds the bare name with
            // the INVALID_ prefix, as the next assert checks.
            scope.Dba.CreateUser(" " + user + " ", "first");
            Assert.Contains("INVALID_" + user, Users());
            scope.Dba.ChangeUserPassword(user, "second");
            // Opening this connection succeeds only if the password change took effect.
            var asUser = new DBA(Helper.GenerateConnectionString("127.0.0.1", "structure", user, "second", true));
            asUser.OpenDBConnection();
            Assert.Equal(ConnectionState.Open, asUser.State);
            asUser.CloseDBConnection();

            Assert.True(scope.Dba.DeleteUser(user));
            Assert.DoesNotContain("INVALID_" + user, Users());
            // Deleting the same role a second time reports false instead of throwing.
            Assert.False(scope.Dba.DeleteUser(user));
         }
         finally {
            DBA.DBMSType = DatabaseTypes.MSAccess2000;
         }
      }
   }
}
