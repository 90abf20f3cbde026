/*
 * Keeps a set of bindable npc option properties and one editable command-line preview string in
 * step. At construction it reads the selected model file to choose a dependent-variable name,
 * chooses a free output directory name beside the model, and builds the first preview. After that,
 * changing an option rewrites just that option inside the preview, and changing the preview parses
 * every option back out of it. Each setter acts only on a changed value, so the two directions
 * settle after one round trip. The preview is published to Modules.PsnExecuteArguments.
 */
using GalaSoft.MvvmLight.Command;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using System;
using System.IO;
using System.Text;

namespace DravoLio.ViewModels
{
    public class NpcArgumentsViewModel : ViewModelBase
    {
        #region Property

        /// <summary>
        /// the number of samples to simulate for each input file/replicate 
        /// (1000)
        /// </summary>
        private string _psnSamples;

        /// <summary>
        /// (44213) 
        /// Seed for the random number generator. 
        /// The first two elements are the seeds themselves, the third one initializes NONMEM 7's 
        /// more complicated random number generator.
        /// </summary>
        private string _psnSeed;

        /// <summary>
        /// Stratify the alt/ref model runs on the data in column(s) #. 
        /// This can be useful if the model contains a parameter which is associated with 
        /// a data level which represent a much smaller number of data points than others, 
        /// as there is otherwise a risk, that a sampled data set would not contain any data on 
        /// this level. 
        /// If more than one id level is stratified on, the input should be a comma-separated list.
        /// </summary>
        private string _psnStratifyOn;

        /// <summary>
        /// the number of computer threads available for the sampling (1)
        /// </summary>
        private string _psnThreads;

        /// <summary>
        /// independent variable ('TIME')
        /// </summary>
        private string _psnIdv;

        /// <summary>
        /// dependent variable ('DV')
        /// </summary>
        private string _psnDv;

        /// <summary>
        /// the name of the NPC run directory (npc_dir#)
        /// </summary>
        private string _psnDirectory;

        /// <summary>
        /// Path given as -lst_file. The property holds it without surrounding quotes; quotes exist
        /// only inside the preview string.
        /// </summary>
        private string _psnLstFile;

        /// <summary>
        /// the preview of Npc runtime arguments
        /// </summary>
        private string _psnPreviewArguments;

        /// <summary>
        /// This is the number in percentages of the confidence level 
        /// for the Xth percentile being calculated. A common use of this parameter is togenerate 
        /// the 2.5% and 2.5% (95% confidence interval) of the VPC. 
        /// If only one value is supplied it is applied to each percentile, 
        /// otherwise a number corresponding to each percentil should be supplied. 
        /// Example: if the percentiles to be estimated are 2.5 50 and 97.5 
        /// but only estimates for the 95% confidence interval for the 2.5 and 97.5 is wanted, 
        /// the 2.5 percentile interval should be given as the 0 or missing value, thus -confidence_interval=0,95,0.
        /// </summary>
        private string _psnConfidenceInterval;

        /// <summary>
        /// msfo file path
        /// </summary>
        private string _psnMsfoFile;

        #endregion

        #region Constructor

        public NpcArgumentsViewModel()
        {
            // Only samples and confidence interval get defaults here. Seed, stratify_on, threads
            // and idv stay null, so they are left out of the first preview.
            _psnSamples = "1000";
            _psnConfidenceInterval = "95";

            // Sets the value of the 'DV' field.
            // Keywords: $INPUT ID=DV or ID DV=DV
            string searchWord = @"(?<=\$INPUT.+)(\w+(?==DV)|(?<=DV=)\w+)";
            // The whole model file is searched. For example, '$INPUT ID TIME CONC=DV' yields CONC
            // and '$INPUT ID TIME DV=OBS' yields OBS; with neither form the name falls back to DV.
            var inputRecord = Utilities.Helpers.FileHelper.ReadTextFile(Modules.SelectedFilePath);
            if (Utilities.Helpers.RegexHelper.IsMatch(inputRecord, searchWord))
            {
                _psnDv = Utilities.Helpers.RegexHelper.GetMatchValue(inputRecord, searchWord);
            }
            else
            {
                _psnDv = "DV";
            }

            // Sets the value of the PsnDirectory field.
            var workDir = Path.GetDirectoryName(Modules.SelectedFilePath);
            // The first run uses "npc_dir"; once it exists the next numbered name is taken, as
            // for VPC.
            if (!Utilities.Helpers.FileHelper.ExistsDirectory(workDir + "/npc_dir"))
            {
                _psnDirectory = "npc_dir";
            }
            else
            {
                // Takes the largest number found in any npc_dir* folder and adds one. With
                // npc_dir, npc_dir2 and npc_dir5 present, the plain npc_dir has no digits and is
                // skipped, max becomes 5, and the result is npc_dir6. With only npc_dir present,
                // the result is npc_dir1.
                var subDirs = Utilities.Helpers.FileHelper.GetSubDirectorys(workDir);
                var max = 0;

                foreach (var subDir in subDirs)
                {
                    if (subDir.Name.StartsWith("npc_dir"))
                    {
                        var pattern = @"\d+";
                        if (Utilities.Helpers.RegexHelper.IsMatch(subDir.Name, pattern))
                        {
                            // The pattern takes digits only, so a following dot or suffix is not
                            // part of the match.
                            var matchValue = Convert.ToInt32(Utilities.Helpers.RegexHelper.GetMatchValue(subDir.Name, pattern));
                            if (matchValue > max)
                            {
                                max = matchValue;
                            }
                        }
                    }
                }

                _psnDirectory = "npc_dir" + (max + 1);
            }

            // This runs after every backing field is set, because it reads them all. The fields
            // above are assigned directly: going through the setters would call
            // UpdatePsnPreviewArguments while the preview string is still null.
            InitPsnPreviewArguments();
            HyperlinkCommand = new RelayCommand(HyperlinkHandler);
        }

        #endregion

        #region Command

        public RelayCommand HyperlinkCommand { get; set; }

        public RelayCommand GeneratePlotCommand { get; set; }

        public RelayCommand<string> PsnAutoBinSelectedCommand { get; set; }

        #endregion

        #region Property

        /// <summary>
        /// Every option setter follows the same loop: store the value, notify, then rewrite its own
        /// -key=value in the preview. The preview setter then parses all options back, and that
        /// stops because unchanged values are ignored.
        /// </summary>
        public string PsnSamples
        {
            get { return _psnSamples; }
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

        public string PsnSeed
        {
            get { return _psnSeed; }
            set
            {
                if (_psnSeed != value)
                {
                    _psnSeed = value;
                    OnPropertyChanged("PsnSeed");
                    UpdatePsnPreviewArguments("seed", value);
                }
            }
        }

        public string PsnStratifyOn
        {
            get { return _psnStratifyOn; }
            set
            {
                if (_psnStratifyOn != value)
                {
                    _psnStratifyOn = value;
                    OnPropertyChanged("PsnStratifyOn");
                    UpdatePsnPreviewArguments("stratify_on", value);
                }
            }
        }

        public string PsnThreads
        {
            get { return _psnThreads; }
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

        public string PsnIdv
        {
            get { return _psnIdv; }
            set
            {
                if (_psnIdv != value)
                {
                    _psnIdv = value;

                    OnPropertyChanged("PsnIdv");
                    UpdatePsnPreviewArguments("idv", value);
                }
            }
        }

        public string PsnDv
        {
            get { return _psnDv; }
            set
            {
                if (_psnDv != value)
                {
                    _psnDv = value;
                    OnPropertyChanged("PsnDv");
                    UpdatePsnPreviewArguments("dv", value);
                }
            }
        }

        public string PsnDirectory
        {
            get { return _psnDirectory; }
            set
            {
                if (_psnDirectory != value)
                {
                    _psnDirectory = value;
                    OnPropertyChanged("PsnDirectory");

                    // Any value with a non-whitespace character goes through the normal update.
                    // Null, empty or blank input clears only the value. For example,
                    // '-directory=npc_dir2' becomes '-directory=' instead of the option being
                    // dropped.
                    if (Utilities.Helpers.RegexHelper.IsMatch(PsnDirectory, @"[^\s]+"))
                    {
                        UpdatePsnPreviewArguments("directory", value);
                    }
                    else
                    {
                        var match_p = @"(?<=-directory=)[^-\s]+(?=\s|$)";
                        if (Utilities.Helpers.RegexHelper.IsMatch(PsnPreviewArguments, match_p))
                        {
                            var match_v = Utilities.Helpers.RegexHelper.GetMatchValue(PsnPreviewArguments, match_p);
                            PsnPreviewArguments = PsnPreviewArguments.Replace("-directory" + "=" + match_v, "-directory=");
                        }
                    }
                }
            }
        }

        public string PsnLstFile
        {
            get { return _psnLstFile; }
            set
            {
                if (_psnLstFile != value)
                {
                    _psnLstFile = value;
                    OnPropertyChanged("PsnLstFile");

                    // File paths use their own updaters. They may contain spaces, hyphens or
                    // quotes, which the [^-\s]+ value pattern used for the other options would not
                    // accept.
                    UpdateLstPreviewArgument(value);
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

                    // Sets the value of each arguement.
                    UpdatePsnOriginalArguments(value);
                    UpdateLstOriginalArgument(value);
                    UpdateMsfoOriginalArgument(value);
                    // Other code reading Modules.PsnExecuteArguments sees the latest preview,
                    // whether it was edited through a field or typed in directly.
                    Modules.PsnExecuteArguments = PsnPreviewArguments;
                }
            }
        }

        public string PsnConfidenceInterval
        {
            get { return _psnConfidenceInterval; }
            set
            {
                if (_psnConfidenceInterval != value)
                {
                    _psnConfidenceInterval = value;
                    OnPropertyChanged("PsnConfidenceInterval");
                    UpdatePsnPreviewArguments("confidence_interval", value);
                }
            }
        }

        public string PsnMsfoFile
        {
            get { return _psnMsfoFile; }
            set
            {
                if (_psnMsfoFile != value)
                {
                    _psnMsfoFile = value;
                    OnPropertyChanged("PsnMsfoFile");
                    UpdateMsfoPreviewArgument(value);
                }
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Options are written in a fixed order, each with a leading space. Typical first output:
        /// 'npc run1.mod -samples=1000 -dv=DV -directory=npc_dir -confidence_interval=95'.
        /// </summary>
        private void InitPsnPreviewArguments()
        {
            StringBuilder extraArguments = new StringBuilder();
            if (!string.IsNullOrEmpty(PsnSamples))
            {
                extraArguments.Append(" -samples=");
                extraArguments.Append(PsnSamples);
            }
            if (!string.IsNullOrEmpty(PsnSeed))
            {
                extraArguments.Append(" -seed=");
                extraArguments.Append(PsnSeed);
            }
            if (!string.IsNullOrEmpty(PsnStratifyOn))
            {
                extraArguments.Append(" -stratify_on=");
                extraArguments.Append(PsnStratifyOn);
            }
            if (!string.IsNullOrEmpty(PsnThreads))
            {
                extraArguments.Append(" -threads=");
                extraArguments.Append(PsnThreads);
            }
            if (!string.IsNullOrEmpty(PsnIdv))
            {
                extraArguments.Append(" -idv=");
                extraArguments.Append(PsnIdv);
                // Modules.CommonTime and Modules.CommonDv are written only here, during
                // construction, not when PsnIdv or PsnDv change later.
                Modules.CommonTime = PsnIdv;
            }
            if (!string.IsNullOrEmpty(PsnDv))
            {
                extraArguments.Append(" -dv=");
                extraArguments.Append(PsnDv);

                Modules.CommonDv = PsnDv;
            }
            if (!string.IsNullOrEmpty(PsnDirectory))
            {
                extraArguments.Append(" -directory=");
                extraArguments.Append(PsnDirectory);
            }
            if (!string.IsNullOrEmpty(PsnLstFile))
            {
                extraArguments.Append(" -lst_file=");
                if (PsnLstFile.Contains("\\"))
                {
                    extraArguments.Append("\"" + PsnLstFile + "\"");
                }
            }
            if (!string.IsNullOrEmpty(PsnConfidenceInterval))
            {
                extraArguments.Append(" -confidence_interval=");
                extraArguments.Append(PsnConfidenceInterval);
            }
            if (!string.IsNullOrEmpty(PsnMsfoFile))
            {
                extraArguments.Append(" -msfo_file=");
                if (PsnMsfoFile.Contains("\\"))
                {
                    extraArguments.Append("\"" + PsnMsfoFile + "\"");
                }
            }

            // Only the file name of the model goes into the command; any folder part is dropped by
            // Path.GetFileName.
            var modFileName = Path.GetFileName(Modules.SelectedFileName);

            PsnPreviewArguments = "npc " + modFileName + extraArguments.ToString();
        }

        /// <summary>
        /// Edits a single option in the preview in place. If the option is present with a value,
        /// that value is replaced, or removed when the new value is empty. If it is present without
        /// a value, the new value is filled in. If it is absent, it is added before any file
        /// options, or else appended; an empty value for an absent option changes nothing.
        /// </summary>
        private void UpdatePsnPreviewArguments(string key, string value)
        {
            string match_op = " -" + key + "=";

            // The value must contain no '-' or whitespace and must end at whitespace or the end of
            // the string. For example, '-seed=44213 -threads=4' gives 44213 for seed.
            string match_arg_p = @"(?<=-" + key + @"=)[^-\s]+(?=\s|$)";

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
                        // Replacing with null deletes every occurrence of ' -key=old', taking the
                        // option out of the preview entirely.
                        PsnPreviewArguments = PsnPreviewArguments.Replace(match_op + match_v, null);
                    }
                }
                else
                {
                    // Covers an option left with no value, such as the '-directory=' left by
                    // PsnDirectory. Setting npc_dir3 then gives '-directory=npc_dir3'.
                    PsnPreviewArguments = PsnPreviewArguments.Replace(match_op, match_op + value);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Places the 'lst_file' and 'msfo_file' arguments at the end.
                    if (PsnPreviewArguments.Contains("-lst_file="))
                    {
                        var match_p = "-lst_file=";
                        int lstIndex = PsnPreviewArguments.IndexOf(match_p);
                        // IndexOf points at the '-' of the file option, so index - 1 is the space
                        // before it. For example, 'npc r.mod -samples=1000 -lst_file="x.lst"' with
                        // seed 7 becomes 'npc r.mod -samples=1000 -seed=7 -lst_file="x.lst"'.
                        PsnPreviewArguments = PsnPreviewArguments.Insert(lstIndex - 1, match_op + value);
                    }
                    else if (PsnPreviewArguments.Contains("-msfo_file="))
                    {
                        var match_p = "-msfo_file=";
                        int msfoIndex = PsnPreviewArguments.IndexOf(match_p);
                        PsnPreviewArguments = PsnPreviewArguments.Insert(msfoIndex - 1, match_op + value);
                    }
                    else
                    {
                        PsnPreviewArguments = PsnPreviewArguments + match_op + value;
                    }
                }
            }
        }

        /// <summary>
        /// Same add/replace/remove steps as UpdatePsnPreviewArguments, but the value may be quoted,
        /// and a new option is always appended at the end, in quotes.
        /// </summary>
        private void UpdateLstPreviewArgument(string value)
        {
            string match_op = " -lst_file=";
            // The value is either a quoted path or a run of characters up to the next whitespace,
            // so options that follow it are not included.
            string match_arg_p = @"(?<=-lst_file=)(""[^""]*""|[^\s""]+)";

            if (Utilities.Helpers.RegexHelper.IsMatch(PsnPreviewArguments, match_arg_p))
            {
                var match_v = Utilities.Helpers.RegexHelper.GetMatchValue(PsnPreviewArguments, match_arg_p);

                if (!string.IsNullOrEmpty(value))
                {
                    // A quoted old value is replaced by a quoted new one and a bare old value by a
                    // bare one, so the quoting style already in the preview is kept.
                    if (match_v.StartsWith(@"""") && match_v.EndsWith(@""""))
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(match_op + match_v, match_op + "\"" + value + "\"");
                    }
                    else
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(match_op + match_v, match_op + value);
                    }
                }
                else
                {
                    PsnPreviewArguments = PsnPreviewArguments.Replace(match_op + match_v, null);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    PsnPreviewArguments = PsnPreviewArguments + " -lst_file=\"" + value + "\"";
                }
            }
        }

        private void UpdateMsfoPreviewArgument(string value)
        {
            string match_op = " -msfo_file=";
            // The value runs from after '-msfo_file=' up to a '?' or the end of the string.
            // Anything placed after the msfo value is therefore counted as part of it.
            string match_arg_p = @"(?<=-msfo_file=)[^?]+";

            if (Utilities.Helpers.RegexHelper.IsMatch(PsnPreviewArguments, match_arg_p))
            {
                var match_v = Utilities.Helpers.RegexHelper.GetMatchValue(PsnPreviewArguments, match_arg_p);

                if (!string.IsNullOrEmpty(value))
                {
                    // Quoting follows the old value, as for -lst_file.
                    if (match_v.StartsWith(@"""") && match_v.EndsWith(@""""))
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(match_op + match_v, match_op + "\"" + value + "\"");
                    }
                    else
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(match_op + match_v, match_op + value);
                    }
                }
                else
                {
                    PsnPreviewArguments = PsnPreviewArguments.Replace(match_op + match_v, null);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    PsnPreviewArguments = PsnPreviewArguments + " -msfo_file=\"" + value + "\"";
                }
            }
        }

        /// <summary>
        /// Parses each simple option back out of the preview; an option missing from the string
        /// sets its property to null. The samples check reads the property, while the others read
        /// str, but both hold the same text when this is called from the preview setter.
        /// </summary>
        private void UpdatePsnOriginalArguments(string str)
        {
            if (Utilities.Helpers.RegexHelper.IsMatch(PsnPreviewArguments, @"(?<=-samples=)[^-\s]+(?=\s|$)"))
            {
                PsnSamples = Utilities.Helpers.RegexHelper.GetMatchValue(PsnPreviewArguments, @"(?<=-samples=)[^-\s]+(?=\s|$)");
            }
            else
            {
                // If the option is already gone, setting null leaves the preview untouched,
                // because UpdatePsnPreviewArguments does nothing for an absent option with an
                // empty value.
                PsnSamples = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-seed=)[^-\s]+(?=\s|$)"))
            {
                PsnSeed = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-seed=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnSeed = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-stratify_on=)[^-\s]+(?=\s|$)"))
            {
                PsnStratifyOn = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-stratify_on=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnStratifyOn = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-threads=)[^-\s]+(?=\s|$)"))
            {
                PsnThreads = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-threads=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnThreads = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-idv=)[^-\s]+(?=\s|$)"))
            {
                PsnIdv = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-idv=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnIdv = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-dv=)[^-\s]+(?=\s|$)"))
            {
                PsnDv = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-dv=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnDv = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-directory=)[^-\s]+(?=\s|$)"))
            {
                // A bare '-directory=' does not match, so PsnDirectory becomes null. Its setter's
                // blank branch then finds no value to strip, and the preview stays as it is.
                PsnDirectory = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-directory=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnDirectory = null;
            }
            if (Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-confidence_interval=)[^-\s]+(?=\s|$)"))
            {
                PsnConfidenceInterval = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-confidence_interval=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnConfidenceInterval = null;
            }
        }

        /// <summary>
        /// Surrounding quotes are trimmed so the property holds the plain path. When the option is
        /// missing, PsnLstFile keeps its last value instead of becoming null.
        /// </summary>
        private void UpdateLstOriginalArgument(string str)
        {
            var match_op = "-lst_file=";

            if (str.Contains(match_op) && Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-lst_file=)(""[^""]*""|[^\s""]+)"))
            {
                var str_val = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-lst_file=)(""[^""]*""|[^\s""]+)");
                str_val = str_val.TrimStart(new char[] { '"' });
                str_val = str_val.TrimEnd(new char[] { '"' });
                PsnLstFile = str_val;
            }
        }

        private void UpdateMsfoOriginalArgument(string str)
        {
            var match_op = "-msfo_file=";

            // Same as for -lst_file: quotes are trimmed, and a missing option leaves PsnMsfoFile
            // unchanged.
            if (str.Contains(match_op) && Utilities.Helpers.RegexHelper.IsMatch(str, @"(?<=-msfo_file=)[^?]+"))
            {
                var str_val = Utilities.Helpers.RegexHelper.GetMatchValue(str, @"(?<=-msfo_file=)[^?]+");
                str_val = str_val.TrimStart(new char[] { '"' });
                str_val = str_val.TrimEnd(new char[] { '"' });
                PsnMsfoFile = str_val;
            }
        }

        /// <summary>
        /// Opens a fixed external user-guide document through ProcessHelper.
        /// </summary>
        private void HyperlinkHandler()
        {
            Utilities.Helpers.ProcessHelper.Start("https://github.com/UUPharmacometrics/PsN/releases/download/4.8.1/vpc_npc_userguide.pdf");
        }

        #endregion
    }
}
