/*
 * Maintains the sse command text and fields for threads, samples, parallel simulation and
 * alternative models, plus two boolean fields. The constructor seeds samples and parallel
 * simulation and then builds the text. Each string field setter edits its own switch, and each
 * change to the text reads those four switches back into their fields and copies the text to
 * Modules.PsnExecuteArguments. Setters and the text setter call each other, and the equality
 * checks in every setter end the cycle. The keep-tables and append-columns flags only raise change
 * notifications; they neither edit the text nor are read from it.
 */
namespace DravoLio.ViewModels
{
    using DravoLio.Utilities.Helpers;
    using System;
    using System.IO;
    using System.Text;

    public class SseArgumentsViewModel : ViewModelBase
    {
        private string _psnThreads;
        private string _psnSamples;
        private string _psnParallelSimulation;
        private bool _psnKeepTables;
        private string _psnAlternativeModels;
        private bool _psnAppendColumns;
        private string _psnPreviewArguments;

        /// <summary>
        /// The defaults are written to the backing fields because the setters edit
        /// PsnPreviewArguments, which stays null until InitPsnPreviewArguments runs.
        /// </summary>
        public SseArgumentsViewModel()
        {
            _psnSamples = "1000";
            _psnParallelSimulation = "2";
            InitPsnPreviewArguments();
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

        public string PsnParallelSimulation
        {
            get => _psnParallelSimulation;
            set
            {
                if (_psnParallelSimulation != value)
                {
                    _psnParallelSimulation = value;
                    OnPropertyChanged("PsnParallelSimulation");
                    UpdatePsnPreviewArguments("parallel_simulation", value);
                }
            }
        }

        public bool PsnKeepTables
        {
            get => _psnKeepTables;
            set
            {
                if (_psnKeepTables != value)
                {
                    _psnKeepTables = value;
                    OnPropertyChanged("PsnKeepTables");
                }
            }
        }

        public string PsnAlternativeModels
        {
            get => _psnAlternativeModels;
            set
            {
                if (_psnAlternativeModels != value)
                {
                    _psnAlternativeModels = value;
                    OnPropertyChanged("PsnAlternativeModels");
                    UpdatePsnPreviewArguments("alternative_models", value);
                }
            }
        }

        public bool PsnAppendColumns
        {
            get => _psnAppendColumns;
            set
            {
                if (_psnAppendColumns != value)
                {
                    _psnAppendColumns = value;
                    OnPropertyChanged("PsnAppendColumns");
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
        /// With the constructor defaults and a model named run1.mod, this gives "sse run1.mod
        /// -samples=1000 -parallel_simulation=2".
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
            if (!string.IsNullOrEmpty(PsnParallelSimulation))
            {
                args.Append(" -parallel_simulation=");
                args.Append(PsnParallelSimulation);
            }
            if (!string.IsNullOrEmpty(PsnAlternativeModels))
            {
                args.Append(" -alternative_models=");
                args.Append(PsnAlternativeModels);
            }
            var modelFileName = Path.GetFileName(Modules.SelectedFileName);
            PsnPreviewArguments = $"sse {modelFileName}{args.ToString()}";
        }

        /// <summary>
        /// The value pattern takes a run without hyphens or spaces that ends at whitespace or at
        /// the end of the text. A matched value is replaced, or, for an empty value, removed along
        /// with the switch and its leading space. A missing switch is appended. Replace changes
        /// every occurrence of the switch with that value.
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
                    // The switch is there with no readable value, so the new value replaces
                    // whatever follows the "=".
                    if (!string.IsNullOrEmpty(value))
                    {
                        // \S* always matches once the switch is present, even if only as an empty
                        // string. Example: alternative_models=m-1.mod fails the hyphen-free
                        // pattern, so m-1.mod is read here and replaced. With "-threads=" at the
                        // end of the text, the empty match means the value is added after the "=".
                        var staleValue = RegexHelper.GetMatchValue(PsnPreviewArguments, $@"(?<=-{key}=)\S*");
                        PsnPreviewArguments = PsnPreviewArguments.Replace(id + staleValue, id + value);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    PsnPreviewArguments += id + value;
                }
            }
        }

        /// <summary>
        /// Each switch missing from the text sets its field to null, and that setter then finds
        /// nothing to change. A value that equals the field ends the round trip.
        /// </summary>
        private void UpdatePsnOriginalArguments(string str)
        {
            var patternVal = @"(?<=-threads=)[^-\s]+(?=\s|$)";
            if (RegexHelper.IsMatch(str, patternVal))
            {
                PsnThreads = RegexHelper.GetMatchValue(str, patternVal); ;
            }
            else
            {
                PsnThreads = null;
            }
            patternVal = @"(?<=-samples=)[^-\s]+(?=\s|$)";
            if (RegexHelper.IsMatch(str, patternVal))
            {
                PsnSamples = RegexHelper.GetMatchValue(str, patternVal); ;
            }
            else
            {
                PsnSamples = null;
            }
            patternVal = @"(?<=-parallel_simulation=)[^-\s]+(?=\s|$)";
            if (RegexHelper.IsMatch(str, patternVal))
            {
                PsnParallelSimulation = RegexHelper.GetMatchValue(str, patternVal); ;
            }
            else
            {
                PsnParallelSimulation = null;
            }
            // alternative_models accepts any run without spaces, so values with hyphens, such as
            // file names, are read back whole.
            patternVal = @"(?<=-alternative_models=)\S+(?=\s|$)";
            if (RegexHelper.IsMatch(str, patternVal))
            {
                PsnAlternativeModels = RegexHelper.GetMatchValue(str, patternVal);
            }
            else
            {
                PsnAlternativeModels = null;
            }
        }
    }
}
