/*
 * Exposes static relay commands that views can bind to. One command passes a URL string to
 * ProcessHelper.Start. The other two show a file or folder dialog from DialogHelper and write the
 * chosen path into the RadMaskedTextInput passed as the command parameter. Each command is built
 * on its first read and cached in its static field, so every binding shares that one instance.
 * Only ObjectDisposedException, Win32Exception and FileNotFoundException from starting the URL are
 * caught and logged; any other exception reaches the caller.
 */
using GalaSoft.MvvmLight.Command;
using DravoLio.Utilities.Helpers;
using NLog;
using System;
using System.ComponentModel;
using System.IO;
using Telerik.Windows.Controls;

namespace DravoLio.Views.Commands
{
    public static class DravoLioCommand
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private static RelayCommand<string> _openURLCommand;

        private static RelayCommand<Object> _selectedFileCommand;

        private static RelayCommand<Object> _selectedFolderCommand;

        private static RelayCommand<Object> _minWorkAreaCommand;

        private static RelayCommand<Object> _maxWorkAreaCommand;

        public static RelayCommand<string> OpenURLCommand
        {
            get
            {
                // The ?? with assignment builds the command only while the field is null; every
                // later read returns the cached instance.
                return _openURLCommand ?? (_openURLCommand = new RelayCommand<string>(x => OpenUrlHandler(x)));
            }
        }

        public static RelayCommand<Object> SelectedFileCommand
        {
            get
            {
                return _selectedFileCommand ?? (_selectedFileCommand = new RelayCommand<object>(x => SelectedFileHandler(x)));
            }
        }

        public static RelayCommand<Object> SelectedFolderCommand
        {
            get
            {
                return _selectedFolderCommand ?? (_selectedFolderCommand = new RelayCommand<object>(x => SelectedFolderHandler(x)));
            }
        }

        #region "OpenURLCommand"
        private static void OpenUrlHandler(string url)
        {
            try
            {
                // Each of the three caught exception types is logged by its message alone, without
                // the stack trace, and the command then returns normally.
                ProcessHelper.Start(url);
            }
            catch (ObjectDisposedException ex)
            {
                _logger.Error(ex.Message);
            }
            catch (Win32Exception ex)
            {
                _logger.Error(ex.Message);
            }
            catch (FileNotFoundException ex)
            {
                _logger.Error(ex.Message);
            }
        }
        #endregion

        #region "SelectedFileCommand"
        private static void SelectedFileHandler(Object args)
        {
            // The command parameter is expected to be the RadMaskedTextInput that receives the
            // chosen path.
            RadMaskedTextInput radMTI = args as RadMaskedTextInput;

            var openFileDialog = DialogHelper.GetInstance().OpenFileDialog("All Files (*.*)|*.*");
            // The path is written only when ShowDialog returns true; cancelling or closing the
            // dialog leaves the control's value unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                radMTI.Value = openFileDialog.FileName;
            }
        }
        #endregion

        #region "SelectedFolderCommand"
        private static void SelectedFolderHandler(Object args)
        {
            RadMaskedTextInput radMTI = args as RadMaskedTextInput;

            var folderBrowserDialog = DialogHelper.GetInstance().OpenFolderDialog();
            // Only an Ok result from the Windows API Code Pack dialog writes FileName into the
            // control. No title or initial directory is set here, so the dialog keeps whatever
            // DialogHelper gave it.
            if (folderBrowserDialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                radMTI.Value = folderBrowserDialog.FileName;
            }
        }
        #endregion
    }
}
