/*
 * Manages the docked spreadsheet panes of the input area. Init creates the pane collection and
 * registers it with DocumentDispatcher under the key InputGroupArea, so documents opened for that
 * area, including the empty ones from NewDataFileTabCommand, land in Panes. Closing happens in two
 * steps driven by the docking control's state-change arguments. The preview step asks whether to
 * save each pane whose document is neither Fixed_Saved nor Unfixed_Saved, and it may mark the
 * close as handled. The close step then hands each pane to DocumentDispatcher.CloseDocument. A
 * resource dictionary loaded once supplies the styles for the confirm dialogs.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Managers;
using DravoLio.Managers.Services;
using DravoLio.Models;
using DravoLio.Services;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;
using NGettext;
using Telerik.Windows.Controls.Spreadsheet.Dialogs;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.Model;
using DravoLio.Utilities.Helpers;
using System.Windows.Controls;

namespace DravoLio.ViewModels
{
    public class InputViewModel : ViewModelBase
    {
        private readonly IInputService _inputService;

        /// <summary>
        /// The instance created in Init is the one handed to DocumentDispatcher; the Panes setter
        /// does not register a replacement collection.
        /// </summary>
        private ObservableCollection<RadPane> _panes;

        private int _maxTabIndex;

        /// <summary>
        /// Loaded once from Input_Resources.xaml in Init and read by key in PreviewClosePaneHandler
        /// for the confirm dialog's window and content styles.
        /// </summary>
        private ResourceDictionary _resourceDictionary;

        public InputViewModel(IInputService inputService)
        {
            _inputService = inputService;

            Init();
            InitCommands();
        }

        public int MaxTabIndex
        {
            get
            {
                var result = _maxTabIndex;
                return result;
            }
            set
            {
                if (_maxTabIndex != value)
                {
                    _maxTabIndex = value;
                    OnPropertyChanged("MaxTabIndex");
                }
            }
        }

        public ObservableCollection<RadPane> Panes
        {
            get { return _panes; }
            set
            {
                if (_panes != value)
                {
                    _panes = value;
                    OnPropertyChanged("Panes");
                }
            }
        }

        public RelayCommand NewDataFileTabCommand { get; set; }

        public RelayCommand<object> ClosePaneCommand { get; set; }

        public RelayCommand<object> PreviewClosePaneCommand { get; set; }

        public RelayCommand<object> SaveFileCommand { get; set; }

        public RelayCommand<object> SaveAsFileCommand { get; set; }

        public RelayCommand<object> FilterCommand { get; set; }

        private void Init()
        {
            _panes = new ObservableCollection<RadPane>();
            _resourceDictionary = new ResourceDictionary() { Source = new Uri(
                    @"\Views\Resources\Input_Resources.xaml", UriKind.Relative)
            };

            // LocalizationManager.Manager is a static Telerik setting, so for zh-CN this swaps the
            // spreadsheet resource set for every Telerik control created afterwards, not only this
            // view; other languages keep whatever manager is already set.
            if (EnvironmentManager.DravolioEnvironment.CurrrentLanguage.Equals("zh-CN"))
            {
                LocalizationManager.Manager = new LocalizationManager()
                {
                    ResourceManager = Startup.Localization.Languages.Spreadsheet.RadSpreadsheetResources.ResourceManager
                };
            }

            // The string key links this collection to the area name that NewDataFileTabCommand
            // below and OpenProjectFile in MainViewModel pass to DocumentDispatcher.
            DocumentDispatcher.RegistWorkArea("InputGroupArea", _panes);
        }

        private void InitCommands()
        {
            // Opens an empty Xlsx document in the area registered in Init, because no file path is
            // passed.
            NewDataFileTabCommand = new RelayCommand(() => DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.Xlsx, "InputGroupArea"));
            PreviewClosePaneCommand = new RelayCommand<object>(x => PreviewClosePaneHandler(x));
            ClosePaneCommand = new RelayCommand<object>(x => ClosePaneHandler(x));
        }

        private void PreviewClosePaneHandler(object sender)
        {
            // The parameter is the docking control's StateChangeEventArgs; setting its Handled
            // flag below is how a pane's close is stopped.
            var currentTabItems = sender as StateChangeEventArgs;
            foreach (RadPane item in currentTabItems.Panes)
            {
                // Each pane's content is cast to UserControl, and its DataContext carries the
                // document view model that is tested below.
                var documentViewModel = ((UserControl)item.Content).DataContext;

                if (documentViewModel is DocumentViewModelBase documentModule)
                {
                    // A pane in the Fixed_Saved state is skipped, and the panes after it are still
                    // checked in this pass.
                    if (documentModule.DocumentState == DocumentViewModelBase.DocumentPaneState.Fixed_Saved)
                    {
                        continue;//关闭已编辑且保存成功的文件
                    }
                    else if (documentModule.DocumentState == DocumentViewModelBase.DocumentPaneState.Unfixed_Saved)
                    {
                        continue;//关闭未保存的文件
                    }

                    // Asterisks are removed and trailing spaces trimmed from the pane header, so a
                    // header of 'data.xlsx *' shows as 'data.xlsx' in both the dialog title and
                    // the message.
                    var headerTextContent = string.Format(NGettext.Wpf.Translation._("{0} - 未保存"), item.Header.ToString().Replace("*", "").TrimEnd());
                    var contentTextContent = string.Format(NGettext.Wpf.Translation._("文档 \"{0}\" 内容已变更，确定保存更改？"), "'"+ item.Header.ToString().Replace("*", "").TrimEnd()+"'"); ;
                    RadWindow.Confirm(new DialogParameters()
                    {
                        Header = headerTextContent,
                        Content = contentTextContent,
                        Closed = (closeSender, closeE) =>
                        {
                            bool? resultClicked = closeE.DialogResult;
                            bool confirmed = true;
                            // An OK result saves through the document's IDocument.SaveHandler, and
                            // the close goes ahead.
                            if (resultClicked == confirmed)
                            {
                                ((IDocument)documentModule).SaveHandler();
                            }
                            else
                            {
                                var notConfirmed = false;
                                // A false result whose PromptResult is the string "False" comes
                                // from MainViewModel.DoNotSaveHandler, so the pane closes without
                                // saving; any other non-OK result, such as a cancelled dialog,
                                // marks the event handled and keeps the pane open.
                                if (notConfirmed.ToString() != closeE.PromptResult)
                                {
                                    currentTabItems.Handled = true;
                                }
                            }
                        },
                        WindowStyle = (Style)_resourceDictionary["CustomizedWindowStyle"],
                        ContentStyle = (Style)_resourceDictionary["CustomizedConfirmDialogStyle"]
                    });
                }
            }
        }

        private void ClosePaneHandler(object sender)
        {
            // Runs after the preview step; each pane named in the event is handed to
            // DocumentDispatcher.CloseDocument.
            var currentTabItems = sender as StateChangeEventArgs;
            foreach (RadPane item in currentTabItems.Panes)
            {
                DocumentDispatcher.CloseDocument(item);
            }
        }
    }
}
