/*
 * Builds file and folder dialogs and remembers the folder the user last picked in an open or save
 * dialog, so the next such dialog starts there. The dialogs are returned unshown, and the caller
 * shows them. The remembered folder starts at the environment's default working directory. It
 * lives only in the single instance made by the static constructor and handed out by GetInstance.
 */
using static DravoLio.Managers.EnvironmentManager;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.ComponentModel;
using System.IO;

namespace DravoLio.Utilities.Helpers
{
    public class DialogHelper
    {
        private static DialogHelper _singleton;

        private string _defaultDirectory = DravolioEnvironment.DefaultWorkingDirectory;

        static DialogHelper()
        {
            _singleton = new DialogHelper();
        }

        public static DialogHelper GetInstance()
        {
            return _singleton;
        }

        public CommonOpenFileDialog OpenFolderDialog()
        {
            CommonOpenFileDialog openFolderDialog = new CommonOpenFileDialog()
            {
                IsFolderPicker = true
            };
            openFolderDialog.Title = "Select Folder:";
            // Folder pickers always start at the environment default and neither read nor update
            // the remembered folder.
            openFolderDialog.InitialDirectory = DravolioEnvironment.DefaultWorkingDirectory;
            return openFolderDialog;
        }

        public OpenFileDialog OpenFileDialog(String filter = "All Files (*.*)|*.*")
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                InitialDirectory = _defaultDirectory,
                Filter = filter
            };
            openFileDialog.FileOk += Dialog_FileOk;
            return openFileDialog;
        }

        public SaveFileDialog SaveFileDialog(String filter = "All Files (*.*)|*.*")
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog()
            {
                InitialDirectory = _defaultDirectory,
                Filter = filter
            };
            saveFileDialog.FileOk += Dialog_FileOk;
            return saveFileDialog;
        }

        /// <summary>
        /// Runs when the user confirms a file in a dialog built here. The directory of the chosen
        /// file becomes the start folder for later open and save dialogs.
        /// </summary>
        private void Dialog_FileOk(object sender, CancelEventArgs e)
        {
            if (sender is OpenFileDialog)
            {
                _defaultDirectory = Path.GetDirectoryName(((OpenFileDialog)sender).FileName);
            }
            else if (sender is SaveFileDialog)
            {

                _defaultDirectory = Path.GetDirectoryName(((SaveFileDialog)sender).FileName);
            }
        }
    }
}
