/*
 * Code-behind for a help view. Its browser is given a context menu handler and is told, once its
 * page loads, which theme stylesheet to use.
 */
using System.Windows.Controls;
using DravoLio.Utilities.Handlers;
using DravoLio.Managers;
using CefSharp;

namespace DravoLio.Views
{
    /// <summary>
    /// Help.xaml 的交互逻辑
    /// </summary>
    public partial class Help : UserControl
    {
        public Help()
        {
            InitializeComponent();
            GetUserConfig();
        }

        /// <summary>
        /// Get the config for this user
        /// </summary>
        private void GetUserConfig()
        {
            // For a theme named Dark this yields dark.css, which is then stored under the
            // localStorage key 'theme'.
            var themeStylesheet = EnvironmentManager.DravolioEnvironment.CurrrentTheme.ToString().ToLower() + ".css";
            helpWebBrowser.MenuHandler = new MenuHandler();
            helpWebBrowser.ExecuteScriptAsyncWhenPageLoaded("localStorage.setItem('theme','" + themeStylesheet + "')");
        }
    }
}
