/*
 * Code-behind of the main window, which App.OnStartup creates and shows; the constructor loads its
 * XAML layout.
 */
using System.Windows;

namespace dravolio_manager
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
