using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CatalogueUpdateServer;
using Structure;
using StructureEnums;

namespace Example {
   internal static partial class Program {
      /// <summary>
      /// Opens the luminaire's picture (else its first image file) in the image dialog; after
      /// [seconds] the dialog is closed as a click closes it.
      /// </summary>
      private static void ShowImage(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         var article = scope.Dba.GetLuminaireUsingFileCache(int.Parse(args[1], CultureInfo.InvariantCulture));
         var picture = article.Picture ?? article.Files.FirstOrDefault(f => Helper.IsRecognisedImageFile(f.FileName))
                       ?? throw new ArgumentException($"Luminaire {article.ID} has no picture.");
         using var image = Helper.Bytes2Image(picture.BinaryContent);
         Console.WriteLine($"Picture:          {picture.FileName} ({image.Width} x {image.Height} px)");
         using var timer = new System.Windows.Forms.Timer { Interval = args.Length > 2 ? int.Parse(args[2], CultureInfo.InvariantCulture) * 1000 : int.MaxValue };
         timer.Tick += (_, _) => {
            var dialog = Application.OpenForms["OriginalImageView"];
            Console.WriteLine($"Dialog:           {dialog.ClientSize.Width} x {dialog.ClientSize.Height} px, closed after {args[2]} s");
            dialog.Close();
         };
         timer.Enabled = args.Length > 2;
         OriginalImageView.ShowDialog(image);
      }

      /// <summary>Shows the luminaire table in a grid in a window, keeps the rows whose name contains the text (any case) and prints them.</summary>
      private static void GridFilter(string[] args) {
         using var scope = new DbaConnectionScope(new DBA(args[0]));
         using var table = scope.Dba.GetLuminaireTable(forceRefresh: false);
         using var form = new Form { Text = "grid-filter", Width = 640, Height = 320 };
         var grid = new DataGridView { Dock = DockStyle.Fill, DataSource = table, AllowUserToAddRows = false, ReadOnly = true };
         form.Controls.Add(grid);
         form.Show();
         Helper.FilterGrid(args[1], table.Columns.IndexOf("Content"), grid, true, false);
         var left = grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).ToList();
         foreach (var row in left) {
            Console.WriteLine($"{row.Cells["ArticleNodeID"].Value,6}  {row.Cells["ArticleNumber"].Value,-16} {row.Cells["Content"].Value}");
         }
         Console.WriteLine($"Rows left:        {left.Count} of {grid.Rows.Count}");
      }

      /// <summary>
      /// Downloads a URL into a file ("-": into memory) through NetHelper, with "--proxy host:port"
      /// through that proxy. "--serve folder" serves the folder while the command runs: at the URL's
      /// 127.0.0.1 port, or with a proxy, behind the proxy stand-in at the proxy's port.
      /// </summary>
      private static void Download(string[] args) {
         var proxy = TakeOption(ref args, "--proxy") is { } address ? new Uri("http://" + address) : null;
         var folder = proxy != null ? TakeOption(ref args, "--serve") : null;
         using var server = folder != null ? new UpdateFolderServer(folder) : Serve(ref args);
         using var proxyServer = server != null && proxy != null ? new HttpProxy(server, proxy.Port) : null;
         if (proxyServer != null) {
            Console.WriteLine($"Serving:   {Path.GetFullPath(folder!)} behind the proxy stand-in at 127.0.0.1:{proxyServer.Port}");
         }

         var net = new NetHelper { ProxyAdress = proxy?.Host ?? string.Empty, ProxyPort = proxy?.Port ?? 8080 };
         var done = new ManualResetEventSlim();
         var result = string.Empty;
         net.DownloadFileCompleted += (_, e) => {
            result = e.Cancelled ? "cancelled" : e.Error?.Message ?? $"{new FileInfo(args[1]).Length} bytes to {args[1]}";
            done.Set();
         };
         net.DownloadDataCompleted += (_, e) => {
            result = e.Cancelled ? "cancelled" : e.Error?.Message ?? $"{e.Result.Length} bytes in memory";
            done.Set();
         };
         if (args[1] == "-") {
            net.DownloadStreamAsync(args[0]);
         }
         else {
            net.DownloadAsync(args[0], args[1]);
         }
         if (!done.Wait(TimeSpan.FromMinutes(2))) {
            net.CancelDownloadAsync();
            done.Wait(TimeSpan.FromSeconds(10));
         }
         foreach (var request in proxyServer?.Requests ?? Array.Empty<string>()) {
            Console.WriteLine($"Proxy request:    {request}");
         }
         Console.WriteLine($"Downloaded:       {result}");
      }

      /// <summary>
      /// The licensee's users on the PostgreSQL server that the settings file names (DBServerURL,
      /// DBServerDB, DBServerUsername, DBServerPassword, LicenseKey); with create, password or delete
      /// changes one first.
      /// </summary>
      private static void DbUsers(string[] args) {
         ToolSettingsAccess.LoadSettings(args[0]);
         DBA.DBMSType = DatabaseTypes.PostgreSQL;
         var connection = Helper.GenerateConnectionString(true);
         Console.WriteLine($"Connection:       {Regex.Replace(connection, "Password=[^;]*", "Password=***")}");
         using var scope = new DbaConnectionScope(new DBA(connection));
         var action = args.Length > 2 ? args[1] : string.Empty;
         if (action == "create" && args.Length > 3) {
            scope.Dba.CreateUser(args[2], args[3]);
            Console.WriteLine($"Created:          {args[2]}");
         }
         else if (action == "password" && args.Length > 3) {
            scope.Dba.ChangeUserPassword(args[2], args[3]);
            Console.WriteLine($"Password changed: {args[2]}");
         }
         else if (action == "delete") {
            Console.WriteLine($"Deleted:          {args[2]}: {scope.Dba.DeleteUser(args[2])}");
         }
         else if (action.Length > 0) {
            throw new ArgumentException("db-users <settings file> [create <name> <password> | password <name> <password> | delete <name>]");
         }
         using var users = scope.Dba.GetUserTable();
         foreach (DataRow row in users.Rows) {
            Console.WriteLine($"User:             {row["Username"]}");
         }
         Console.WriteLine($"Users:            {users.Rows.Count}");
      }

      /// <summary>The value after <paramref name="option"/>, taken out of the arguments with it; null without it.</summary>
      private static string? TakeOption(ref string[] args, string option) {
         var at = Array.IndexOf(args, option);
         if (at < 0 || at + 1 >= args.Length) {
            return null;
         }
         var value = args[at + 1];
         args = args.Take(at).Concat(args.Skip(at + 2)).ToArray();
         return value;
      }
   }
}
