using System.Windows.Controls;

namespace DravoLio.Views
{
    /// <summary>
    /// Choice of stratification variables for the generated dose or initial-value table; the XAML
    /// creates a ModuleSelectStratifyVariableListViewModel per view, which the module view models
    /// fill through SetInitialParams.
    /// </summary>
    public partial class ModuleSelectStratifyVariableList : UserControl
    {
        public ModuleSelectStratifyVariableList()
        {
            InitializeComponent();
        }
    }
}
