/*
 * Tracks the document panes open in each named work area and opens, reuses, floats, pins, renames
 * and closes them. Callers first register a work area as a name plus a pane collection.
 * AddDocument then either selects a pane that already shows the file, refills a reusable temporary
 * pane of the same type, or asks the document factory for a new pane. The view model behind each
 * pane is reached through the pane's UserControl DataContext. Adds and closes send a
 * "DocumentChange" message through the MVVM Light messenger, and the work-area size manager
 * restores or minimizes the input area as its documents come and go.
 */
using GalaSoft.MvvmLight.Messaging;
using DravoLio.Factorys.Services;
using DravoLio.Managers.Services;
using DravoLio.Services;
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;
using DravoLio.Views.Converters;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace DravoLio.Managers
{
    /// <summary>
    /// Every lookup here walks the registered areas and reads each pane's document view model from
    /// its UserControl content, so panes are expected to carry that shape.
    /// </summary>
    public class DocumentManager : IDocumentManagerService
    {
        private static NLog.Logger _logger = LogManager.GetCurrentClassLogger();
        private IDocumentFactoryService _documentFactory;
        private IWorkAreaSizeManagerService _workAreaSizeManager;
        /// <summary>
        /// Maps a work-area name such as "InputGroupArea" to the pane collection that was
        /// registered for it. The manager changes that same collection instance rather than a copy.
        /// </summary>
        protected Dictionary<string, ObservableCollection<RadPane>> _workAreas;


        public DocumentManager(IDocumentFactoryService documentFactory, IWorkAreaSizeManagerService workAreaSizeManager)
        {
            _documentFactory = documentFactory;
            _workAreaSizeManager = workAreaSizeManager;
            _workAreas = new Dictionary<string, ObservableCollection<RadPane>>();
        }

        public Dictionary<string, ObservableCollection<RadPane>> WorkAreas
        {
            get
            {
                return _workAreas;
            }
        }

        #region IDocumentManagerService implements

        /// <summary>
        /// Accepts the area only when the key is non-empty, not yet registered and the collection
        /// is non-null. A duplicate key returns false and leaves the first registration in place.
        /// </summary>
        public bool RegistWorkArea(string key, ObservableCollection<RadPane> panes)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(key) && !_workAreas.Keys.Contains(key) && panes != null)
            {
                _workAreas.Add(key, panes);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Returns true only when the key was registered. Panes in the removed collection are left
        /// untouched.
        /// </summary>
        public bool UnregistWorkArea(string key)
        {
            bool result = false;
            if (_workAreas.Keys.Contains(key))
            {
                _workAreas.Remove(key);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// AddDocument with target area
        /// </summary>
        /// <param name="documentType"></param>
        /// <param name="targetArea">InputGroupArea or DisplayGroupArea</param>
        /// <param name="filePath">if filePath is not empty, read file and setup ui</param>
        /// <returns></returns>
        public bool AddDocument(DocumentViewModelBase.DocumentType documentType, string targetArea, string filePath, object[] args)
        {
            // Float mode is read from the keyboard at call time, so holding Ctrl while a document
            // is opened makes it float instead of docking.
            bool floatMode = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

            string header = string.Empty;
            // A header is built only for untitled documents. A document opened from a file gets an
            // empty header here and relies on the factory for its title.
            if (string.IsNullOrEmpty(filePath))
            {
                header = GetUntitledHeader(targetArea, documentType);
            }

            // First case: the file is already open in this area. ValidateAlreadyOpened has already
            // selected the pane, so this branch only floats it and restores a minimized area.
            if (!string.IsNullOrEmpty(filePath) && ValidateAlreadyOpened(documentType, targetArea, filePath, args))
            {
                RadPane targetPane = this.FindDocumentPane(filePath, targetArea);
                if (targetPane != null)
                {
                    if (floatMode)
                    {
                        this.SetRadpaneFloating(targetPane);
                    }
                }
                if (!string.IsNullOrEmpty(targetArea) && _workAreas.Keys.Contains(targetArea))
                {
                    var workareaSizeInfo = _workAreaSizeManager.GetSizeInfo(targetArea);
                    // The area is brought back from minimized only when the document stays docked.
                    // A floating pane does not need the docked area to be visible.
                    if (workareaSizeInfo != null && workareaSizeInfo.SizeState == WorkAreaSizeState.Min && !floatMode)
                    {
                        workareaSizeInfo.SizeState = WorkAreaSizeState.Normal;
                    }
                }
                return true;
            }

            // Second case: an unfixed, saved pane of the same type is refilled with the new
            // content instead of adding another tab.
            if (ValidateHasTempDocument(documentType, targetArea, filePath, args))
            {
                if (!string.IsNullOrEmpty(targetArea) && _workAreas.Keys.Contains(targetArea))
                {
                    RadPane targetPane = this.FindDocumentPane(filePath, targetArea);
                    if (targetPane != null)
                    {
                        if (floatMode)
                        {
                            this.SetRadpaneFloating(targetPane);

                        }

                    }
                    var workareaSizeInfo = _workAreaSizeManager.GetSizeInfo(targetArea);
                    if (workareaSizeInfo != null && workareaSizeInfo.SizeState == WorkAreaSizeState.Min && !floatMode)
                    {
                        workareaSizeInfo.SizeState = WorkAreaSizeState.Normal;
                    }

                }
                return true;
            }

            // Third case: a new pane from the factory. The factory may return null, and the method
            // then returns false without changing any area.
            var newPane = _documentFactory.GetDocumentInstance(documentType, header, filePath, args);
            if (!string.IsNullOrEmpty(targetArea) && _workAreas.Keys.Contains(targetArea) && newPane != null)
            {
                _workAreas[targetArea].Add(newPane);

                // CTRL+double click opens the document as a floating window
                if (floatMode)
                {
                    // Floating needs a loaded pane. An unloaded pane is floated from its first
                    // Loaded event, and the handler removes itself so later reloads do not float
                    // the pane again.
                    if (!newPane.IsLoaded)
                    {
                        RoutedEventHandler handler = null;
                        handler = (sender, e) =>
                         {
                             RadPane currentPane = (RadPane)sender;
                             this.SetRadpaneFloating(newPane);
                             currentPane.Loaded -= handler;
                         };
                        newPane.Loaded += handler;
                    }
                    else
                    {
                        this.SetRadpaneFloating(newPane);
                    }
                }


                // When a new pane is added, only the input area is restored from minimized,
                // whereas the first two cases restore any registered area.
                if (targetArea == "InputGroupArea")
                {
                    var workareaSizeInfo = _workAreaSizeManager.GetSizeInfo(targetArea);
                    if (workareaSizeInfo != null && workareaSizeInfo.SizeState == WorkAreaSizeState.Min && !floatMode)
                    {
                        workareaSizeInfo.SizeState = WorkAreaSizeState.Normal;
                    }
                }




                // When a docuemnt is added into one/other work area, a document changed message will be sent.
                var source = newPane;

                // If the source viewmodel is null, accessing newPane.Content.DataContext would throw a null reference exception.
                if (source.Content is UserControl)
                {
                    UserControl usrCtl = (UserControl)source.Content;

                    if (usrCtl.DataContext is DocumentViewModelBase)
                    {

                        var sourceVM = (DocumentViewModelBase)usrCtl.DataContext;

                        // The mode is Add because a pane was just added; receivers of
                        // "DocumentChange" can tell it apart from a close.
                        var routedMessage = new DocumentChangedRoute()
                        {
                            source = sourceVM,
                            Mode = DocumentChangedRoute.DocChangeMode.Add
                        };
                        Messenger.Default.Send(new NotificationMessage<DocumentChangedRoute>(this, routedMessage, "DocumentChange"));
                    }


                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares paths by plain string equality, so the same file written with different casing
        /// or separators does not match. A path to a file that no longer exists on disk never
        /// matches.
        /// </summary>
        private RadPane FindDocumentPane(string absPath, string targetArea = null)
        {
            if (string.IsNullOrEmpty(absPath) || !System.IO.File.Exists(absPath))
            {
                return null;
            }

            // An empty or unknown area name widens the search to every registered area, and the
            // first match in dictionary order wins.
            if (string.IsNullOrEmpty(targetArea) || !_workAreas.ContainsKey(targetArea))
            {
                foreach (KeyValuePair<string, ObservableCollection<RadPane>> item in this._workAreas)
                {
                    foreach (RadPane pane in item.Value)
                    {
                        if (((DocumentViewModelBase)(((UserControl)pane.Content).DataContext)).AbsoluteFilePath == absPath)
                        {
                            return pane;
                        }
                    }
                }

            }
            else
            {
                foreach (RadPane pane in this._workAreas[targetArea])
                {
                    if (((DocumentViewModelBase)(((UserControl)pane.Content).DataContext)).AbsoluteFilePath == absPath)
                    {
                        return pane;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Only the first area holding the pane is considered. If the document's Close returns
        /// false, the loop stops and nothing is removed, so a document can veto its own close.
        /// </summary>
        public bool CloseDocument(RadPane targetPane)
        {
            foreach (KeyValuePair<string, ObservableCollection<RadPane>> item in this._workAreas)
            {
                if (item.Value.Contains(targetPane))
                {
                    if (((IDocument)(((UserControl)targetPane.Content).DataContext)).Close())
                    {
                        DocumentViewModelBase vm = (DocumentViewModelBase)(((UserControl)targetPane.Content).DataContext);
                        // Module import documents run their module's save handler and are disposed
                        // before the pane leaves the collection, so the message receivers below
                        // get a view model that is already disposed.
                        if (vm.DocType == DocumentViewModelBase.DocumentType.Module && vm is ModuleImportDocumentViewModel)
                        {
                            if (((ModuleImportDocumentViewModel)vm).ModuleVm != null && ((ModuleImportDocumentViewModel)vm).ModuleVm is IModuleImportDocument_Module)
                            {
                                ((IModuleImportDocument_Module)((ModuleImportDocumentViewModel)vm).ModuleVm).SaveHandler();
                            }

                            ((ModuleImportDocumentViewModel)vm).Dispose();



                        }

                        // The pane is removed before the count test below, so closing the last
                        // input document sees a count of 0 and minimizes the area.
                        item.Value.Remove(targetPane);

                        // minimize the input work area when its last document is closed
                        if (item.Key == "InputGroupArea")
                        {
                            WorkAreaSizeInfo wsInfo = _workAreaSizeManager.GetSizeInfo(item.Key);
                            if (item.Value.Count == 0 && wsInfo != null && wsInfo.SizeState != WorkAreaSizeState.Min)
                            {
                                wsInfo.SizeState = WorkAreaSizeState.Min;
                            }
                        }

                        // When a docuemnt is removed from one/other work area, a document changed message will be sent.
                        var routedMessage = new DocumentChangedRoute()
                        {
                            source = vm,
                            Mode = DocumentChangedRoute.DocChangeMode.Remove
                        };
                        Messenger.Default.Send(new NotificationMessage<DocumentChangedRoute>(this, routedMessage, "DocumentChange"));
                        return true;
                    }
                    break;

                }
            }
            return false;
        }

        /// <summary>
        /// The method returns on the first match instead of continuing the loop, because
        /// CloseDocument(pane) may have just removed an item from the collection being enumerated.
        /// Only panes whose DataContext is a document view model are compared.
        /// </summary>
        public bool CloseDocument(string absulotePath)
        {
            foreach (KeyValuePair<string, ObservableCollection<RadPane>> item in this._workAreas)
            {
                foreach (RadPane pane in item.Value)
                {
                    if (((UserControl)pane.Content).DataContext is DocumentViewModelBase &&
                           ((DocumentViewModelBase)((UserControl)pane.Content).DataContext).AbsoluteFilePath == absulotePath)
                    {
                        return this.CloseDocument(pane);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for a pane by both document type and path across all areas. Pinning changes only
        /// the view model's state, and the pane header follows that state wherever BindingUIElement
        /// bound it.
        /// </summary>
        public bool PinDocumentPane(DocumentViewModelBase.DocumentType documentType, string filePath)
        {
            foreach (KeyValuePair<string, ObservableCollection<RadPane>> item in this._workAreas)
            {
                foreach (RadPane pane in item.Value)
                {
                    DocumentViewModelBase vm = (DocumentViewModelBase)(((UserControl)pane.Content).DataContext);

                    if (vm.DocType == documentType && vm.AbsoluteFilePath == filePath)
                    {
                        // Unfixed_Saved becomes Fixed_Saved. In the else branch the Unfixed_Saved
                        // test can never be true, so only Unfixed_Unsaved becomes Fixed_UnSaved.
                        // The break stops only the inner loop, and the method always returns
                        // false.
                        if (vm.DocumentState == DocumentViewModelBase.DocumentPaneState.Unfixed_Saved)
                        {
                            vm.DocumentState = DocumentViewModelBase.DocumentPaneState.Fixed_Saved;
                        }
                        else
                        {
                            if (vm.DocumentState == DocumentViewModelBase.DocumentPaneState.Unfixed_Saved ||
                                vm.DocumentState == DocumentViewModelBase.DocumentPaneState.Unfixed_Unsaved)
                            {
                                vm.DocumentState = DocumentViewModelBase.DocumentPaneState.Fixed_UnSaved;
                            }
                        }

                        break;

                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A pane that is already floating is left as it is. Otherwise floating is done now or
        /// deferred to the pane's first Loaded event, as in AddDocument. The break ends only the
        /// inner loop, and the method returns false in every case.
        /// </summary>
        public bool FloatDocumentPane(string absulotePath)
        {
            foreach (KeyValuePair<string, ObservableCollection<RadPane>> item in this._workAreas)
            {
                foreach (RadPane pane in item.Value)
                {

                    if (((DocumentViewModelBase)(((UserControl)pane.Content).DataContext)).AbsoluteFilePath == absulotePath)
                    {
                        if (pane.IsFloating)
                        {
                            break;
                        }

                        if (!pane.IsLoaded)
                        {
                            RoutedEventHandler handler = null;
                            handler = (sender, e) =>
                             {
                                 RadPane currentPane = (RadPane)sender;
                                 this.SetRadpaneFloating(currentPane);
                                 currentPane.Loaded -= handler;
                             };
                            pane.Loaded += handler;
                        }
                        else
                        {
                            this.SetRadpaneFloating(pane);
                        }
                        break;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The function is to setup a floating document window at the middle of workspace.  
        /// Its width is 1000 and its height is 80% of the work area height.  
        /// </summary>
        /// <param name="pane"></param>
        private void SetRadpaneFloating(RadPane pane)
        {
            // The size comes from the desktop work area. For a 1920 by 1040 work area, the height
            // is (int)(1040 * 0.8) = 832, the width is 1000, the left is (1920 - 1000) / 2 = 460
            // and the top is (1040 - 832) / 2 = 104.
            Double new_height = (int)(SystemParameters.WorkArea.Height * 0.8);
            double new_width;
            if (SystemParameters.WorkArea.Width > 100)
            {
                new_width = 1000;
            }
            else
            {
                new_width = SystemParameters.WorkArea.Width;
            }


            int new_left = (int)((SystemParameters.WorkArea.Width - new_width) / 2); // int because of no point value.
            int new_top = (int)((SystemParameters.WorkArea.Height - new_height) / 2); // int because of no point value.
            RadDocking.SetFloatingLocation(pane, new System.Windows.Point(new_left, new_top));
            RadDocking.SetFloatingSize(pane, new Size(new_width, new_height));
            // The location and size are set before the pane is made floating, so the floating
            // window opens with them, and activating it brings it to the front.
            pane.MakeFloatingDockable();
            pane.IsActive = true;
        }

        /// <summary>
        /// Returns the first selected pane in the area, or null when the area is unknown or has no
        /// selected pane.
        /// </summary>
        public RadPane GetSelectedPane(string targetArea)
        {
            if (!_workAreas.Keys.Contains(targetArea))
            {
                return null;
            }
            foreach (RadPane pane in _workAreas[targetArea])
            {
                if (pane.IsSelected)
                {
                    return pane;
                }
            }
            return null;
        }

        /// <summary>
        /// Sends Close or Save to every document view model in every area. Close results are
        /// ignored and panes stay in their collections here. Any other key returns from the whole
        /// method at the first document, so nothing is done.
        /// </summary>
        public void BoardcastCommandHandler(DocumenHanders handlerKey)
        {
            foreach (KeyValuePair<string, ObservableCollection<RadPane>> item in _workAreas)
            {
                foreach (RadPane pane in item.Value)
                {
                    var obj = ((UserControl)pane.Content).DataContext;
                    if (obj is DocumentViewModelBase)
                    {
                        var doc = (IDocument)obj;
                        switch (handlerKey)
                        {
                            case DocumenHanders.Close:
                                doc.Close();
                                break;
                            case DocumenHanders.Save:
                                doc.SaveHandler();
                                break;
                            default:
                                return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The index is a position in the registered collection. An index at or past the count
        /// returns false and selects nothing.
        /// </summary>
        public bool ActiveSpecifedPane(int index, string targetArea)
        {
            if (!_workAreas.Keys.Contains(targetArea))
            {
                return false;
            }

            if (index < _workAreas[targetArea].Count)
            {
                _workAreas[targetArea][index].IsSelected = true;
                return true;
            }
            return false;

        }

        #endregion

        #region supported functions

        /// <summary>
        /// Finds the highest number already used by this area's untitled headers and adds one. For
        /// example, with "Untitled-1" and "Untitled-3" open, current becomes 3 and the result is
        /// "Untitled-4". Module documents use the localized new-workflow prefix instead.
        /// </summary>
        private string GetUntitledHeader(string targetArea, DocumentViewModelBase.DocumentType documentType)
        {
            int current = 0;
            string keyTarget = "Untitled-";
            if (documentType == DocumentViewModelBase.DocumentType.Module)
            {
                keyTarget = DravoLio.Startup.Localization.Languages.ModuleImport.Resources.NewWorkflow + " ";
            }

            // With an unknown or empty area, or an area with no panes, current stays 0 and the
            // first header ends in 1.
            if (!string.IsNullOrEmpty(targetArea) && _workAreas.Keys.Contains(targetArea))
            {
                if (_workAreas[targetArea].Count > 0)
                {
                    foreach (RadPane pane in _workAreas[targetArea])
                    {
                        if (pane.Header.ToString().StartsWith(keyTarget))
                        {
                            // Only the first number in a header is read, converted with
                            // Convert.ToInt32, so the header must begin with the prefix and carry
                            // a whole number for the count to advance.
                            string regExp = @"\d+\.?\d*";

                            if (RegexHelper.IsMatch(pane.Header.ToString(), regExp))
                            {
                                int no = Convert.ToInt32(RegexHelper.GetMatchValue(pane.Header.ToString(), regExp));
                                if (no > current)
                                {
                                    current = no;
                                }
                            }
                        }
                    }
                }

            }
            return keyTarget + (current + 1);

        }

        /// <summary>
        /// Every pane in the area whose path equals filePath is selected, not only the first, and
        /// the result is true if any pane matched.
        /// </summary>
        private bool ValidateAlreadyOpened(DocumentViewModelBase.DocumentType documentType, string targetArea, string filePath, object[] args)
        {
            bool contains = false;
            if (_workAreas[targetArea].Count > 0)
            {
                foreach (RadPane pane in _workAreas[targetArea])
                {
                    DocumentViewModelBase vm = (DocumentViewModelBase)(((UserControl)pane.Content).DataContext);
                    if (filePath == vm.AbsoluteFilePath)
                    {
                        // For spreadsheets, args[0] is the sheet index to activate (a negative
                        // value keeps the current sheet), and args[2] set to true reopens the file
                        // with the same args before that sheet is chosen.
                        if (documentType == DocumentViewModelBase.DocumentType.Xlsx)
                        {
                            SpreadsheetDataDocumentViewModel ssdvm = vm as SpreadsheetDataDocumentViewModel;
                            if (args != null)
                            {
                                int index = (int)args[0];
                                if ((bool)args[2])
                                {
                                    ssdvm.OpenFile(filePath, args);
                                }

                                if (index >= 0)
                                {
                                    ssdvm.Spreadsheet.Workbook.ActiveSheet = ssdvm.Spreadsheet.Workbook.Sheets[index];
                                }
                            }
                        }
                        pane.IsSelected = true;
                        contains = true;
                    }
                }
            }

            return contains;
        }

        /// <summary>
        /// Changes only the first matching view model's Header. A header binding made earlier by
        /// BindingUIElement keeps the converter parameter it captured at that time.
        /// </summary>
        public bool RenameDocumentHeader(string filePath, string newHeader)
        {
            foreach (KeyValuePair<string, ObservableCollection<RadPane>> item in _workAreas)
            {
                foreach (RadPane pane in item.Value)
                {
                    var obj = ((UserControl)pane.Content).DataContext;
                    if (obj is DocumentViewModelBase)
                    {
                        DocumentViewModelBase vm = (DocumentViewModelBase)obj;
                        if (vm.AbsoluteFilePath == filePath)
                        {
                            vm.Header = newHeader;

                            return true;
                        }

                    }
                }
            }

            return false;
        }

        #region gen untitled document

        /// <summary>
        /// Scans the target area for a pane of the same type whose state is exactly Unfixed_Saved.
        /// That pane is selected and, if it has a path, reloaded with the new content and rebound.
        /// Every other pane in the area gets the Fixed_UnSaved flag OR-ed into its state, which
        /// keeps it from matching on later calls.
        /// </summary>
        private bool ValidateHasTempDocument(DocumentViewModelBase.DocumentType documentType, string targetArea, string filePath, object[] args)
        {
            bool canReuse = false;
            if (!string.IsNullOrEmpty(targetArea) && _workAreas.Keys.Contains(targetArea) && _workAreas[targetArea].Count > 0)
            {
                foreach (RadPane pane in _workAreas[targetArea])
                {
                    var obj = ((UserControl)pane.Content).DataContext;
                    if (obj is DocumentViewModelBase)
                    {
                        IDocument doc = (IDocument)obj;
                        DocumentViewModelBase vm = (DocumentViewModelBase)obj;
                        if (documentType == vm.DocType && vm.DocumentState == DocumentViewModelBase.DocumentPaneState.Unfixed_Saved)
                        {
                            pane.IsSelected = true;
                            // A matching pane without a path is selected, but the method then
                            // returns false at once, so AddDocument goes on to create a new pane
                            // and the remaining panes are not flagged.
                            if (string.IsNullOrEmpty(vm.AbsoluteFilePath))
                            {
                                return canReuse;
                            }
                            // Module documents are reopened under a fresh untitled header. Other
                            // types load the given file path.
                            if (documentType == DocumentViewModelBase.DocumentType.Module)
                            {
                                doc.Open(GetUntitledHeader(targetArea, documentType), args);

                            }
                            else
                            {
                                doc.OpenFile(filePath, args);
                            }

                            if (vm.PromptPojo != null)
                            {
                                vm.PromptPojo.CleanPrompt();
                            }
                            BindingUIElement(pane, vm);
                            canReuse = true;
                        }
                        else
                        {
                            // The Fixed_UnSaved bit is added to the current value instead of
                            // replacing it, so bits already set are kept.
                            vm.DocumentState = vm.DocumentState | DocumentViewModelBase.DocumentPaneState.Fixed_UnSaved;
                        }

                    }
                }
            }

            return canReuse;

        }

        /// <summary>
        /// The header is rebuilt from the view model's DocumentState through PaneHeaderConverter,
        /// with the header text at binding time as the parameter. Setting the binding replaces any
        /// earlier binding or value on the pane header.
        /// </summary>
        private void BindingUIElement(RadPane pane, DocumentViewModelBase vm)
        {
            Binding headerBinding = new Binding("DocumentState");
            headerBinding.Source = vm;
            headerBinding.Mode = BindingMode.OneWay;
            headerBinding.Converter = new PaneHeaderConverter();
            headerBinding.ConverterParameter = vm.Header;
            pane.SetBinding(RadPane.HeaderProperty, headerBinding);

        }
        #endregion

        #endregion

        /// <summary>
        /// Gives callers the same size manager that this class uses to minimize and restore work
        /// areas.
        /// </summary>
        public IWorkAreaSizeManagerService GetWorkAreaSizeManagerService()
        {
            return _workAreaSizeManager;
        }


    }
}
