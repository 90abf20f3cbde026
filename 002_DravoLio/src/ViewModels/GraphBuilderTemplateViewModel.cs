/*
 * Gathers what plot generation needs from the GraphBuilder dialog and passes it to
 * Plots.CreatePlots. The OK command receives the dialog's RadWindow, reads the
 * GraphBuilderViewModel from its content, resolves the model file and each output table to full
 * paths, and settles the ID and DV column names either from a table's parameter map or from the
 * $INPUT line of the model file. Every selected graph title is then mapped to this same instance,
 * so all requested plots share one set of paths and column names. Clear unselects every graph item
 * and broadcasts the updated list; Cancel just closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;

using DravoLio.Managers;
using DravoLio.Services;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Exceptions;
using NLog;
using DravoLio.Utilities.Helpers;
using DravoLio.Views;
using DravoLio.Views.Pojo.ProjectExplorer;
using DravoLio.Views.Pojo;

namespace DravoLio.ViewModels
{
    public class GraphBuilderTemplateViewModel:ViewModelBase
    {
        #region definition         
        /// <summary>
        /// Column names start as "ID", "DV" and "TIME"; OKHandler may replace ID and DV but never
        /// TIME.
        /// </summary>
        private string _commonId;
        private string _commonDv;
        private string _commonTime;
        private string _outputPath;

        #region output files
        private string _sdtabFilePath;
        private string _patabFilePath;
        private string _catabFilePath;
        private string _cotabFilePath;
        private string _modelFilePath;
        #endregion

        #region vpc output files
        private string _vpcResultsFilePath;
        private string _vpcBinsFilePath;
        private string _vpcTabFilePath;
        #endregion

        /// <summary>
        /// Keyed by graph title; a new dictionary is created on each OK or Clear.
        /// </summary>
        private Dictionary<String, GraphBuilderTemplateViewModel> _graphDictionary;

        // Operation Commands
        /// <summary>
        /// OK button
        /// </summary>
        public RelayCommand<object> OKCommand { get; set; }

        /// <summary>
        /// Cancel button
        /// </summary>
        public RelayCommand<object> CancelCommand { get; set; }

        /// <summary>
        /// Clear button
        /// </summary>
        public RelayCommand<object> ClearCommand { get; set; }
        #endregion

        #region construction
        public GraphBuilderTemplateViewModel()
        {
            // The output path defaults to the current project zip path from EnvironmentManager.
            _outputPath = EnvironmentManager.ZipFilePath;
            _commonId = "ID";
            _commonDv = "DV";
            _commonTime = "TIME";

            // Each command expects the dialog's RadWindow as its parameter.
            this.CancelCommand = new RelayCommand<object>(x => this.CancelHandler(x));
            this.OKCommand = new RelayCommand<object>(x => this.OKHandler(x));
            this.ClearCommand = new RelayCommand<object>(x => this.ClearHandler(x));

        }
        #endregion
        #region properties

        /// <summary>
        /// The path and column setters below store the value without raising PropertyChanged; only
        /// CommonTime notifies the view.
        /// </summary>
        public string ModelFilePath
        {
            get { return _modelFilePath; }
            set { if (_modelFilePath != value) { _modelFilePath = value; } }
        }

        public string OutputPath
        {
            get { return _outputPath; }
            set { if (_outputPath != value) { _outputPath = value; } }
        }
        public string CommonId
        {
            get { return _commonId; }
            set { if (_commonId != value) { _commonId = value; } }
        }
        public string CommonDv
        {
            get { return _commonDv; }
            set { if (_commonDv != value) { _commonDv = value; } }
        }
        public string CommonTime
        {
            get { return _commonTime; }
            set { if (_commonTime != value) { _commonTime = value; OnPropertyChanged("CommonTime");} }
        }
        public Dictionary<String, GraphBuilderTemplateViewModel> GraphDictionary
        {
            get
            {
                return _graphDictionary;
            }
            set
            {
                if (_graphDictionary != value)
                {
                    _graphDictionary = value;
                }
            }
        }
        public string SdtabFilePath
        {
            get { return _sdtabFilePath; }
            set { if (_sdtabFilePath != value) { _sdtabFilePath = value; } }
        }

        public string PatabFilePath
        {
            get { return _patabFilePath; }
            set { if (_patabFilePath != value) { _patabFilePath = value; } }
        }

        public string CatabFilePath
        {
            get { return _catabFilePath; }
            set { if (_catabFilePath != value) { _catabFilePath = value; } }
        }

        public string CotabFilePath
        {
            get { return _cotabFilePath; }
            set { if (_cotabFilePath != value) { _cotabFilePath = value; } }
        }

        public string VpcResultsFilePath
        {
            get { return _vpcResultsFilePath; }
            set { if ( _vpcResultsFilePath != value) { _vpcResultsFilePath = value; } }
        }

        public string VpcBinsFilePath
        {
            get { return _vpcBinsFilePath; }
            set { if (_vpcBinsFilePath != value) { _vpcBinsFilePath = value; } }
        }

        public string VpcTabFilePath
        {
            get { return _vpcTabFilePath; }
            set { if (_vpcTabFilePath != value) { _vpcTabFilePath = value; } }
        }
        #endregion
        #region public command      
        /// <summary>
        /// Closes the window passed as the command parameter without reading any values.
        /// </summary>
        private void CancelHandler(object args)
        {
            var window = args as RadWindow;
            window.Close();
        }

        /// <summary>
        /// Sets ConfirmDialogFlag to true only when the dialog result is true; false or null both
        /// give false.
        /// </summary>
        private void OnConfirmClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == true)
            {
                ConfirmDialogFlag = true;
            }
            else
            {
                ConfirmDialogFlag = false;
            }
        }

        /// <summary>
        /// Runs in order: reset the dictionary, resolve paths and columns from the workflow
        /// arguments, collect the selected titles, switch to the plot pane, create the plots, then
        /// close the dialog.
        /// </summary>
        private void OKHandler(object args)
        {
            GraphDictionary = new Dictionary<string, GraphBuilderTemplateViewModel>();

            var window = args as RadWindow;
            var graphBuilder = window.Content as GraphBuilder;
            GraphBuilderViewModel viewModel = graphBuilder.DataContext as GraphBuilderViewModel;


            ExtWorkflowPojo extWorkflowPojo = viewModel.GetExtWorkflowArgs;

            ModelFilePath = LinqToXmlHelper.GetFileFullPath(extWorkflowPojo.AbsPath,
                extWorkflowPojo.RelPath);

            // Each table type fills its own property; if two tables share a type the later one
            // wins, and types not listed here are ignored.
            foreach (TablePojo item in extWorkflowPojo.TblList)
            {
                if (item.Type == "sdtab")
                {
                   SdtabFilePath = LinqToXmlHelper.GetFileFullPath(item.AbsPath,
                        item.RelPath);
                }
                if (item.Type == "patab")
                {
                    PatabFilePath = LinqToXmlHelper.GetFileFullPath(item.AbsPath,
                        item.RelPath);
                }
                if (item.Type == "catab")
                {
                    CatabFilePath = LinqToXmlHelper.GetFileFullPath(item.AbsPath,
                        item.RelPath);
                }
                if (item.Type == "cotab")
                {
                    CotabFilePath = LinqToXmlHelper.GetFileFullPath(item.AbsPath,
                        item.RelPath);
                }
                if (item.Type == "vpc_results")
                {
                    VpcResultsFilePath = LinqToXmlHelper.GetFileFullPath(item.AbsPath,
                        item.RelPath);
                }
                if (item.Type == "vpcbins")
                {
                    VpcBinsFilePath = LinqToXmlHelper.GetFileFullPath(item.AbsPath,
                        item.RelPath);
                }
                if (item.Type == "vpctab")
                {
                    VpcTabFilePath = LinqToXmlHelper.GetFileFullPath(item.AbsPath,
                         item.RelPath);
                }

                //if table has correct param-map, set this param to model param
                if (item.ParamMap != null)
                {
                    // Only the keys "ID" and "DV" are read, compared case-sensitively; a later
                    // matching entry overwrites an earlier one.
                    foreach (var param in item.ParamMap)
                    {
                        if (param.Key.Equals("ID"))

                        {
                            CommonId = param.Value;
                        }
                        if(param.Key.Equals("DV"))
                        {
                            CommonDv = param.Value;
                        }
                    }

                }
                else
                {
                    //if there is no table with param-map or param-map is incorrect, get dv variable from control stream by regex
                    var ctlContents = FileHelper.ReadTextFile(ModelFilePath);
                    {
                        // Within the $INPUT line, captures either the name before "=DV" or the one
                        // after "DV="; for "$INPUT ID TIME CONC=DV AMT" the match is "CONC",
                        // stored upper-cased. With no match CommonDv keeps its current value. The
                        // model file is read again for each table lacking a parameter map.
                        var regex = @"(?<=\$INPUT.+)(\w+(?==DV)|(?<=DV=)\w+)";
                        if (RegexHelper.IsMatch(ctlContents, regex))
                        {
                            CommonDv = RegexHelper.GetMatchValue(ctlContents, regex).ToUpper();
                        }
                    }
                }
                
            }
            //get plot selected (by user) that user want to generate
            foreach (var item in viewModel.GraphItems)
            {
                if (item.Selected)
                {
                    // Dictionary.Add throws on a repeated key, so two selected items with the same
                    // CustomTitle end the handler with an exception before any plots are created.
                    GraphDictionary.Add(item.CustomTitle, this);
                }
            }

            Output.PlotPaneSelected = true;

            Plots.CreatePlots(GraphDictionary);

            window.Close();
         }


        /// <summary>
        /// Unselects every graph item of the open dialog and tells listeners to redraw; the window
        /// stays open.
        /// </summary>
        private void ClearHandler(object args)
        {
            GraphDictionary = new Dictionary<string, GraphBuilderTemplateViewModel>();

            var window = args as RadWindow;
            var graphBuilder = window.Content as GraphBuilder;
            GraphBuilderViewModel arguments = graphBuilder.DataContext as GraphBuilderViewModel;

            // The same item objects, now unselected, go into a new collection that replaces
            // GraphItems.
            ObservableCollection<GraphImageItemPojo> graphItemsUnSelected = new ObservableCollection<GraphImageItemPojo>();
            foreach(var item in arguments.GraphItems)
            {
                item.Selected = false;
                graphItemsUnSelected.Add(item);
            }
            arguments.GraphItems = graphItemsUnSelected;

            // Sent with the token "UpdateLayout" and the new collection, for recipients registered
            // for that token.
            Messenger.Default.Send(
                new NotificationMessage<ObservableCollection<GraphImageItemPojo>>(this, arguments.GraphItems, "UpdateLayout"));
        }
        #endregion

    }
}
