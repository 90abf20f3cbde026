using System;
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// A custom WPF UserControl. 
    /// </summary>
    public partial class Console : UserControl
    {
        /// <summary>
        /// Console view; its behaviour lives in XAML and the bound view model.
        /// </summary>
        public Console()
        {
            InitializeComponent();
        }
    }
}
