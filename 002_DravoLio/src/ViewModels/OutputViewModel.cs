/*
 * Holds the selection state of the output area's help, plot and list panes as change-notifying
 * flags, plus a pane collection created at construction. Each setter raises its notification only
 * on a real change, and selecting the plot pane also asks Plots to refresh its window size before
 * notifying.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using NGettext;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace DravoLio.ViewModels
{
    public class OutputViewModel : ViewModelBase
    {
        private readonly IOutputService _outputService;

        private ObservableCollection<RadPane> _panes;


        public OutputViewModel(IOutputService outputService)
        {
            _outputService = outputService;
            _panes = new ObservableCollection<RadPane>();
        }

        public bool HelpPaneSelected
        {
            get { return _helpPaneSelected; }
            set
            {
                if (_helpPaneSelected != value)
                {
                    _helpPaneSelected = value;
                    OnPropertyChanged("HelpPaneSelected");
                }
            }
        }

        public bool PlotPaneSelected
        {
            get { return _plotPaneSelected; }
            set
            {
                if (_plotPaneSelected != value)
                {
                    _plotPaneSelected = value;
                    // The refresh happens only when the plot pane becomes selected, not when it is
                    // deselected, and before PropertyChanged is raised, so listeners react after
                    // the resize was requested.
                    if (_plotPaneSelected)
                    {
                        Plots.RefreshWindowSize();
                    }
                    OnPropertyChanged("PlotPaneSelected");
                }
            }
        }

        public bool ListPaneSelected
        {
            get { return _listPaneSelected; }
            set
            {
                if (_listPaneSelected != value)
                {
                    _listPaneSelected = value;
                    OnPropertyChanged("ListPaneSelected");
                }
            }
        }

        /// <summary>
        /// These backing fields start false, so no pane counts as selected until a setter runs.
        /// </summary>
        private bool _plotPaneSelected;
        private bool _listPaneSelected;
        private bool _helpPaneSelected;
    }
}
