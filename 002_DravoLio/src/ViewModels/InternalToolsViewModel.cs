/*
 * Exports VPC results to a CSV file through the PsN process service. Both bound paths must be
 * non-empty. Export then asks for a target file, calls the service over XML-RPC on the local host,
 * opens the folder of the output file the service reports and closes the window; Cancel only
 * closes the window. Both commands receive the hosting RadWindow as their parameter, and the
 * option list holds a single "VPC Results" entry.
 */
using DravoLio.Utilities.Handlers;
using DravoLio.ViewModels;
using DravoLio.Views.Pojo;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using DravoLio.Utilities.Helpers;
using DravoLio.Services;
using GalaSoft.MvvmLight.Command;
using Telerik.Windows.Controls;
using DravoLio.Utilities.Commons;
using CookComputing.XmlRpc;
using System.IO;
using NGettext.Wpf;

namespace DravoLio.ViewModels
{
    public class InternalToolsViewModel : ViewModelBase
    {
        private ObservableCollection<Option> _internalToolsItems;
        private string _vpcResultsPath;
        private string _vpcBinsPath;

        public InternalToolsViewModel()
        {
            _internalToolsItems = InitOptions();
            LoadCommands();
        }

        public ObservableCollection<Option> InternalToolsItems
        {
            get { return _internalToolsItems; }
            set
            {
                if (_internalToolsItems != value)
                {
                    _internalToolsItems = value;
                    OnPropertyChanged("InternalToolsItems");
                }
            }
        }

        public string VpcResultsPath
        {
            get { return _vpcResultsPath; }
            set
            {
                if (_vpcResultsPath != value)
                {
                    _vpcResultsPath = value;
                    OnPropertyChanged("VpcResultsPath");
                }
            }
        }

        public string VpcBinsPath
        {
            get { return _vpcBinsPath; }
            set
            {
                if (_vpcBinsPath != value)
                {
                    _vpcBinsPath = value;
                    OnPropertyChanged("VpcBinsPath");
                }
            }
        }

        public RelayCommand<object> ExportCommand { get; set; }

        public RelayCommand<object> CancelCommand { get; set; }

        private void LoadCommands()
        {
            this.ExportCommand = new RelayCommand<object>(x => ExportHandler(x));
            this.CancelCommand = new RelayCommand<object>(x => CancelHandler(x));
        }

        private void ExportHandler(object args)
        {
            if (Validate())
            {
                SaveFileDialog saveFileDialog = DialogHelper.GetInstance().SaveFileDialog("Csv Files (*.csv)|*.csv");
                // Cancelling the save dialog does nothing and leaves the window open.
                if (saveFileDialog.ShowDialog() == true)
                {
                    XmlRpcStruct result = null;
                    XmlRpcHandler.IPsNProcessXmlRpcProxy proxy = XmlRpcHandler.GetPsNProcessPProxy();
                    proxy.Url = "http://127.0.0.1:" + Common.EbtPort + "/psn-process";
                    try
                    {
                        result = proxy.ExportVpcResultsToCsv(this.VpcResultsPath, this.VpcBinsPath, saveFileDialog.FileName);
                    }
                    catch (XmlRpcFaultException ex)
                    {
                        // Fault code 1 returns without a message, while other fault codes show the
                        // service's fault text; in both cases the window stays open. Exceptions
                        // other than XmlRpcFaultException are not caught here.
                        if (ex.FaultCode != 1)
                        {
                            PopupAlertUI(ex.FaultString, "信息");
                        }
                        return;
                    }
                    // The reply must contain "path_out_file". Its parent folder is opened, and the
                    // window closes only after a successful call.
                    ProcessHelper.Start(Path.GetDirectoryName(result["path_out_file"] as string));
                    (args as RadWindow).Close();
                }
            }
            else
            {
                PopupAlertUI(Translation._("请选择正确的文件路径"), "信息");
            }
        }

        private void CancelHandler(object args)
        {
            (args as RadWindow).Close();
        }

        private ObservableCollection<Option> InitOptions()
        {
            var internalToolsNodes = new ObservableCollection<Option>()
            {
                CreateOptionItem("VPC Results", @"/Views/Images/GlobalOptions/General.png"),
            };
            return internalToolsNodes;
        }

        private Option CreateOptionItem(string name, string iconString)
        {
            Option optionItem = new Option()
            {
                Name = name,
                ImagePath = iconString
            };

            return optionItem;
        }

        /// <summary>
        /// Only emptiness is checked, not whether the paths exist. Both must be set, so a results
        /// path paired with an empty bins path fails.
        /// </summary>
        private bool Validate()
        {
            if (string.IsNullOrEmpty(VpcResultsPath))
            {
                return false;
            }
            if (string.IsNullOrEmpty(VpcBinsPath))
            {
                return false;
            }
            return true;
        }
    }
}
