/*
 * Code-behind of the loading window, which only loads its XAML layout through InitializeComponent.
 */
using System.Windows;
using DravoLio.ViewModels;
using Telerik.Windows.Controls;
using DravoLio.Managers;
using DravoLio.Utilities.Helpers;

namespace DravoLio
{
    public partial class LoadWindow : Window
    {
        public LoadWindow()
        {
            this.InitializeComponent();
        }
    }
}
