/*
 * Builds the list of import choices once at construction and drives two Visibility properties so
 * that only the pane matching the chosen entry is shown. Init fills ModuleDataTypeCollection, then
 * reads ModuleDataType, whose getter falls back to the first entry, and passes it to
 * ChangeShowContent. Later choices arrive through the ModuleDataType setter, which notifies the
 * view and switches the panes the same way. Any exception during Init is passed to
 * ExceptionHandler rather than thrown from the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;

using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Startup.Localization.Languages.DataImport;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Exceptions;
using Resources = DravoLio.Startup.Localization.Languages.DataImport.Resources;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.Views.Pojo.ProjectExplorer;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// Switches the import page between DravoLio data and NM data; the DravoLio option is offered only when
    /// Common.PkEnabled is set.
    /// </summary>
    public class DataImportViewModel : ViewModelBase
    {
        #region Field

        private readonly IDataImportService _dataImportService;
        /// <summary>
        /// Both panes start hidden; Init turns on the ones whose entry it adds.
        /// </summary>
        private Visibility _dravolioVisibility = Visibility.Collapsed;
        private Visibility _nmVisibility = Visibility.Collapsed;
        private ObservableCollection<string> _moduleDataTypeCollection;
        private string _moduleDataType;
        #endregion

        #region Construction

        public DataImportViewModel(IDataImportService dataImportService)
        {
            this._dataImportService = dataImportService;
            Init();
        }
        
        #endregion 

        #region Attribute Settings and Commands
        public Visibility DravolioVisibility
        {
            get { return _dravolioVisibility; }
            set
            {
                if (_dravolioVisibility != value)
                {
                    _dravolioVisibility = value;
                    OnPropertyChanged("DravolioVisibility");
                }              
            }
        }

        public Visibility NMVisibility
        {
            get { return _nmVisibility; }
            set
            {
                if (_nmVisibility != value)
                {
                    _nmVisibility = value;
                    OnPropertyChanged("NMVisibility");
                }              
            }
        }
        #endregion
        #region Function

        /// <summary>
        /// Each pane is made visible as its entry is added, and ChangeShowContent then hides the
        /// other; with PkEnabled the list is [DravoLio, NM], the default is the DravoLio entry and
        /// NMVisibility ends Collapsed, while without it only NM is listed and shown.
        /// </summary>
        private void Init()
        {
            try
            {
                _moduleDataTypeCollection = new ObservableCollection<string>();
                // The DravoLio entry is added first, so when it is present it becomes the default
                // choice at index 0.
                if (Common.PkEnabled) { 
                    _moduleDataTypeCollection.Add(Resources.ImportDravolioData);
                    DravolioVisibility = Visibility.Visible;
                }
                
                _moduleDataTypeCollection.Add(Resources.ImportNmData);
                NMVisibility = Visibility.Visible;
                // Only the pane of the default choice is shown.
                ChangeShowContent(ModuleDataType);
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handling(ex);
            }
        }
        #endregion
        #region public properties and command

        public ObservableCollection<string> ModuleDataTypeCollection
        {
            get { return _moduleDataTypeCollection; }
        }

        public string ModuleDataType
        {
            get
            {
                // An empty or null value picks index 0 and stores it, so the first read fixes the
                // default; after Init the list holds at least the NM entry.
                if (string.IsNullOrEmpty(_moduleDataType))
                {
                    _moduleDataType = _moduleDataTypeCollection[0];
                }
                return _moduleDataType;
            }
            set
            {
                // Only a real change notifies and switches panes, so setting the current value
                // again does nothing.
                if (_moduleDataType != value)
                {
                    _moduleDataType = value;
                    OnPropertyChanged("ModuleDataType");
                    ChangeShowContent(_moduleDataType);
                }
            }
        }

        /// <summary>
        /// Matching is against the localized resource strings; a value equal to neither leaves both
        /// visibilities as they were.
        /// </summary>
        private void ChangeShowContent(string moduleDataType)
        {
            if (moduleDataType == Resources.ImportDravolioData)
            {
                DravolioVisibility = Visibility.Visible;
                NMVisibility = Visibility.Collapsed;
            }
            if (moduleDataType == Resources.ImportNmData)
            {
                NMVisibility = Visibility.Visible;
                DravolioVisibility = Visibility.Collapsed;
            }
        }
        #endregion
    }


}
