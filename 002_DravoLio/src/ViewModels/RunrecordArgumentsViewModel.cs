/*
 * Holds the runrecord options as bindable properties and keeps them in step with an editable
 * preview of the same command, which is published to Modules.PsnExecuteArguments. Changing an
 * option rewrites or removes its -key=value pair in the preview. Changing the preview parses each
 * option back out, and since setters act only on changed values the round trip ends after one
 * pass. The result file path is also resolved and stored in Modules.PsnRunrecordResFilePath, and a
 * save dialog can choose that file.
 */
using Microsoft.Win32;
using System.IO;
using System.Text;

namespace DravoLio.ViewModels
{
    public class RunrecordArgumentsViewModel : ViewModelBase
    {
        private string _psnTo;
        private string _psnFrom;
        private string _psnSep;
        private string _psnResFile;
        private string _psnModExt;
        private string _psnPreviewArguments;

        public RunrecordArgumentsViewModel()
        {
            // With these defaults the first preview is 'runrecord  -sep=,
            // -res_file=runrecord.csv'. The double space appears because each option starts with
            // its own space.
            _psnSep = ",";
            _psnResFile = "runrecord.csv";

            InitPsnPreviewArguments();
            SaveFileCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SaveFileHandler);
        }

        public GalaSoft.MvvmLight.Command.RelayCommand SaveFileCommand { get; set; }

        public string PsnTo
        {
            get { return _psnTo; }
            set
            {
                if(_psnTo!=value)
                {
                    _psnTo = value;
                    OnPropertyChanged("PsnTo");
                    UpdatePsnPreviewArguments("to", value);
                }
            }
        }

        public string PsnFrom
        {
            get { return _psnFrom; }
            set
            {
                if (_psnFrom != value)
                {
                    _psnFrom = value;
                    OnPropertyChanged("PsnFrom");
                    UpdatePsnPreviewArguments("from", value);
                }
            }
        }

        public string PsnSep
        {
            get { return _psnSep; }
            set
            {
                if (_psnSep != value)
                {
                    _psnSep = value;
                    OnPropertyChanged("PsnSep");
                    UpdatePsnPreviewArguments("sep", value);
                }
            }
        }

        public string PsnResFile
        {
            get { return _psnResFile; }
            set
            {
                if (_psnResFile != value)
                {
                    _psnResFile = value;
                    OnPropertyChanged("PsnResFile");
                    UpdatePsnPreviewArguments("res_file", value);
                    // The direct run opens this file afterwards; a bare name lies beside the model.
                    Modules.PsnRunrecordResFilePath = value != null && value.Contains("\\") ? value : Path.GetDirectoryName(Modules.SelectedFilePath) + "\\" + value;
                }
            }
        }

        public string PsnModExt
        {
            get { return _psnModExt; }
            set
            {
                if (_psnModExt != value)
                {
                    _psnModExt = value;
                    OnPropertyChanged("PsnModExt");
                    UpdatePsnPreviewArguments("mod_ext", value);
                }
            }
        }

        public string PsnPreviewArguments
        {
            get { return _psnPreviewArguments; }
            set
            {
                if (_psnPreviewArguments != value)
                {
                    _psnPreviewArguments = value;
                    OnPropertyChanged("PsnPreviewArguments");
                    // Parsing back sets each option property. Those setters call
                    // UpdatePsnPreviewArguments only when a value actually changed.
                    UpdatePsnOriginalArguments(value);
                    Modules.PsnExecuteArguments = PsnPreviewArguments;
                }
            }
        }

        /// <summary>
        /// The path is taken only when the dialog returns true. Assigning it goes through the
        /// PsnResFile setter, which updates both the preview and the shared result path.
        /// </summary>
        private void SaveFileHandler()
        {
            var dialog = Utilities.Helpers.DialogHelper.GetInstance()
                .SaveFileDialog("(*.csv)|*.csv");
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                PsnResFile = dialog.FileName;
            }
        }

        private void InitPsnPreviewArguments()
        {
            StringBuilder arguments = new StringBuilder();
            if (!string.IsNullOrEmpty(PsnTo))
            {
                arguments.Append(" -to=");
                arguments.Append(PsnTo);
            }
            if (!string.IsNullOrEmpty(PsnFrom))
            {
                arguments.Append(" -from=");
                arguments.Append(PsnFrom);
            }
            if (!string.IsNullOrEmpty(PsnSep))
            {
                arguments.Append(" -sep=");
                arguments.Append(PsnSep);
            }
            if (!string.IsNullOrEmpty(PsnResFile))
            {
                arguments.Append(" -res_file=");
                if (PsnResFile.Contains("\\"))
                {
                    // A path with backslashes has each one doubled and is then quoted. The doubled
                    // form is also what is stored in Modules.PsnRunrecordResFilePath.
                    var res_file = PsnResFile.Replace("\\", "\\\\");
                    arguments.Append("\"" + res_file + "\"");

                    Modules.PsnRunrecordResFilePath = res_file;
                }
                else
                {
                    arguments.Append(PsnResFile);

                    Modules.PsnRunrecordResFilePath = Path.GetDirectoryName(Modules.SelectedFilePath) + "\\" + PsnResFile;
                }
            }
            if (!string.IsNullOrEmpty(PsnModExt))
            {
                arguments.Append(" -mod_ext=");
                arguments.Append(PsnModExt);
            }

            PsnPreviewArguments = "runrecord " + arguments.ToString();
        }

        private void UpdatePsnPreviewArguments(string key, string value)
        {
            string match_op = " -" + key + "=";
            // The lazy match stops at the first word boundary. For example, '-to=12 -from=3' gives
            // 12 for to.
            string match_arg_p = @"(?<=-" + key + @"=)[^-]+?\b";
            if (key.Equals("sep"))
            {
                // A separator such as ',' is not a word character, so no word boundary follows it
                // and the general pattern finds nothing. This pattern instead takes every
                // character up to a space or '-'.
                match_arg_p = @"(?<=-" + key + "=)[^- ]+";
            }
            // File paths can contain '-' and spaces, so res_file matches a quoted path or
            // everything up to the next space; a value with a space is written quoted.
            if (key.Equals("res_file"))
            {
                // The quotes are added only to the local value. The PsnResFile field keeps the
                // unquoted path.
                match_arg_p = @"(?<=-" + key + @"=)(""[^""]*""|[^ ]+)";
                if (!string.IsNullOrEmpty(value) && value.Contains(" "))
                {
                    value = "\"" + value + "\"";
                }
            }

            if (PsnPreviewArguments.Contains(match_op))
            {
                if (Utilities.Helpers.RegexHelper.IsMatch(PsnPreviewArguments, match_arg_p))
                {
                    var match_v = Utilities.Helpers.RegexHelper.GetMatchValue(PsnPreviewArguments, match_arg_p);

                    if (!string.IsNullOrEmpty(value))
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(match_op + match_v, match_op + value);
                    }
                    else
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(match_op + match_v, null);
                    }
                }
                else
                {
                    // The option is present but the pattern found no value, so the new value is
                    // written straight after it.
                    PsnPreviewArguments = PsnPreviewArguments.Replace(match_op, match_op + value);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // New options are simply appended; unlike npc, no option here is kept last.
                    PsnPreviewArguments = PsnPreviewArguments + match_op + value;
                }
            }
        }


        /// <summary>
        /// Parses each option out of the preview string, using the same patterns as
        /// UpdatePsnPreviewArguments; any option not found sets its property to null.
        /// </summary>
        private void UpdatePsnOriginalArguments(string str)
        {
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-to=)[^-]+?\b"))
            {
                PsnTo = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-to=)[^-]+?\b");
            }
            else
            {
                PsnTo = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-from=)[^-]+?\b"))
            {
                PsnFrom = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-from=)[^-]+?\b");
            }
            else
            {
                PsnFrom = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-sep=)[^- ]+"))
            {
                PsnSep = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-sep=)[^- ]+");
            }
            else
            {
                PsnSep = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-res_file=)(""[^""]*""|[^ ]+)"))
            {
                // Trimming the quotes makes the parsed path equal the unquoted PsnResFile. For
                // example, a dialog path with a space is written quoted, read back unquoted, found
                // unchanged, and the round trip stops.
                PsnResFile = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-res_file=)(""[^""]*""|[^ ]+)").Trim('"');
            }
            else
            {
                PsnResFile = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-mod_ext=)[^-]+?\b"))
            {
                PsnModExt = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-mod_ext=)[^-]+?\b");
            }
            else
            {
                PsnModExt = null;
            }
        }
    }
}
