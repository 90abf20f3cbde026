/*
 * Maintains the scm command text and keeps two fields, a config file path and a base objective
 * function value, in step with it. The constructor builds the text once. After that, each field
 * setter patches its own switch inside the text with regex searches. Each change to the text
 * re-parses base_ofv and copies the text to Modules.PsnExecuteArguments. The base_ofv setter and
 * the text setter call each other, and the cycle ends because each setter returns when the new
 * value equals the stored one. The config file path is written into the text but not read back
 * from it.
 */
namespace DravoLio.ViewModels
{
    using System.IO;
    using System.Text;
    using System;
    using DravoLio.Utilities.Helpers;

    public class ScmArgumentsViewModel : ViewModelBase
    {
        private string _psnConfigFile;
        private string _psnBaseOfv;
        private string _psnPreviewArguments;

        public ScmArgumentsViewModel()
        {
            InitPsnPreviewArguments();
        }

        public string PsnConfigFile
        {
            get => _psnConfigFile;
            set
            {
                if (_psnConfigFile != value)
                {
                    _psnConfigFile = value;
                    OnPropertyChanged("PsnConfigFile");
                    UpdateConfigFilePreviewArgument(value);
                }
            }
        }

        public string PsnBaseOfv
        {
            get => _psnBaseOfv;
            set
            {
                if (_psnBaseOfv != value)
                {
                    _psnBaseOfv = value;
                    OnPropertyChanged("PsnBaseOfv");
                    UpdatePsnPreviewArguments("base_ofv", value);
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
        /// <summary>
        /// This runs from the constructor while both fields are still null, so it yields just "scm"
        /// and the model file name, for example "scm run1.mod".
        /// </summary>
        private void InitPsnPreviewArguments()
        {
            var args = new StringBuilder();
            if (!string.IsNullOrEmpty(PsnConfigFile))
            {
                args.Append(" -config_file=");
                if (PsnConfigFile.Contains(@"\"))
                {
                    args.Append($"\"{PsnConfigFile}\"");
                }
            }
            if (!string.IsNullOrEmpty(PsnBaseOfv))
            {
                args.Append(" -base_ofv=");
                args.Append(PsnBaseOfv);
            }

            var modelFileName = Path.GetFileName(Modules.SelectedFileName);
            PsnPreviewArguments = $"scm {modelFileName}{args.ToString()}";
        }
        /// <summary>
        /// Keeps the existing quoting style: a quoted value is replaced by the new value in quotes,
        /// and an unquoted one by the bare value. An empty value removes the switch along with its
        /// leading space. Example: with -config_file="C:\a b\x.scm" in the text and D:\y.scm as the
        /// value, the text becomes -config_file="D:\y.scm".
        /// </summary>
        private void UpdateConfigFilePreviewArgument(string value)
        {
            var fieldId = @" -config_file=";
            // This pattern takes a quoted path or a run without spaces, so later options stay
            // separate from its value.
            var patternValue = @"(?<=-config_file=)(""[^""]*""|[^\s""]+)";
            if (RegexHelper.IsMatch(PsnPreviewArguments, patternValue))
            {
                var originalValue = RegexHelper.GetMatchValue(PsnPreviewArguments, patternValue);
                if (!string.IsNullOrEmpty(value))
                {
                    if (originalValue.StartsWith("\"") && originalValue.EndsWith("\""))
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(fieldId + originalValue, fieldId + "\"" + value + "\"");
                    }
                    else
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(fieldId + originalValue, fieldId + value);
                    }
                }
                else
                {
                    PsnPreviewArguments = PsnPreviewArguments.Replace(fieldId + originalValue, null);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // A switch added for the first time is always quoted, so a path with spaces
                    // stays in one piece.
                    PsnPreviewArguments = PsnPreviewArguments + @" -config_file=""" + value + @"""";
                }
            }
        }

        /// <summary>
        /// The value pattern allows one leading minus sign, so negative numbers parse, and the
        /// value must end at whitespace or at the end of the text. Example: "scm run1.mod
        /// -base_ofv=100" with value -250 becomes "scm run1.mod -base_ofv=-250". The re-parse then
        /// yields -250, which equals the field, so the cycle stops.
        /// </summary>
        private void UpdatePsnPreviewArguments(string key, string value)
        {
            var id = $" -{key}=";
            var patternValue = $@"(?<=-{key}=)-?[^-\s]+(?=\s|$)";

            if (PsnPreviewArguments.Contains(id))
            {
                if (RegexHelper.IsMatch(PsnPreviewArguments, patternValue))
                {
                    var originalValue = RegexHelper.GetMatchValue(PsnPreviewArguments, patternValue);
                    if (!string.IsNullOrEmpty(value))
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(id + originalValue, id + value);
                    }
                    else
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(id + originalValue, null);
                    }
                }
                else
                {
                    // The switch is present but its value does not match the pattern, so the new
                    // value is inserted right after the "=".
                    PsnPreviewArguments = PsnPreviewArguments.Replace(id, id + value);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // The option is appended at the end of the text.
                    PsnPreviewArguments += id + value;
                }
            }
        }
        /// <summary>
        /// When the switch is absent, this sets PsnBaseOfv to null; that setter then finds no
        /// switch in the text and leaves the text unchanged.
        /// </summary>
        private void UpdatePsnOriginalArguments(string str)
        {
            var patternVal = @"(?<=-base_ofv=)-?[^-\s]+(?=\s|$)";
            if (RegexHelper.IsMatch(str, patternVal))
            {
                PsnBaseOfv = RegexHelper.GetMatchValue(str, patternVal);
            }
            else
            {
                PsnBaseOfv = null;
            }
        }
    }
}
