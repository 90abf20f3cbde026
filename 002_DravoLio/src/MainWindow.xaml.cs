/*
 * Code-behind of the main Telerik window. After loading its XAML, it applies the window's
 * HeaderTemplate resource as its header template.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls.Docking;
using Microsoft.Win32;
using System.Web;
using System.Xml.Xsl;
using System.Xml.XPath;
using Telerik.Windows.Controls;
using DravoLio.Views;
using DravoLio.ViewModels;
using DravoLio.Models;
using Telerik.Windows.Data;
using Newtonsoft.Json.Linq;
using DravoLio.Helpers;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using CefSharp;
using DravoLio.Managers;
using NLog;

namespace DravoLio
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : RadWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            // If the resource is missing or is not a DataTemplate, the as-cast gives null and no
            // header template is set.
            mainWindow.HeaderTemplate = mainWindow.Resources["HeaderTemplate"] as DataTemplate;
        }
    }
}
