/*
 * Exposes lowercase methods that relay calls into the application. A plot index and count go to
 * PlotsViewModel to set button states, and several methods read, add to or remove from the shared
 * Common.GlobalHistory list. Another stores the selected plot path, and changeWfnPsnPlot asks the
 * plot service over XML-RPC to show a figure and returns a local URL for it.
 */
using System;
using System.Collections;
using DravoLio.Utilities.Handlers;
using DravoLio.Managers;
using System.Windows;
using DravoLio.Utilities.Commons;


namespace DravoLio.ViewModels
{
    class CallbackForJs
    {
        private PlotsViewModel _plotsViewModel;

        public CallbackForJs(PlotsViewModel viewModel, ArrayList globalHistroy)
        {
            _plotsViewModel = viewModel;
        }

        public void getCurrentPlotIndex(int index, int length)
        {
            _plotsViewModel.ValidateButtonEnabled(index, length);
        }

        public void addHistroy(string path)
        {
            Common.GlobalHistory.Add(path);
        }

        public void removeHistroyByIndex(int index)
        {
            Common.GlobalHistory.RemoveAt(index);
        }

        public string getHistroy(int index)
        {
            if (index < Common.GlobalHistory.Count)
            {
                // An index at or past Count yields "None"; a negative index still reaches the
                // array access and throws.
                return (string)(Common.GlobalHistory.ToArray()[index]);
            }
            else
            {
                return "None";
            }
        }

        public void selectedHistroy(string path)
        {
            Common.SelectedPlotPath = path;
        }

        public void showLog(string log)
        {
        }

        public string changeWfnPsnPlot(string jsonPath)
        {
            var mJsonPath = jsonPath.Replace(".json", "");
            try
            {
                XmlRpcHandler.IPlotXmlRpcProxy proxy = XmlRpcHandler.GetProxy();
                proxy.Url = BackgroundServiceManager.GetUrl("/plot");
                proxy.ShowFigInDash(EnvironmentManager.ZipFilePath, mJsonPath, true);
            }
            catch (Exception)
            {
                // Any exception from getting the proxy or from the call returns an empty string
                // instead of a URL.
                return "";
            }
            
            return "http://127.0.0.1:" + Common.EbtPort + "/figure/" + mJsonPath;
        }
    }
}
