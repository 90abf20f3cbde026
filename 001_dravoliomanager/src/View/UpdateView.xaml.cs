/*
 * User control whose constructor loads its XAML-defined layout through InitializeComponent, with
 * no code-behind logic.
 */
using System.Windows.Controls;

namespace dravolio_manager.View
{
    public partial class UpdateView : UserControl
    {
        public UpdateView()
        {
            InitializeComponent();
        }
    }
}
