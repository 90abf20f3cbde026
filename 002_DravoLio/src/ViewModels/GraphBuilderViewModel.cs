/*
 * Holds the options for the graph builder dialog and the list of graph types the user can pick
 * from. The constructor and InitSession both build that list from the workflow's table list. Each
 * graph type is enabled only when a table of a matching type exists. InitSession resets the form
 * values to their defaults and creates the option lists shown in the drop-downs. Most option
 * properties are plain auto-properties, so the view reads and writes them without any change
 * notification. The GraphGroupChanged command forwards its parameter to a handler.
 */
using DravoLio.Views.Pojo;
using DravoLio.Views.Pojo.ProjectExplorer;
using NGettext.Wpf;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DravoLio.Utilities.Commons;
using DravoLio.Managers;
using GalaSoft.MvvmLight.Command;
using static NGettext.Wpf.Translation;

namespace DravoLio.ViewModels
{
    public class GraphBuilderViewModel : ViewModelBase
    {
        /// <summary>
        /// Four fixed entries (gof, ind_fig, matrix, vpc); InitGraphItems replaces the whole
        /// collection.
        /// </summary>
        private ObservableCollection<GraphImageItemPojo> _graphItems;
        private string _selectedGraphIndex;
        private string _commonTime = "TIME";
        private ExtWorkflowPojo _extWorkflow;
        /// <summary>
        /// Keyed by string; it is recreated empty by both the constructor and InitSession, so
        /// entries never carry over between sessions.
        /// </summary>
        private Dictionary<string, GraphBuilderTemplateViewModel> _graphDictionary;
        private ObservableCollection<string> _gofSmoothItems;
        private ObservableCollection<string> _gofLogAxisItems;
        private ObservableCollection<string> _gofSubPlotTypeItems;
        private ObservableCollection<string> _baLegendItems;
        private ObservableCollection<string> _contourYItems;
        private ObservableCollection<string> _contourStyleItems;
        private ObservableCollection<string> _commonModelItems;

        /// <summary>
        /// The option lists are not created here. GofSmoothItems, BaLegendItems and the other lists
        /// stay null until InitSession runs.
        /// </summary>
        public GraphBuilderViewModel(ExtWorkflowPojo extWorkflow) {
            _extWorkflow = extWorkflow;
            _graphDictionary = new Dictionary<string, GraphBuilderTemplateViewModel>();
            _graphItems = InitGraphItems(extWorkflow);
            InitCommands();
        }

        /// <summary>
        /// Returns the workflow given to the constructor; InitSession does not replace it.
        /// </summary>
        public ExtWorkflowPojo GetExtWorkflowArgs {
            get { return _extWorkflow; }
        }

        /// <summary>
        /// Defaults for these shared graph settings come from InitSession, for example "ng/ml",
        /// "h", "ID", "DV" and "PK".
        /// </summary>
        public string CommonGraphConcentration { get; set; }
        public string CommonGraphTime { get; set; }
        public string CommonId { get; set; }
        public string CommonDv { get; set; }
        public string CommonModel { get; set; }

        public string GofInputFilePath { get; set; }

        /// <summary>
        /// Numeric options such as this threshold, the bin count and the page layout values are
        /// held as strings, for example "6" and "30".
        /// </summary>
        public string GofOutliersThred { get; set; }

        public bool GofLayered { get; set; }

        public string GofLayeredVariable { get; set; }

        public bool GofAutoBin { get; set; }

        public string GofBins { get; set; }

        public string GofSmooth { get; set; }

        public string GofLogAxis { get; set; }

        public string GofSubPlotType { get; set; }

        public string IndFitInputFilePath { get; set; }

        public bool IndFitSplit { get; set; }

        public string IndFitRowsPerPage { get; set; }

        public string IndFitPlotsPerRow { get; set; }

        public string PsnVpcOutputDirectory { get; set; }

        public string PsnVpcResultsFilePath { get; set; }

        public string PsnVpcBinsFilePath { get; set; }

        public string PsnVpcTabFilePath { get; set; }

        public string BAInputFilePath { get; set; }

        public string BAGroupVariable { get; set; }

        public string BARedictedVariable { get; set; }

        public string BALegendItems { get; set; }

        public string PsnVpcLinesOutputDirectory { get; set; }

        public string PsnVpcLinesResultsFilePath { get; set; }

        public string PsnVpcLinesBinsFilePath { get; set; }

        public string PsnVpcLinesTabFilePath { get; set; }

        public string PsnVpcMBMAOutputDirectory { get; set; }

        public string PsnVpcMBMAResultsFilePath { get; set; }

        public string PsnVpcMBMABinsFilePath { get; set; }

        public string PsnVpcMBMATabFilePath { get; set; }

        public string PsnVpcMBMASize { get; set; }

        public string MatrixInputFilePath { get; set; }

        public string MatrixInputFileSuffix { get; set; }

        public ObservableCollection<VariableItemPojo> VariableItems { get; set; }

        public ObservableCollection<VariableItemPojo> CategoricalItems { get; set; }

        public ObservableCollection<VariableItemPojo> ContinousItems { get; set; }

        public ObservableCollection<VariableItemPojo> OrderItems { get; set; }

        public string ContourInputFilePath { get; set; }

        public string ContourY { get; set; }

        public bool ContourFacet { get; set; }

        public string ContourVariableName { get; set; }

        public string ContourStyle { get; set; }

        public RelayCommand<object> GraphGroupChangedCommand { get; set; }

        /// <summary>
        /// Rebuilds the graph items and the dictionary from the given workflow, clears the
        /// selection and resets listed options to defaults. Properties it does not assign keep
        /// their earlier values. Fields are written directly, so views bound to the old collections
        /// get no notification of the new ones.
        /// </summary>
        public void InitSession(ExtWorkflowPojo extWorkflow)
        {
            _graphDictionary = new Dictionary<string, GraphBuilderTemplateViewModel>();
            _graphItems = InitGraphItems(extWorkflow);
            // Writes the field, bypassing the setter, so SelectedGraphIndex raises no
            // PropertyChanged here.
            _selectedGraphIndex = null;

            CommonGraphConcentration = "ng/ml";
            CommonGraphTime = "h";
            CommonId = "ID";
            CommonDv = "DV";
            CommonModel = "PK";

            GofInputFilePath = null;
            GofOutliersThred = "6";
            GofLayered = false;
            GofLayeredVariable = "";

            // Every option list is a new collection with two entries in a fixed order; the first
            // entry is listed first in the drop-down.
            _gofSmoothItems = new ObservableCollection<string>();
            _gofSmoothItems.Add("linear");
            _gofSmoothItems.Add("loess");

            _gofLogAxisItems = new ObservableCollection<string>();
            _gofLogAxisItems.Add("linear");
            _gofLogAxisItems.Add("log");

            _gofSubPlotTypeItems = new ObservableCollection<string>();
            _gofSubPlotTypeItems.Add("minimal");
            _gofSubPlotTypeItems.Add("extended");

            _baLegendItems = new ObservableCollection<string>();
            _baLegendItems.Add("hide");
            _baLegendItems.Add("show");

            _contourYItems = new ObservableCollection<string>();
            _contourYItems.Add("linear");
            _contourYItems.Add("log");

            _contourStyleItems = new ObservableCollection<string>();
            _contourStyleItems.Add("merge");
            _contourStyleItems.Add("split");

            _commonModelItems = new ObservableCollection<string>();
            _commonModelItems.Add("PK");
            _commonModelItems.Add("PD");

            GofBins = "30";
            IndFitInputFilePath = null;
            IndFitSplit = false;
            IndFitRowsPerPage = "6";
            IndFitPlotsPerRow = "3";
            // Common.FitPlotFilePath is static shared state, so this clears it for every user of
            // Common, not only this view model.
            Common.FitPlotFilePath = null;
            PsnVpcOutputDirectory = null;
            PsnVpcResultsFilePath = null;
            PsnVpcBinsFilePath = null;
            PsnVpcTabFilePath = null;
            PsnVpcLinesOutputDirectory = null;
            PsnVpcLinesResultsFilePath = null;
            PsnVpcLinesBinsFilePath = null;
            PsnVpcLinesTabFilePath = null;
            PsnVpcMBMAOutputDirectory = null;
            PsnVpcMBMAResultsFilePath = null;
            PsnVpcMBMABinsFilePath = null;
            PsnVpcMBMATabFilePath = null;
            PsnVpcMBMASize = null;

            ContourInputFilePath = null;
            BAGroupVariable = "DOSE";
            BARedictedVariable = "PRED";
        }

        /// <summary>
        /// Setters for the collections store a new reference without raising PropertyChanged.
        /// </summary>
        public ObservableCollection<GraphImageItemPojo> GraphItems {
            get { return _graphItems; }
            set {
                if (_graphItems != value) {
                    _graphItems = value;
                }
            }
        }

        public ObservableCollection<string> GofSmoothItems {
            get { return _gofSmoothItems; }
            set {
                if (_gofSmoothItems != value) {
                    _gofSmoothItems = value;
                }
            }
        }

        public ObservableCollection<string> GofLogAxisItems {
            get { return _gofLogAxisItems; }
            set {
                if (_gofLogAxisItems != value) {
                    _gofLogAxisItems = value;
                }
            }
        }

        public ObservableCollection<string> GofSubPlotTypeItems {
            get { return _gofSubPlotTypeItems; }
            set {
                if (_gofSubPlotTypeItems != value) {
                    _gofSubPlotTypeItems = value;
                }
            }
        }

        /// <summary>
        /// The only property in this class that notifies on change.
        /// </summary>
        public string SelectedGraphIndex {
            get { return _selectedGraphIndex; }
            set {
                if (_selectedGraphIndex != value) {
                    _selectedGraphIndex = value;
                    OnPropertyChanged("SelectedGraphIndex");
                }
            }
        }

        public Dictionary<string, GraphBuilderTemplateViewModel> GraphDictionary {
            get { return _graphDictionary; }
            set {
                if (_graphDictionary != value) {
                    _graphDictionary = value;
                }
            }
        }

        public ObservableCollection<string> BaLegendItems {
            get { return _baLegendItems; }
            set
            {
                if (_baLegendItems != value)
                {
                    _baLegendItems = value;
                }
            }
        }

        public ObservableCollection<string> ContourYItems {
            get { return _contourYItems; }
            set
            {
                if (_contourYItems != value)
                {
                    _contourYItems = value;
                }
            }
        }

        public ObservableCollection<string> ContourStyleItems {
            get { return _contourStyleItems; }
            set
            {
                if (_contourStyleItems != value)
                {
                    _contourStyleItems = value;
                }
            }
        }

        public ObservableCollection<string> CommonModelItems {
            get { return _commonModelItems; }
            set
            {
                if (_commonModelItems != value)
                {
                    _commonModelItems = value;
                }
            }
        }

        private void InitCommands()
        {
            GraphGroupChangedCommand = new RelayCommand<object>((x) =>
            {
                GraphGroupChangedHandler(x);
            });
        }

        /// <summary>
        /// One pass over TblList sets three flags from exact, case-sensitive Type matches. "sdtab"
        /// enables gof and ind_fig, "patab" or "catab" enables matrix, and "vpc_results", "vpcbins"
        /// or "vpctab" enables vpc. For example, a list holding only an sdtab gives gof and ind_fig
        /// enabled and matrix and vpc disabled. An empty list gives all four items disabled.
        /// </summary>
        private ObservableCollection<GraphImageItemPojo> InitGraphItems(ExtWorkflowPojo extWorkflow) {
            ObservableCollection<GraphImageItemPojo> graphItems = new ObservableCollection<GraphImageItemPojo>();
            bool isExistSdtab = false;
            bool isExistPatabOrCatab = false;
            bool isExistVpc = false;
            foreach (TablePojo tablePojo in extWorkflow.TblList)
            {
                if (tablePojo.Type == "sdtab")
                {
                    isExistSdtab = true;
                }

                if (tablePojo.Type == "patab" || tablePojo.Type == "catab")
                {
                    isExistPatabOrCatab = true;
                }

                if (tablePojo.Type == "vpc_results" || tablePojo.Type == "vpcbins" 
                    || tablePojo.Type == "vpctab")
                {
                    isExistVpc = true;
                }
            }
            // Titles go through the NGettext _ lookup, so the shown text is translated. The fourth
            // argument is a fixed key that does not depend on language.
            graphItems.Add(CreateGraphImageItem(_("拟合优度图"), false, "/Views/Images/Icons/gof_plot.png"
                ,"gof", isExistSdtab));
            graphItems.Add(CreateGraphImageItem(_("个体拟合图"), false, "/Views/Images/Icons/ind_fig_plot.png"
                ,"ind_fig", isExistSdtab));
            graphItems.Add(CreateGraphImageItem(_("协变量筛选图"), false, "/Views/Images/Icons/matrix_plot.png"
                ,"matrix", isExistPatabOrCatab));
            graphItems.Add(CreateGraphImageItem(_("VPC 图"), false, "/Views/Images/Icons/vpc_plot.png"
                , "vpc", isExistVpc));
            return graphItems;
        }

        /// <summary>
        /// Wraps a title and a set of image items into one group entry.
        /// </summary>
        private GraphItemPojo CreateGraphItem(string title, ObservableCollection<GraphImageItemPojo> iconString) {
            return new GraphItemPojo { Title = title, ImageItems = iconString };
        }

        /// <summary>
        /// Copies the five arguments onto a new item; the builder passes false for Selected, so no
        /// graph starts selected.
        /// </summary>
        private GraphImageItemPojo CreateGraphImageItem(string title, bool selected, string imagePath, string customTitle, bool enabled) {
            return new GraphImageItemPojo { Title = title, Selected = selected, ImagePath = imagePath, CustomTitle = customTitle, Enabled = enabled};
        }

        private void GraphGroupChangedHandler(object args)
        {
        }
    }
}
