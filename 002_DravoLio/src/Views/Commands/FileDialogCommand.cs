/*
 * Provides three cached static relay commands that show an open-file, save-file or folder dialog
 * and write the chosen path into the control passed as the command parameter. The parameter's
 * runtime type decides where the path goes. Opening a file writes to TextBox.Text or
 * RadMaskedTextInput.Value, saving writes to RadMaskedTextInput.Value, and choosing a folder
 * writes to RadMaskedTextInput.Value or CustomPathSelector_Vertical.Path. Two control names,
 * lstInputFilePath and resFilePath, narrow the filter from all files to .lst or .csv files.
 */
using GalaSoft.MvvmLight.Command;
using DravoLio.Managers;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.CustomControl;
using NGettext.Wpf;
using System;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace DravoLio.Views.Commands
{
    public static class FileDialogCommand
    {
        private static RelayCommand<object> _openFileCommand;

        private static RelayCommand<object> _saveFileCommand;

        private static RelayCommand<object> _openFolderCommand;

        public static RelayCommand<object> OpenFileCommand
        {
            get
            {
                // Built on first read and then reused from the static field by every binding.
                return _openFileCommand ?? (_openFileCommand = new RelayCommand<object>(x => OpenFileHandler(x)));
            }
        }

        public static RelayCommand<object> SaveFileCommand
        {
            get
            {
                return _saveFileCommand ?? (_saveFileCommand = new RelayCommand<object>(x => SaveFileHandler(x)));
            }
        }

        public static RelayCommand<object> OpenFolderCommand
        {
            get
            {
                return _openFolderCommand ?? (_openFolderCommand = new RelayCommand<object>(x => OpenFolderHandler(x)));
            }
        }

        #region "OpenFileCommand"
        private static void OpenFileHandler(Object args)
        {
            var openFileDialog = DialogHelper.GetInstance().OpenFileDialog("All Files (*.*)|*.*");

            // The && short-circuits, so the cast runs only when the parameter is a
            // RadMaskedTextInput. Only a control named exactly lstInputFilePath, compared
            // case-sensitively, gets the .lst-only filter in place of the all-files filter.
            if (args is RadMaskedTextInput && ((RadMaskedTextInput)args).Name.Equals("lstInputFilePath"))
            {
                openFileDialog.Filter = "(*.lst)|*.lst";
            }

            if (openFileDialog.ShowDialog() == true)
            {
                // For a parameter that is neither a TextBox nor a RadMaskedTextInput, the dialog
                // still opens but the chosen path is dropped.
                if (args is TextBox)
                {
                    (args as TextBox).Text = openFileDialog.FileName;
                }
                else if (args is RadMaskedTextInput)
                {
                    (args as RadMaskedTextInput).Value = openFileDialog.FileName;
                }
            }
        }
        #endregion

        #region "SaveFileCommand"
        private static void SaveFileHandler(Object args)
        {
            var saveFileDialog = DialogHelper.GetInstance().SaveFileDialog("All Files (*.*)|*.*");

            // As in the open handler, only a RadMaskedTextInput named exactly resFilePath has its
            // filter narrowed, here to .csv.
            if (args is RadMaskedTextInput && ((RadMaskedTextInput)args).Name.Equals("resFilePath"))
            {
                saveFileDialog.Filter = "(*.csv)|*.csv";
            }

            // Only a true result writes the path, and the target is always treated as a
            // RadMaskedTextInput.
            if (saveFileDialog.ShowDialog() == true)
            {
                (args as RadMaskedTextInput).Value = saveFileDialog.FileName;
            }
        }
        #endregion

        #region "OpenFolderCommand"
        private static void OpenFolderHandler(Object args)
        {
            var folderBrowserDialog = DialogHelper.GetInstance().OpenFolderDialog();
            // Setting IsFolderPicker makes the Code Pack dialog select folders, so FileName
            // returns the chosen folder's path.
            folderBrowserDialog.IsFolderPicker = true;
            folderBrowserDialog.Title = Translation._("请选择文件夹");
            // The dialog starts in the shared environment's default working directory, and its
            // title text goes through NGettext translation first.
            folderBrowserDialog.InitialDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;
            if (folderBrowserDialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                // A parameter of any other type leaves the chosen folder unused.
                if (args is RadMaskedTextInput)
                {
                    (args as RadMaskedTextInput).Value = folderBrowserDialog.FileName;
                }
                else if (args is CustomPathSelector_Vertical)
                {
                    (args as CustomPathSelector_Vertical).Path = folderBrowserDialog.FileName;
                }
            }
        }
        #endregion
    }
}
