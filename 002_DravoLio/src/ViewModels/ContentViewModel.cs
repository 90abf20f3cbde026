/*
 * Keeps the state behind the main content area: the saved flag, formula-bar visibility and icon,
 * which pane is selected, and which work area ("InputGroupArea" or "EditorGroupArea") is current.
 * UI events reach it through RelayCommands whose lambdas forward to private handlers. The
 * active-pane handler sets the current area from the event source and from whichever element has
 * keyboard focus. Work-area size limits live in WorkAreaSizeInfo objects kept by
 * DocumentDispatcher.SizeManager. CreateWorkAreaSizeInfoAndBindingControl registers one of these
 * objects and binds a RadSplitContainer's MinHeight, MaxHeight and Tag to it.
 */
using DravoLio.Managers;
using DravoLio.Utilities.Helpers;
using DravoLio.Views;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Dialogs;
using NLog;
using System;
using System.Globalization;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using Telerik.Windows.Controls.Spreadsheet;
using Telerik.Windows.Controls.Spreadsheet.Worksheets;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls.Navigation;

namespace DravoLio.ViewModels
{
    public class ContentViewModel : ViewModelBase
    {
        private bool _savedFlag;
        private string _toggleFormulaBar = null;
        private bool _checkedFormulaBar = false;
        private string _showFormulaIcon;
        private bool _filePaneSelected = false;
        private bool _projectPaneSelected = false;
        /// <summary>
        /// Only "InputGroupArea" and "EditorGroupArea" are assigned in this class; Init sets the
        /// first as the starting value.
        /// </summary>
        private string _currentArea = null;

        public ContentViewModel()
        {
            // Init runs before InitCommands, so the current area already has its default when the
            // commands exist.
            Init();
            InitCommands();
        }

        public const string CENTER_LEFT_CONTAINER = "CenterLeftContainer";
        public const string CENTER_RIGHT_CONTAINER = "CenterRightContainer";

        /// <summary>
        /// This and the other bool and string properties raise PropertyChanged only when the value
        /// actually changes; assigning the same value is silent.
        /// </summary>
        public bool SavedFlag
        {
            get { return _savedFlag; }
            set
            {
                if (_savedFlag != value)
                {
                    _savedFlag = value;
                    OnPropertyChanged("SavedFlag");
                }
            }
        }

        public string ToggleFormulaBar
        {
            get
            {
                // Reading the property before any set gives "Collapsed" and stores it, without
                // raising a change notification.
                if (_toggleFormulaBar == null)
                {
                    _toggleFormulaBar = "Collapsed";
                }
                return _toggleFormulaBar;
            }
            set
            {
                if (_toggleFormulaBar != value)
                {
                    _toggleFormulaBar = value;
                    OnPropertyChanged("ToggleFormulaBar");
                }
            }
        }

        public bool CheckedFormulaBar
        {
            get { return _checkedFormulaBar; }
            set
            {
                if (_checkedFormulaBar != value)
                {
                    _checkedFormulaBar = value;
                    OnPropertyChanged("CheckedFormulaBar");
                }
            }
        }

        public string ShowFormulaIcon
        {
            get
            {
                if (string.IsNullOrEmpty(_showFormulaIcon))
                {
                    // "&#xe015".Substring(3, 4) is "e015", which is parsed as hex 0xE015 and cast
                    // to char, giving the single character U+E015. It is rebuilt whenever the
                    // field is null or empty.
                    _showFormulaIcon = ((char)int.Parse("&#xe015".Substring(3, 4), NumberStyles.HexNumber)).ToString();
                }
                return _showFormulaIcon;
            }

            set
            {
                if (_showFormulaIcon != value)
                {
                    _showFormulaIcon = value;
                    OnPropertyChanged("ShowFormulaIcon");
                }
            }
        }

        public bool FilePaneSelected {
            get { return _filePaneSelected;}
            set
            {
                if (_filePaneSelected != value)
                {
                    _filePaneSelected = value;
                    OnPropertyChanged("FilePaneSelected");
                }
            }
        }

        public string CurrentArea {
            get { return _currentArea;}
            set
            {
                if (_currentArea != value)
                {
                    _currentArea = value;
                    OnPropertyChanged("CurrentArea");
                }
            }
        }

        public bool ProjectPaneSelected {
            get { return _projectPaneSelected;}
            set
            {
                if (_projectPaneSelected != value)
                {
                    _projectPaneSelected = value;
                    OnPropertyChanged("ProjectPaneSelected");
                }
            }
        }
        public RelayCommand OpenWorkingDirectoryCommand { get; set; }
        public RelayCommand<string> CreateRTabWithOpenFileCommand { get; set; }
        public RelayCommand<object> ActivePaneChangedCommand { get; set; }
        public RelayCommand<object> SizeStateChangeCommand { get; set; }

        /// <summary>
        /// Writes the field rather than the property, so no CurrentArea notification is raised
        /// during construction.
        /// </summary>
        private void Init()
        {
            _currentArea = "InputGroupArea";
        }

        private void InitCommands()
        {
            // The open-folder command takes no parameter; the other two pass the command parameter
            // through as object.
            OpenWorkingDirectoryCommand = new RelayCommand(OpenWorkingDirectoryHandler);

            ActivePaneChangedCommand = new RelayCommand<object>((x) =>
            {
                ActivePaneChangedHandler(x);
            });

            SizeStateChangeCommand = new RelayCommand<object>((x) =>
            {
                SizeStateChangeHandler(x);
            });
        }

        /// <summary>
        /// The column is registered first, then the size info is created under it. If creation
        /// reports false, or the container or the stored info is null, nothing is bound. The
        /// defaulted parameter is Normal.
        /// </summary>
        public void CreateWorkAreaSizeInfoAndBindingControl(RadSplitContainer radSplitContainer, String infoKey, String columnKey
            , WorkAreaSizeState intitalState = WorkAreaSizeState.Normal) {
            DocumentDispatcher.SizeManager.RegistWorkAreasColumn(columnKey);
            if (!DocumentDispatcher.SizeManager.CreateInfoToWorkArea(infoKey, columnKey, intitalState)) {
                return;
            }
            WorkAreaSizeInfo workAreaSizeInfo = DocumentDispatcher.SizeManager.GetSizeInfo(infoKey);
            if (radSplitContainer == null || workAreaSizeInfo == null) {
                return;
            }
            Binding maxSizeBinding = new Binding("MaxHeight");
            maxSizeBinding.Source = workAreaSizeInfo;
            maxSizeBinding.Mode = BindingMode.TwoWay;
            Binding minSizeBinding = new Binding("MinHeight");
            minSizeBinding.Source = workAreaSizeInfo;
            minSizeBinding.Mode = BindingMode.TwoWay;
            // A binding with no path binds to the source object itself, so the container's Tag
            // holds the WorkAreaSizeInfo.
            Binding tagBinding = new Binding();
            tagBinding.Source = workAreaSizeInfo;
            tagBinding.Mode = BindingMode.OneWay;
            radSplitContainer.SetBinding(FrameworkElement.MaxHeightProperty, maxSizeBinding);
            radSplitContainer.SetBinding(FrameworkElement.MinHeightProperty, minSizeBinding);
            radSplitContainer.SetBinding(FrameworkElement.TagProperty, tagBinding);
        }


        private void OpenWorkingDirectoryHandler()
        {
            var dialogHelper = DialogHelper.GetInstance();
            CommonOpenFileDialog dialog = dialogHelper.OpenFolderDialog();
            // Only an OK result applies the folder: the global option, the explorer default and
            // the environment manager all get the same path. Cancelling leaves all three
            // unchanged.
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                GlobalOptions.DefaultWorkingDirectory = dialog.FileName;
                Explorer.DefaultWorkingDirectory= dialog.FileName;
                EnvironmentManager.UpdateDefaultWorkingDirecotry(dialog.FileName);
            }
        }

        private void PaneGroupCreatedHandler(object e)
        {
            // Tags only RadPaneGroup instances that have no serialization tag yet; an existing tag
            // is kept.
            if (e is ElementCreatedEventArgs args && args.CreatedElement is RadPaneGroup paneGroup &&
                RadDocking.GetSerializationTag(paneGroup) == null)
            {
                RadDocking.SetSerializationTag(paneGroup, "CustomSerializationTag");
            }
        }



        /// <summary>
        /// Later checks win: an Editor or Input source overrides whatever the focus check chose. If
        /// nothing matches, the current area stays as it was. The handler writes the field, so
        /// bound views get no notification from it.
        /// </summary>
        private void ActivePaneChangedHandler(object args)
        {
            RoutedEventArgs routedEventArgs = args as ActivePangeChangedEventArgs;
            // When the docking control itself raised the event, the area comes from keyboard
            // focus: a Chromium browser showing a NONMEMDocumentViewModel means the editor, and a
            // worksheet editor presenter means the input.
            if ((args as ActivePangeChangedEventArgs).Source is RadDocking) {
                UIElement keyboardFocusingElement = Keyboard.FocusedElement as UIElement;
                if (keyboardFocusingElement is ChromiumWebBrowser chromiumWebBrowser &&
                    chromiumWebBrowser.DataContext is NONMEMDocumentViewModel) {
                    _currentArea = "EditorGroupArea";
                }
                if (keyboardFocusingElement is NormalWorksheetEditorPresenter)
                {
                    _currentArea = "InputGroupArea";
                }
            }

            if (routedEventArgs.Source is Editor)
            {
                _currentArea = "EditorGroupArea";
            }

            if (routedEventArgs.Source is Input)
            {
                _currentArea = "InputGroupArea";
            }
        }

        /// <summary>
        /// A non-string parameter, including null, is ignored; a string is passed to the size
        /// manager as the state key.
        /// </summary>
        private void SizeStateChangeHandler(object sender) {
            if (sender is String) {
                DocumentDispatcher.SizeManager.ChangeSizeState((string)sender);
            }
        }
    }
}
