/*
 * Maintains the sir command text and six fields that mirror its switches: samples, resamples,
 * threads, omega and theta inflation, and a covariance matrix input file. The constructor seeds
 * the sample counts and then builds the text. Afterwards each field setter edits its own switch,
 * and each change to the text reads the switches back into their fields and copies the text to
 * Modules.PsnExecuteArguments. The -covmat_input switch is kept as the last option because its
 * value is taken to the end of the text. Setters and the text setter call each other, and the
 * cycle stops through the equality checks in every setter.
 */
namespace DravoLio.ViewModels
{
    using DravoLio.Utilities.Helpers;
    using System;
    using System.IO;
    using System.Text;

    public class SirArgumentsViewModel : ViewModelBase
    {
        private string _psnSamples;
        private string _psnThreads;
        private string _psnResamples;
        private string _psnCovmatInputFile;
        private string _psnOmegaInflation;
        private string _psnThetaInflation;
        private string _psnPreviewArguments;

        /// <summary>
        /// The defaults go straight into the backing fields, not through the setters. The setters
        /// would edit PsnPreviewArguments, which is still null here, and its Contains call would
        /// throw.
        /// </summary>
        public SirArgumentsViewModel()
        {
            _psnSamples = "1000,2000";
            _psnResamples = "500,1000";
            InitPsnPreviewArguments();
        }

        public string PsnSamples
        {
            get => _psnSamples;
            set
            {
                if (_psnSamples != value)
                {
                    _psnSamples = value;
                    OnPropertyChanged("PsnSamples");
                    UpdatePsnPreviewArguments("samples", value);
                }
            }
        }

        public string PsnResamples
        {
            get => _psnResamples;
            set
            {
                if (_psnResamples != value)
                {
                    _psnResamples = value;
                    OnPropertyChanged("PsnResamples");
                    UpdatePsnPreviewArguments("resamples", value);
                }
            }
        }

        public string PsnThreads
        {
            get => _psnThreads;
            set
            {
                if (_psnThreads != value)
                {
                    _psnThreads = value;
                    OnPropertyChanged("PsnThreads");
                    UpdatePsnPreviewArguments("threads", value);
                }
            }
        }


        public string PsnCovmatInputFile
        {
            get => _psnCovmatInputFile;
            set
            {
                if (_psnCovmatInputFile != value)
                {
                    _psnCovmatInputFile = value;
                    OnPropertyChanged("PsnCovmatInputFile");
                    UpdateCovmatInputPreviewArgument(value);
                }
            }
        }

        public string PsnOmegaInflation
        {
            get => _psnOmegaInflation;
            set
            {
                if (_psnOmegaInflation != value)
                {
                    _psnOmegaInflation = value;
                    OnPropertyChanged("PsnOmegaInflation");
                    UpdatePsnPreviewArguments("omega_inflation", value);
                }
            }
        }

        public string PsnThetaInflation
        {
            get => _psnThetaInflation;
            set
            {
                if (_psnThetaInflation != value)
                {
                    _psnThetaInflation = value;
                    OnPropertyChanged("PsnThetaInflation");
                    UpdatePsnPreviewArguments("theta_inflation", value);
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
                    // Both read-backs run after the field is assigned, so nested setter calls that
                    // read PsnPreviewArguments see the new text.
                    UpdateCovmatInputOriginalArgument(value);
                    Modules.PsnExecuteArguments = PsnPreviewArguments;
                }
            }
        }

        /// <summary>
        /// With the constructor defaults and a model named run1.mod, this yields "sir run1.mod
        /// -samples=1000,2000 -resamples=500,1000". Threads is null and is left out, and
        /// -covmat_input is appended last.
        /// </summary>
        private void InitPsnPreviewArguments()
        {
            var args = new StringBuilder();
            if (!string.IsNullOrEmpty(PsnThreads))
            {
                args.Append(" -threads=");
                args.Append(PsnThreads);
            }
            if (!string.IsNullOrEmpty(PsnSamples))
            {
                args.Append(" -samples=");
                args.Append(PsnSamples);
            }
            if (!string.IsNullOrEmpty(PsnResamples))
            {
                args.Append(" -resamples=");
                args.Append(PsnResamples);
            }
            if (!string.IsNullOrEmpty(PsnCovmatInputFile))
            {
                args.Append(" -covmat_input=");
                // A path containing a backslash is wrapped in double quotes.
                if (PsnCovmatInputFile.Contains(@"\"))
                {
                    args.Append($"\"{PsnCovmatInputFile}\"");
                }
            }
            var modelFileName = Path.GetFileName(Modules.SelectedFileName);
            PsnPreviewArguments = $"sir {modelFileName}{args.ToString()}";
        }

        /// <summary>
        /// The value pattern takes a run without hyphens or spaces that ends at whitespace or at
        /// the end of the text, so a comma list such as 1000,2000 matches whole. An existing value
        /// is replaced, an empty value removes the switch along with its leading space, and a
        /// missing switch is added.
        /// </summary>
        private void UpdatePsnPreviewArguments(string key, string value)
        {
            var id = $" -{key}=";
            var patternValue = $@"(?<=-{key}=)[^-\s]+(?=\s|$)";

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
                    // The switch has no value the pattern accepts, so the new value goes right
                    // after the "=". An empty value leaves the text as it was.
                    PsnPreviewArguments = PsnPreviewArguments.Replace(id, id + value);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // New switches go in front of -covmat_input so they are not swallowed into its
                    // to-the-end value.
                    if (PsnPreviewArguments.Contains("-covmat_input="))
                    {
                        var covMatIndex = PsnPreviewArguments.IndexOf("-covmat_input=");
                        // The index points at the hyphen, and one less is the space before it.
                        // Example: "sir a.mod -covmat_input=x" with threads 4 gives "sir a.mod
                        // -threads=4 -covmat_input=x".
                        PsnPreviewArguments = PsnPreviewArguments.Insert(covMatIndex - 1, id + value);
                    }
                    else
                    {
                        PsnPreviewArguments += id + value;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the existing quoting style, and removes the switch along with its leading space
        /// when the value is empty. Example: text ending in -covmat_input="C:\my dir\cov.txt" with
        /// value D:\c.txt becomes -covmat_input="D:\c.txt".
        /// </summary>
        private void UpdateCovmatInputPreviewArgument(string value)
        {
            var fieldId = @" -covmat_input=";
            // This pattern takes everything after the switch to the end of the string, matching
            // how the text is parsed back, so a quoted path with spaces or hyphens is matched whole.
            var patternValue = @"(?<=-covmat_input=)[^?]+";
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
                    // A switch added for the first time is appended at the end and quoted, which
                    // keeps it the last option.
                    PsnPreviewArguments = PsnPreviewArguments + @" -covmat_input=""" + value + @"""";
                }
            }
        }
        /// <summary>
        /// Each switch missing from the text sets its field to null, and that setter then finds
        /// nothing to change in the text. A found value that equals the field stops at the equality
        /// check, so a round trip does not rewrite the text.
        /// </summary>
        private void UpdatePsnOriginalArguments(string str)
        {
            var patternVal = @"(?<=-samples=)[^-\s]+(?=\s|$)";
            if (RegexHelper.IsMatch(str, patternVal))
            {
                PsnSamples = RegexHelper.GetMatchValue(str, patternVal); ;
            }
            else
            {
                PsnSamples = null;
            }

            patternVal = @"(?<=-resamples=)[^-\s]+(?=\s|$)";
            if (RegexHelper.IsMatch(str, patternVal))
            {
                PsnResamples = RegexHelper.GetMatchValue(str, patternVal); ;
            }
            else
            {
                PsnResamples = null;
            }

            patternVal = @"(?<=-threads=)[^-\s]+(?=\s|$)";
            if (RegexHelper.IsMatch(str, patternVal))
            {
                PsnThreads = RegexHelper.GetMatchValue(str, patternVal); ;
            }
            else
            {
                PsnThreads = null;
            }
            patternVal = @"(?<=-omega_inflation=)[^-\s]+(?=\s|$)";
            if (RegexHelper.IsMatch(str, patternVal))
            {
                PsnOmegaInflation = RegexHelper.GetMatchValue(str, patternVal); ;
            }
            else
            {
                PsnOmegaInflation = null;
            }

            patternVal = @"(?<=-theta_inflation=)[^-\s]+(?=\s|$)";
            if (RegexHelper.IsMatch(str, patternVal))
            {
                PsnThetaInflation = RegexHelper.GetMatchValue(str, patternVal); ;
            }
            else
            {
                PsnThetaInflation = null;
            }
        }
        /// <summary>
        /// Strips the surrounding quotes so the field holds the bare path; feeding it back through
        /// the setter restores the same quoted text. When the switch is absent, the field keeps its
        /// previous value.
        /// </summary>
        private void UpdateCovmatInputOriginalArgument(string str)
        {
            var field = @"-covmat_input=";
            if (str.Contains(field))
            {
                var patternVal = @"(?<=-covmat_input=)[^?]+";
                if (RegexHelper.IsMatch(str, patternVal))
                {
                    var originalValue = RegexHelper.GetMatchValue(str, patternVal);
                    originalValue = originalValue.TrimStart('"');
                    originalValue = originalValue.TrimEnd('"');
                    PsnCovmatInputFile = originalValue;
                }
            }
        }
    }
}
