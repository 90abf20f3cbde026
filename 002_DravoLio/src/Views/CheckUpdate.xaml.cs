/*
 * Builds the update-check control, and hides its skip-current-version button unless the caller
 * passes false.
 */
using System.Windows;
using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// CheckUpdate.xaml の相互作用ロジック
    /// </summary>
    public partial class CheckUpdate : UserControl
    {
        public CheckUpdate(bool isIgnoreSkipBtn = true)
        {
            InitializeComponent();

            // Hidden rather than Collapsed keeps the button's layout space, so the rest of the
            // layout does not shift when it is hidden.
            if (isIgnoreSkipBtn)
            {
                SkipCurrentVersion.Visibility = Visibility.Hidden;
            }
        }
    }
}
