/*
 * Connects the two drag-drop behaviors to their list boxes after the markup loads, and gives the
 * IllegalFormulaToBorderBrush converter the view model's ColumnsNames.
 */
using DravoLio.Utilities.Converts;
using DravoLio.ViewModels;
using Telerik.Windows.Controls;
using System.Linq;
using System.Windows.Controls;
using DravoLio.Views.Behaviors;

namespace DravoLio.Views
{
    /// <summary>
    /// ModuleImportDocument_BE.xaml 的交互逻辑
    /// </summary>
    public partial class ModuleImportDocument_BE : UserControl
    {
        public ModuleImportDocument_BE()
        {
            InitializeComponent();
            this.CategoricalCovarienceDragDropBehavior.ListBox = this.CategoricalCovarienceParamsListBox;
            this.RandomVarianceStructureDragDropBehavior.ListBox = this.RandomVarianceStructureListBox;
            // Both checks guard the cast. If the key is missing or holds another type, the
            // converter is left without column names.
            if(this.Resources.Contains("IllegalFormulaToBorderBrush"))
            {
                if(this.Resources["IllegalFormulaToBorderBrush"] is IllegalFormulaToBorderBrushConvert)
                {
                    ((IllegalFormulaToBorderBrushConvert)this.Resources["IllegalFormulaToBorderBrush"]).ColumnsNames=((ModuleImportDocument_BEViewModel)this.DataContext).ColumnsNames;
                }
            }
        }
    }
}
