// Stands in for Ookii.Dialogs.Wpf.VistaFolderBrowserDialog: a folder picker, here the folder
// browser of Windows Forms.
using System.Windows.Forms;

namespace Ookii.Dialogs.Wpf;

public class VistaFolderBrowserDialog
{
    /// <summary>The folder shown first; the chosen one after an accepted dialog.</summary>
    public string SelectedPath { get; set; }

    /// <summary>True when a folder was chosen, false when the dialog was cancelled.</summary>
    public bool? ShowDialog()
    {
        using var dialog = new FolderBrowserDialog { SelectedPath = SelectedPath };
        if (dialog.ShowDialog() != DialogResult.OK)
        {
            return false;
        }

        SelectedPath = dialog.SelectedPath;
        return true;
    }
}
