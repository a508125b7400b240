/*
 * Drives WinForms code in real windows on the X display of the Display fixture. The image-dialog
 * theory records the modal dialog's sizes from a timer and then closes it. The grid test filters a
 * four-row table and reads the Number of each visible row. The drag test feeds hand-made
 * DragEventArgs to Helper's text-box handlers.
 */
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Structure;
using StructureEnums;
using Xunit;

namespace Tests.Hosting {
   /// <summary>The image dialog and the grid and text-box helpers of Helper, in windows on an X display.</summary>
   [Collection(nameof(Display))]
   public class WindowTests {
      [Theory]
      [InlineData(320, 200)]
      [InlineData(4000, 300)]
      public void The_image_dialog_shows_the_whole_picture_within_the_screen(int width, int height) {
         using var image = new Bitmap(width, height);
         var client = Size.Empty;
         var box = Rectangle.Empty;
         // A WinForms timer ticks on the UI thread inside the dialog's modal loop. Its handler can
         // therefore read and close the dialog while ShowDialog blocks.
         using var timer = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
         timer.Tick += (_, _) => {
            // OpenForms is looked up by the form's Name.
            var dialog = Application.OpenForms["OriginalImageView"];
            client = dialog.ClientSize;
            box = dialog.Controls[0].Bounds;
            dialog.Close();
         };

         OriginalImageView.ShowDialog(image);

         var screen = Screen.PrimaryScreen.WorkingArea;
         Assert.True(client.Width <= screen.Width && client.Height <= screen.Height, $"{client} on {screen}");
         Assert.True(box.Right <= client.Width && box.Bottom <= client.Height, $"{box} in {client}");
         // Only an image narrower than the working area must appear at its own size. For the
         // 4000-pixel image, only the containment checks above apply.
         if (width <= screen.Width) {
            Assert.Equal(image.Size, box.Size);
         }
      }

      // Mono's CurrencyManager keeps its position through SuspendBinding (.NET's leaves it), and the
      // row at the position can't be hidden: FilterGrid moves it first; the other filters' cases keep the first row.
      [Fact]
      public void The_grid_filters_keep_the_matching_rows_and_the_reset_shows_all_again() {
         using var table = new DataTable();
         table.Columns.Add("Name");
         table.Columns.Add("Number");
         table.Columns.Add("Status", typeof(int));
         table.Rows.Add("Downlight 200", "DL-200", (int)ArticleStatus.Rejected);
         table.Rows.Add("Spot 20", "SP-20", 0);
         table.Rows.Add("spot 40 DOWNLIGHT", "SP-40", (int)ArticleStatus.Rejected);
         table.Rows.Add("Downlight 300", "DL-300", (int)(ArticleStatus.Deleted | ArticleStatus.Rejected));
         using var form = new Form();
         var grid = new DataGridView { DataSource = table, AllowUserToAddRows = false };
         form.Controls.Add(grid);
         form.Show();
         string Left() => string.Join(" ", grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => r.Cells[1].Value));

         Helper.FilterGrid("downlight", 0, grid, true, false);
         // Case is ignored here: the DOWNLIGHT in SP-40 matches, and SP-20 has no match.
         Assert.Equal("DL-200 SP-40 DL-300", Left());
         Helper.FilterGrid("Downlight", 0, grid, true, true);
         // With the fourth flag set, SP-40 no longer matches, which leaves DL-200 and DL-300.
         Assert.Equal("DL-200 DL-300", Left());
         Helper.ResetFilter(grid);
         Assert.Equal("DL-200 SP-20 SP-40 DL-300", Left());
         Helper.FilterGrid("spot", 0, grid, true, false);
         Assert.Equal("SP-20 SP-40", Left());
         Helper.ResetFilter(grid);

         Helper.FilterGrid("DOWNLIGHT 200", 0, grid, false, false);
         Assert.Equal("DL-200", Left());
         Helper.ResetFilter(grid);
         Helper.FilterGridExtended(new List<KeyValuePair<string, int>> { new("downlight", 0), new("dl", 1), new("", 2) }, grid, true, false);
         // Traced: the DL rows match downlight in Name and dl in Number. SP-40 matches downlight
         // but not dl, so it is hidden. The empty term on Status hides nothing.
         Assert.Equal("DL-200 DL-300", Left());
         Helper.ResetFilter(grid);
         Helper.FilterGridByStatus(new List<KeyValuePair<ArticleStatus, int>> { new(ArticleStatus.Rejected, 1), new(ArticleStatus.Deleted, -1) }, 2, grid);
         // With Rejected given 1 and Deleted given -1, the kept rows have Rejected set and Deleted
         // clear. DL-200 and SP-40 stay; SP-20 (0) and DL-300 (Deleted|Rejected) are hidden.
         Assert.Equal("DL-200 SP-40", Left());
      }

      [Fact]
      public void A_text_box_takes_a_dropped_file_or_text_and_other_controls_take_nothing() {
         var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
         System.IO.File.WriteAllText(file, "Downlight 200");
         DragEventArgs Drop(string format, object data) => new(new DataObject(format, data), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
         using var textBox = new TextBox();
         using var label = new Label();

         Assert.Equal(DragDropEffects.All, Helper.HandleDragEnter(textBox, Drop(DataFormats.FileDrop, new[] { file })));
         Assert.Equal(DragDropEffects.None, Helper.HandleDragEnter(label, Drop(DataFormats.Text, "text")));
         // A dropped file yields the file's text content. Dropped plain text comes back as it is,
         // and a label yields null.
         Assert.Equal("Downlight 200", Helper.HandleDragDrop(textBox, Drop(DataFormats.FileDrop, new[] { file })));
         Assert.Equal("text", Helper.HandleDragDrop(textBox, Drop(DataFormats.Text, "text")));
         Assert.Null(Helper.HandleDragDrop(label, Drop(DataFormats.Text, "text")));
         Helper.ImportText(textBox, file);
         Assert.Equal("Downlight 200", textBox.Text);
      }
   }
}
