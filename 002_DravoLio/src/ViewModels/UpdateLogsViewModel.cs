/*
 * Builds the list of product update logs for a selector view and tracks which one is shown. The
 * first entry is always added and selected at construction, and the other two are added only when
 * their feature flags are enabled. Each change of selection copies the chosen item's Log into
 * LogAddress, which the view can bind to.
 */
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;

namespace DravoLio.ViewModels
{
    public class UpdateLogsViewModel : ViewModelBase
    {
        private ObservableCollection<UpdateLogsInfo> _updateLogsItems;
        private UpdateLogsInfo _selectedLogsItem;
        private string _logAddress;

        public UpdateLogsViewModel()
        {
            this._updateLogsItems = new ObservableCollection<UpdateLogsInfo>();

            UpdateLogsInfo logsFileNm = new UpdateLogsInfo("DravoLio for NM", "\ue600", Common.UpdateLogsFile_NM);
            UpdateLogsInfo logsFilePk = new UpdateLogsInfo("DravoLio for PK", "\ue600", Common.UpdateLogsFile_PK);
            UpdateLogsInfo logsFileBe = new UpdateLogsInfo("DravoLio for BE", "\ue600", Common.UpdateLogsFile_BE);

            this._updateLogsItems.Add(logsFileNm);

            // The flag checks keep disabled products out of the list, so with both flags off it
            // holds one entry.
            if (Common.PkEnabled)
            {
                this._updateLogsItems.Add(logsFilePk);
            }
            if (Common.BeEnabled)
            {
                this._updateLogsItems.Add(logsFileBe);
            }

            SelectedLogsItem = logsFileNm;
        }

        public ObservableCollection<UpdateLogsInfo> UpdateLogsItems
        {
            get { return _updateLogsItems; }
        }

        public UpdateLogsInfo SelectedLogsItem
        {
            get { return _selectedLogsItem; }
            set
            {
                // Compares references, so selecting the same instance again changes nothing; value
                // must not be null, since its Log is read below.
                if ((object)_selectedLogsItem != (object)value)
                {
                    _selectedLogsItem = value;

                    // LogAddress is updated before SelectedLogsItem is announced, so listeners to
                    // the selection already see the new address.
                    this.LogAddress = _selectedLogsItem.Log;

                    OnPropertyChanged("SelectedLogsItem");
                }
            }
        }

        public string LogAddress
        {
            get { return _logAddress; }
            set
            {
                if (_logAddress != value)
                {
                    _logAddress = value;
                    OnPropertyChanged("LogAddress");
                }
            }
        }

    }
}
