/*
 * Backs a dialog that lists candidate stratify variables as check boxes and, on import, hands the
 * checked names back to the view model that opened it. SetInitialParams has to run first, because
 * it records the target and the variable type and builds the list. Both commands take the
 * RadWindow as their parameter and close it.
 */
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DravoLio.ViewModels
{
    /*
     * StratifyVariablePojos 分层变量对象
     * ImportHandler 导入时集合为选中的分层变量
     */
    public class ModuleSelectStratifyVariableListViewModel : ViewModelBase
    {
        /// <summary>
        /// Not interpreted here; it is passed back unchanged, so the target knows which variable
        /// set the names belong to.
        /// </summary>
        public enum VariableType
        {
            None,
            Dose,
            Initial,
        }
        private ObservableCollection<StratifyVariablePojo> _stratifyVariablePojos;

        private ViewModelBase _targetVm;
        private SetStratifyVariablesDelegate _delegate;

        private VariableType _variableType = VariableType.None;

        public ObservableCollection<StratifyVariablePojo> StratifyVariablePojos
        {
            get
            {
                return this._stratifyVariablePojos;
            }
            set
            {
                if (this._stratifyVariablePojos != value)
                {
                    this._stratifyVariablePojos = value;
                    OnPropertyChanged("StratifyVariablePojos");
                }
            }
        }

        public ModuleSelectStratifyVariableListViewModel()
        {
            ImportCommand = new RelayCommand<object>(ImportHandler);
            CancelCommand = new RelayCommand<object>(CancelHandler);
        }

        public RelayCommand<object> ImportCommand { get; set; }
        public RelayCommand<object> CancelCommand { get; set; }

        public void SetInitialParams(string[] sort, string[] stratify_on, ViewModelBase viewModel, VariableType variableType)
        {
            _targetVm = viewModel;
            _variableType = variableType;
            // The setter installs a fresh collection and raises a change notification before any
            // items are added.
            StratifyVariablePojos = new ObservableCollection<StratifyVariablePojo>();
            // The order follows sort, and a name is checked only when it appears exactly in
            // stratify_on; for example, sort {"A","B"} with stratify_on {"B"} yields A unchecked
            // and B checked.
            foreach (var item in sort)
            {
                bool isSelected = stratify_on.Contains(item);
                StratifyVariablePojos.Add(new StratifyVariablePojo(item, isSelected));
            }
        }

        private void CancelHandler(object sender)
        {
            var view = (sender as Telerik.Windows.Controls.RadWindow);
            view.Close();
        }

        private void ImportHandler(object sender)
        {
            var view = (sender as Telerik.Windows.Controls.RadWindow);
            if (_targetVm != null)
            {
                // A target that does not implement IModuleImportDocument_Module receives nothing,
                // but the window still closes below.
                if (_targetVm is IModuleImportDocument_Module)
                {
                    var list = new List<string>();
                    // Selected names are sent in list order; when nothing is checked, an empty
                    // array is sent.
                    foreach (var stratifyVariablePojo in this.StratifyVariablePojos)
                    {
                        if (stratifyVariablePojo.IsSelected)
                        {
                            list.Add(stratifyVariablePojo.Name);
                        }
                    }
                    ((IModuleImportDocument_Module)this._targetVm).SetStratifyVariables(list.ToArray(), this._variableType);
                }
            }
            view.Close();
        }
    }
}
