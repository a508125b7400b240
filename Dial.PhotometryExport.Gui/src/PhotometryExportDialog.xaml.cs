/*
 * A WPF dialog for choosing the photometry export formats (LDT, IES), a target folder and,
 * optionally, a rotation angle. The choices are kept in static properties, so they carry over to
 * the next instance and can be read by the caller once ShowDialog returns true. The constructor
 * restores the checkbox states from those statics. The Checked/Unchecked handlers keep
 * ExportFileTypes and the export button in step. OnStart writes the path, angle and checkbox
 * states back.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dial.PhotometryExport.Model.Enumerations;
using Dial.PlugInComponents.Translations;
using Ookii.Dialogs.Wpf;

namespace Dial.PhotometryExport.Gui
{
    public partial class PhotometryExportDialog : Window
    {
        /// <summary>
        /// Holds the last angle that parsed successfully. It is published to RotationAngle only
        /// when the user confirms.
        /// </summary>
        private double _rotationAngle;
        /// <summary>
        /// These two flags persist across dialog instances: the constructor reads them and OnStart
        /// writes them.
        /// </summary>
        public static bool ExportLdtCheckBoxIsChecked { get; set; }
        public static bool ExportIesCheckBoxIsChecked { get; set; }
        public static string ExportPath { get; set; }
        public static double RotationAngle { get; private set; }
        /// <summary>
        /// A bit combination of Ldt and Ies. It changes live as boxes are toggled, not only on
        /// confirmation.
        /// </summary>
        public static FileType ExportFileTypes { get; private set; }

        /// <summary>
        /// The flag shows or collapses the angle box, its unit and its info text together.
        /// </summary>
        public PhotometryExportDialog(bool isRotationCheckBoxVisible = false)
        {
            InitializeComponent();
            _rotationAngle = 0d;
            // Setting IsChecked here fires the Checked handlers, which OR the flags back into the
            // static ExportFileTypes; unchecked boxes fire nothing, so the flags are cleared first
            // (a cancelled dialog may have left one).
            ExportFileTypes = FileType.None;
            ExportLdtCheckBox.IsChecked = ExportLdtCheckBoxIsChecked;
            ExportIesCheckBox.IsChecked = ExportIesCheckBoxIsChecked;
            // Export is possible only when at least one format is selected; the two change
            // handlers recompute this the same way.
            ExportButton.IsEnabled = ExportLdtCheckBoxIsChecked || ExportIesCheckBoxIsChecked;
            RotationAngleTextBox.Visibility = isRotationCheckBoxVisible ? Visibility.Visible: Visibility.Collapsed;
            Unit.Visibility = RotationAngleTextBox.Visibility;
            RotationInfoTextBox.Visibility = RotationAngleTextBox.Visibility;
            ExportProgress.Visibility = Visibility.Collapsed;
            ProgressBarTextBox.Visibility = ExportProgress.Visibility;
            Title = Translations.PhotometryExport;
            GroupBox.Header = Translations.ExportFormat;
            ExportButton.Content = Translations.OK;
            CancelButton.Content = Translations.Cancel;
            ExportIesCheckBox.Content = Translations.Ies;
            ExportLdtCheckBox.Content = Translations.Ldt;
            RotationInfoTextBox.Text = Translations.RotationG0;
            Unit.Text = Translations.DegreesUnit;
            ExportButton.Content = Translations.OK;
            CancelButton.Content = Translations.Cancel;
            GroupBox.Header = Translations.ExportFormat;
            // An empty or whitespace stored path falls back to the user's desktop folder.
            ExportPathTextBox.Text = string.IsNullOrWhiteSpace(ExportPath)
                ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                : ExportPath;
        }

        /// <summary>
        /// This and the following setters override the translated texts assigned in the
        /// constructor, so they take effect when called after construction.
        /// </summary>
        public void SetTitle(string newTitle)
        {
            Title = newTitle;
        }
        
        public void SetGroupBoxHeader(string newGroupBoxHeader)
        {
            GroupBox.Header = newGroupBoxHeader;
        }

        public void SetExportButtonContent(string newExportButtonContent)
        {
            ExportButton.Content = newExportButtonContent;
        }

        public void SetCancelButtonContent(string newCancelButtonContent)
        {
            CancelButton.Content = newCancelButtonContent;
        }

        public void SetLdtCheckBoxContent(string newLdtCheckBoxContent)
        {
            ExportLdtCheckBox.Content = newLdtCheckBoxContent;
        }

        public void SetIesCheckBoxContent(string newIesCheckBoxContent)
        {
            ExportIesCheckBox.Content = newIesCheckBoxContent;
        }

        public void SetUnit(string newUnit)
        {
            Unit.Text = newUnit;
        }

        public void SetOpenPathSelectionContent(string newOpenPathSelectionContent)
        {
            OpenPathSelection.Content = newOpenPathSelectionContent;
        }

        private void ExportPathChanged(object sender, RoutedEventArgs e)
        {
            // An empty path or one naming no existing directory produces a message and a reset to
            // the desktop.
            if (string.IsNullOrWhiteSpace(ExportPathTextBox.Text)  || !System.IO.Directory.Exists(ExportPathTextBox.Text))
            {
                MessageBox.Show(Translations.UnexpectedErrorOccured);
                ExportPathTextBox.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }
        }

        private void OnSelectExportPath(object sender, RoutedEventArgs e)
        {
            // For the folder browser I would have used the
            // default .NET dialog. But unfortunately it looks
            // really old fashioned and outdated.
            // So I took the Ookii dialog as it looks better
            var folderDialog = new VistaFolderBrowserDialog();
            // The browser opens at the current text if that directory exists, otherwise at the
            // desktop directory.
            folderDialog.SelectedPath = string.IsNullOrWhiteSpace(ExportPathTextBox.Text) || !System.IO.Directory.Exists(ExportPathTextBox.Text)
                ? Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"//"
                : ExportPathTextBox.Text + @"//";

            // ShowDialog returns a nullable bool. Only an explicit true with a non-empty selection
            // replaces the text, so cancelling leaves the path as it was.
            if (folderDialog.ShowDialog() == true &&
                !string.IsNullOrWhiteSpace(folderDialog.SelectedPath))
            {
                ExportPathTextBox.Text = folderDialog.SelectedPath;
            }
        }

        private void LdtExportChanged(object sender, RoutedEventArgs e)
        {
            ExportButton.IsEnabled = ExportLdtCheckBox.IsChecked == true || ExportIesCheckBox.IsChecked == true;

            if (ExportLdtCheckBox.IsChecked == true)
            {
                // OR and AND-NOT touch only the Ldt bit. For example, with Ldt|Ies set, unchecking
                // LDT leaves Ies.
                ExportFileTypes |= FileType.Ldt;
            }
            else
            {
                ExportFileTypes &= ~FileType.Ldt;
            }
        }

        private void IesExportChanged(object sender, RoutedEventArgs e)
        {
            ExportButton.IsEnabled = ExportLdtCheckBox.IsChecked == true || ExportIesCheckBox.IsChecked == true;

            if (ExportIesCheckBox.IsChecked == true)
            {
                ExportFileTypes |= FileType.Ies;
            }
            else
            {
                ExportFileTypes &= ~FileType.Ies;
            }
        }

        private void RotationAngleTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (sender is not TextBox textBox)
            {
                e.Handled = true;
                return;
            }
            // Validation runs on the text as it would look after the typed characters are inserted
            // at the caret.
            var text = textBox.Text.Insert(textBox.SelectionStart, e.Text);

            // Input is rejected unless it is an optional minus, digits, and at most one '.' or ','
            // followed by digits. So "-12,5" passes and "1.2.3" is blocked. Partial forms like "-"
            // or "" also pass.
            e.Handled = text == null || !Regex.IsMatch(text, @"^-?\d*([.,]?\d*)?$");
        }

        private void RotationAngleChanged(object sender, RoutedEventArgs e)
        {
            double value;
            // Commas become dots so that both separators parse under the invariant culture, e.g.
            // "-12,5" gives -12.5. Text that fails to parse, such as "-", leaves the previous
            // angle in place.
            if (double.TryParse(
                    RotationAngleTextBox.Text.Replace(',', '.'),
                    NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                    CultureInfo.InvariantCulture, 
                    out value))
            {
                _rotationAngle = value;
            }
        }

        private void OnStart(object sender, RoutedEventArgs e)
        {
            ExportPath = ExportPathTextBox.Text;
            RotationAngle = _rotationAngle;
            // IsChecked is a nullable bool; an indeterminate state leaves the stored flag
            // unchanged.
            if (ExportLdtCheckBox.IsChecked.HasValue) ExportLdtCheckBoxIsChecked = ExportLdtCheckBox.IsChecked.Value;
            if (ExportIesCheckBox.IsChecked.HasValue) ExportIesCheckBoxIsChecked = ExportIesCheckBox.IsChecked.Value;
            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }
        
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Closes with false. Path, angle and checkbox statics stay as they were, but
            // ExportFileTypes already reflects any toggles made.
            DialogResult = false;
        }
    }
}
