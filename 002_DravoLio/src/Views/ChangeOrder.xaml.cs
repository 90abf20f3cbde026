/*
 * Code-behind for a WPF UserControl with no logic of its own; the constructor only builds the
 * element tree declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Navigation;
using Telerik.Windows.Documents.Spreadsheet.Model;
using DravoLio.Managers;
using Telerik.Windows.Controls;


using DravoLio.ViewModels;

namespace DravoLio.Views
{
    /// <summary>
    /// A custom WPF UserControl. 
    /// </summary>
    public partial class ChangeOrder : System.Windows.Controls.UserControl
    {
        public ChangeOrder()
        {
            InitializeComponent();
        }
    }
}
