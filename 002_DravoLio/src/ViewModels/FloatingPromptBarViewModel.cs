/*
 * Supplies a floating prompt bar with a prompt object and two flags for whether the errors and
 * warnings sections are expanded. Each flag is flipped by its own command, and every change raises
 * a property notification.
 */
using GalaSoft.MvvmLight.Command;
using DravoLio.Views.Pojo;
namespace DravoLio.ViewModels
{
    public class FloatingPromptBarViewModel : ViewModelBase
    {
        private FloatingPromptPojo _promptPojo;
        private bool _isErrorsExpand;
        private bool _isWarningsExpand;

        public FloatingPromptPojo PromptPojo
        {
            get
            {
                return _promptPojo;
            }
            set
            {
                if (_promptPojo != value)
                {
                    _promptPojo = value;
                    OnPropertyChanged("PromptPojo");
                }
            }
        }

        public bool IsErrorsExpand
        {
            get { return _isErrorsExpand; }
            set
            {
                if (_isErrorsExpand != value)
                {
                    _isErrorsExpand = value;
                    OnPropertyChanged("IsErrorsExpand");
                }
            }
        }

        public bool IsWarningsExpand
        {
            get { return _isWarningsExpand; }
            set
            {
                if (_isWarningsExpand != value)
                {
                    _isWarningsExpand = value;
                    OnPropertyChanged("IsWarningsExpand");
                }
            }
        }

        public RelayCommand ExpandErrorsCommand { get; set; }
        public RelayCommand ExpandWarningsCommand { get; set; }
        
        public FloatingPromptBarViewModel()
        {
            ExpandErrorsCommand = new RelayCommand(ExpandErrorsHandler);
            ExpandWarningsCommand = new RelayCommand(ExpandWarningsHandler);
            // Assigned to the field, so no change notification fires during construction.
            _promptPojo = new FloatingPromptPojo();
        }

        private void ExpandErrorsHandler()
        {
            // Toggling through the property, not the field, lets the bound view react to the
            // IsErrorsExpand notification.
            IsErrorsExpand = !IsErrorsExpand;
        }

        private void ExpandWarningsHandler()
        {
            // Same toggle for warnings. It is independent of the errors flag, so both can be open
            // at once.
            IsWarningsExpand = !IsWarningsExpand;
        }
    }
}
