/*
 * Code-behind of the Telerik setup window that a first install opens, which only loads its
 * XAML-defined content.
 */
using System.Windows;
using DravoLio.Managers;
using System.Management;
using DravoLio.Utilities.Commons;
using Telerik.Windows.Controls;
using DravoLio.Utilities.Helpers;
using NLog;
using System.Windows.Controls;
using DravoLio.Behaviors;

namespace DravoLio
{
    public partial class WizardWindow : RadWindow
    {
        public WizardWindow()
        {
            InitializeComponent();
        }
    }
}
