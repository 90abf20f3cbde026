/*
 * Gives the popup plot page a set of callbacks into the application: it forwards the current plot
 * position to PopupPlotsViewModel so the navigation buttons can be enabled, reads and edits the
 * shared path list in Common.GlobalHistory, records the chosen plot in Common.SelectedPlotPath,
 * and asks the background plot service to render a figure, returning the address where it can be
 * loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CefSharp;
using CefSharp.Wpf;
using GalaSoft.MvvmLight.Command;

using DravoLio.Utilities.Commons;
using DravoLio.Managers;
using DravoLio.Utilities.Helpers;
using DravoLio.Utilities.Exceptions;
using DravoLio.Utilities.Handlers;
using NLog;
using DravoLio.ViewModels;
using System.Collections;
using Telerik.Windows.Controls;
using System.Windows.Interop;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// The enter of the popup plots window
    /// </summary>
    internal class CallbackForJsPopup
    {
        private PopupPlotsViewModel _popupPlotsViewModel;

        public CallbackForJsPopup(PopupPlotsViewModel viewModel, ArrayList globalHistroy)
        {
            _popupPlotsViewModel = viewModel;
        }

        public void getCurrentPlotIndex(int index, int length)
        {
            _popupPlotsViewModel.ValidateButtonEnabled(index, length);
        }

        public void addHistroy(String path)
        {
            Common.GlobalHistory.Add(path);
        }

        public void removeHistroyByIndex(int index)
        {
            Common.GlobalHistory.RemoveAt(index);
        }

        /// <summary>
        /// Out-of-range indexes at or past the count give the literal "None" instead of an
        /// exception; with three entries, index 3 returns "None".
        /// </summary>
        public String getHistroy(int index)
        {
            if (index < Common.GlobalHistory.Count)
            {
                return (String)(Common.GlobalHistory.ToArray())[index];
            }
            else
            {
                return "None";
            }
        }

        public void showLog(string log) { }

        public void selectedHistroy(string path)
        {
            Common.SelectedPlotPath = path;
        }

        public String changeWfnPsnPlot(String jsonPath)
        {
            var temp = jsonPath.Replace(".json","");

            try {

                var wrapper = XmlRpcHandler.GetProxy();
                wrapper.Url = BackgroundServiceManager.GetUrl("/plot");
                wrapper.ShowFigInDash(EnvironmentManager.ZipFilePath, temp, true);
            }
            catch (Exception) {
                return "";
            }

            string path = @"http://127.0.0.1" + ":" + Common.EbtPort + @"/figure/" + temp ;
            return path;
            
        }
    }
}
