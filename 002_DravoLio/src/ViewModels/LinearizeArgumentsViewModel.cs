/*
 * Keeps the command text for the linearize run and a keep-covariance flag that is read back from
 * it. The constructor seeds the text with "linearize" and the selected model's file name. Every
 * change to the text re-derives the flag and copies the text to Modules.PsnExecuteArguments. The
 * flag only follows the text: its setter raises a change notification and does not edit the text.
 */
namespace DravoLio.ViewModels
{
    using System.IO;

    public class LinearizeArgumentsViewModel: ViewModelBase
    {
        private bool _psnKeepCovariance;
        private string _psnPreviewArguments;

        public LinearizeArgumentsViewModel()
        {
            InitPsnPreviewArguments();
        }

        public bool PsnKeepCovariance
        {
            get => _psnKeepCovariance;
            set
            {
                if (_psnKeepCovariance != value)
                {
                    _psnKeepCovariance = value;
                    OnPropertyChanged("PsnKeepCovariance");
                }
            }
        }

        public string PsnPreviewArguments
        {
            get => _psnPreviewArguments;
            set
            {
                if (_psnPreviewArguments != value)
                {
                    _psnPreviewArguments = value;
                    OnPropertyChanged("PsnPreviewArguments");
                    UpdatePsnOriginalArguments(value);
                    Modules.PsnExecuteArguments = PsnPreviewArguments;
                }
            }
        }

        private void InitPsnPreviewArguments()
        {
            var modelFileName = Path.GetFileName(Modules.SelectedFileName);
            PsnPreviewArguments = $"linearize {modelFileName}";
        }
        private void UpdatePsnOriginalArguments(string str)
        {
            // This is a plain substring test, so the switch counts wherever it appears in the
            // text, with or without a value after it.
            if (str.Contains("-keep_covariance"))
            {
                PsnKeepCovariance = true;
            }
            else
            {
                PsnKeepCovariance = false;
            }
        }
    }
}
