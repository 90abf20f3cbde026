// Stands in here for the Microsoft.WindowsAPICodePack library (Dialogs); this is not the maker's
// code. Written from how this code base calls it: it hands on to the framework's own dialogs,
// System.Windows.Forms.FolderBrowserDialog for folders and Microsoft.Win32.OpenFileDialog for files.

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
    }

    public class CommonOpenFileDialog
    {
        /// <summary>True picks a folder instead of a file.</summary>
        public bool IsFolderPicker { get; set; }

        public string Title { get; set; }

        /// <summary>Folder the dialog opens at.</summary>
        public string InitialDirectory { get; set; }

        /// <summary>The folder or file picked; set when ShowDialog returns Ok.</summary>
        public string FileName { get; private set; }

        /// <summary>Shows the dialog, owned by the active window, and waits for it to close.</summary>
        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    dialog.Description = Title ?? string.Empty;
                    dialog.SelectedPath = InitialDirectory ?? string.Empty;
                    dialog.ShowNewFolderButton = true;
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return CommonFileDialogResult.Cancel;
                    FileName = dialog.SelectedPath;
                    return CommonFileDialogResult.Ok;
                }
            }

            var fileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = Title ?? string.Empty,
                InitialDirectory = InitialDirectory ?? string.Empty,
            };
            if (fileDialog.ShowDialog() != true)
                return CommonFileDialogResult.Cancel;
            FileName = fileDialog.FileName;
            return CommonFileDialogResult.Ok;
        }
    }
}
