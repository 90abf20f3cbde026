namespace dravolio_manager.ViewModel
{
    using System.Windows;
    using GalaSoft.MvvmLight;

    /// <summary>
    /// The main window: which menu entry is selected and whether the module entry is shown.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        private Visibility _moduleListBoxItemVisibility = Visibility.Collapsed;
        private int _selectedIndex = 0;

        /// <summary>
        /// Visibility of the module menu entry; StateManager.Complete shows it once the server answered.
        /// </summary>
        public Visibility ModuleListBoxItemVisibility
        {
            get
            {
                return _moduleListBoxItemVisibility;
            }
            set
            {
                if (_moduleListBoxItemVisibility != value)
                {
                    _moduleListBoxItemVisibility = value;
                    RaisePropertyChanged("ModuleListBoxItemVisibility");
                }
            }
        }

        /// <summary>
        /// Selected menu entry: 0 user center, 1 modules, 2 update.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    RaisePropertyChanged("SelectedIndex");
                }
            }
        }
    }
}
