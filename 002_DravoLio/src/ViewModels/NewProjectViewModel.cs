/*
 * Creates a new project from a name and a parent folder, which starts as the user's documents
 * path. OK, or Enter in the input, checks the name and rejects the open project's own folder. It
 * then creates <folder>\<name> and refuses if a .masproj with that name already exists there;
 * otherwise it closes the dialog and passes the project file path to Main.Restart. Any exception
 * raised along the way goes to ExceptionHandler.
 */
using DravoLio.Managers;
using DravoLio.Utilities.Exceptions;
using DravoLio.Utilities.Helpers;
using DravoLio.Services;
using DravoLio.ViewModels;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.IO;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls;
using DravoLio.Utilities.Commons;
using NGettext.Wpf;

namespace DravoLio.ViewModels
{
    public class NewProjectViewModel : ViewModelBase
    {
        private string _projectName;
        private string _workingDirectory;

        public NewProjectViewModel()
        {
            _projectName = String.Empty;
            _workingDirectory = Common.MyDocumentsPath;

            LoadCommands();
        }

        public string ProjectName
        {
            get { return _projectName; }
            set
            {
                if (_projectName != value)
                {
                    _projectName = value;
                    OnPropertyChanged("ProjectName");
                }
            }
        }

        public string WorkingDirectory
        {
            get { return _workingDirectory; }
            set
            {
                if (_workingDirectory != value)
                {
                    _workingDirectory = value;
                    OnPropertyChanged("WorkingDirectory");
                }
            }
        }

        public RelayCommand<object> OKCommand { get; set; }

        public RelayCommand<object> OpenFolderCommand { get; set; }

        public RelayCommand<object> KeyDownCommand { get; set; }

        private void LoadCommands()
        {
            this.OKCommand = new RelayCommand<object>(x => OKHandler(x));
            this.OpenFolderCommand = new RelayCommand<object>(x => OpenFolderHandler(x));
            this.KeyDownCommand = new RelayCommand<object>(x => KeyDownHandler(x));
        }

        private void OKHandler(object args)
        {
            try
            {
                if (string.IsNullOrEmpty(this.ProjectName))
                {
                    PopupAlertUI(Translation._("请输入项目名。"), "信息");
                    return;
                }

                // Paths are joined with backslashes: WorkingDirectory C:\Work and name PK1 give
                // C:\Work\PK1, and then C:\Work\PK1\PK1.masproj.
                string projectDir = this.WorkingDirectory + @"\" + this.ProjectName;

                if (EnvironmentManager.CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    string currentWorkingDir = Path.GetDirectoryName(EnvironmentManager.ZipFilePath);
                    // string.Equals is ordinal and case-sensitive, so only the exact text of the
                    // open project's folder is rejected; its subfolders are allowed.
                    if (this.WorkingDirectory.Equals(currentWorkingDir))
                    {
                        string msg = Translation._("不能在项目路径下新建项目，请选择其他路径。");
                        PopupAlertUI(msg, "信息");
                        return;
                    }
                }

                // The folder is created before the duplicate check and stays in place when that
                // check fails; an existing folder is reused.
                Directory.CreateDirectory(projectDir);

                string projectFilePath = projectDir + @"\" + this.ProjectName + ".masproj";

                if (File.Exists(projectFilePath))
                {
                    PopupAlertUI(Translation._("已存在同名项目，请修改项目名。"), "信息");
                    return;
                }

                (args as RadWindow).Close();

                // This method does not write the .masproj file; it only passes the file's path on
                // after the dialog has closed.
                Main.Restart(projectFilePath);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handling(ex);
            }
        }

        private void OpenFolderHandler(object args)
        {
            var fileDialog = DialogHelper.GetInstance().OpenFolderDialog();
            // The chosen folder goes into the input control passed as the parameter, not directly
            // into WorkingDirectory.
            if (fileDialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                (args as RadMaskedTextInput).Value = fileDialog.FileName;
            }
        }

        private void KeyDownHandler(object args)
        {
            var e = args as System.Windows.Input.KeyEventArgs;
            if (e.Key.Equals(System.Windows.Input.Key.Return))
            {
                // Enter looks up the input's enclosing RadWindow so that OKHandler can close it.
                var win = (e.Source as RadMaskedTextInput).ParentOfType<RadWindow>();
                OKHandler(win);
            }
        }
    }
}
