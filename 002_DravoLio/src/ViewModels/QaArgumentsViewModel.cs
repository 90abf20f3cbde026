/*
 * Keeps a set of option values for a qa command line in step with a preview string of that
 * command. Each option setter rewrites its own "-key=value" entry in the preview through
 * UpdatePsnPreviewArguments, and each new preview is copied to Modules.PsnExecuteArguments. The
 * preview setter in turn reads the categorical covariates value back out of the string, so editing
 * the preview text updates that one property. The constructor seeds dvid and builds the first
 * preview from the selected file name, and most option setters also refresh Modules.OKIsEnabled.
 */
using DravoLio.Utilities.Helpers;
using System;
using System.Linq;
using System.Text;
using System.IO;

namespace DravoLio.ViewModels
{
    public class QaArgumentsViewModel : ViewModelBase
    {
        #region Psn_private fields
        /// <summary>
        /// Backing fields start null apart from _psnDvid. Null and empty are treated alike, both
        /// when the preview is built and when OK is enabled.
        /// </summary>
        private string _psnCategoricalCovariates;
        private string _psnContinuousCovariates;
        private string _psnAddEtas;
        private string _psnDvid;
        private string _psnIov;
        private string _psnResmodIdv;
        private string _psnSkip;
        private string _psnOnly;
        private string _psnPreviewArguments;
        #endregion

        #region Psn_constructors
        public QaArgumentsViewModel()
        {
            // The field is written directly, so no setter update runs here. This lets
            // InitPsnPreviewArguments build the first preview with dvid already in it, such as "qa
            // run1.mod -dvid=DVID".
            _psnDvid = "DVID";

            InitPsnPreviewArguments();
        }

        #endregion

        #region Psn_public properties
        public string PsnCategoricalCovariates
        {
            get { return _psnCategoricalCovariates; }
            set
            {
                // The equality check also ends the loop back from the preview setter. When
                // UpdatePsnOriginalArguments writes back the value just set, nothing changes and
                // no second update runs.
                if (_psnCategoricalCovariates != value)
                {
                    _psnCategoricalCovariates = value;
                    OnPropertyChanged("PsnCategoricalCovariates");
                    UpdatePsnPreviewArguments("categorical_covariates", value);
                    UpdateOkIsEnabled();
                }
            }
        }

        public string PsnContinuousCovariates
        {
            get { return _psnContinuousCovariates; }
            set
            {
                if (_psnContinuousCovariates != value)
                {
                    _psnContinuousCovariates = value;
                    OnPropertyChanged("PsnContinuousCovariates");
                    UpdatePsnPreviewArguments("continuous_covariates", value);
                    UpdateOkIsEnabled();
                }
            }
        }

        public string PsnAddEtas
        {
            get { return _psnAddEtas; }
            set
            {
                if (_psnAddEtas != value)
                {
                    _psnAddEtas = value;
                    OnPropertyChanged("PsnAddEtas");
                    UpdatePsnPreviewArguments("add_etas", value);
                    UpdateOkIsEnabled();
                }
            }
        }

        public string PsnDvid
        {
            get { return _psnDvid; }
            set
            {
                if (_psnDvid != value)
                {
                    _psnDvid = value;
                    OnPropertyChanged("PsnDvid");
                    UpdatePsnPreviewArguments("dvid", value);
                    UpdateOkIsEnabled();
                }
            }
        }

        public string PsnIov
        {
            get { return _psnIov; }
            set
            {
                if (_psnIov != value)
                {
                    _psnIov = value;
                    OnPropertyChanged("PsnIov");
                    UpdatePsnPreviewArguments("iov", value);
                    UpdateOkIsEnabled();
                }
            }
        }

        public string PsnResmodIdv
        {
            get { return _psnResmodIdv; }
            set
            {
                if (_psnResmodIdv != value)
                {
                    _psnResmodIdv = value;
                    OnPropertyChanged("PsnResmodIdv");
                    UpdatePsnPreviewArguments("resmod_idv", value);
                    UpdateOkIsEnabled();
                }
            }
        }

        /// <summary>
        /// Unlike the six options above, skip and only do not refresh Modules.OKIsEnabled.
        /// </summary>
        public string PsnSkip
        {
            get { return _psnSkip; }
            set
            {
                if (_psnSkip != value)
                {
                    _psnSkip = value;
                    OnPropertyChanged("PsnSkip");
                    UpdatePsnPreviewArguments("skip", value);
                }
            }
        }

        public string PsnOnly
        {
            get { return _psnOnly; }
            set
            {
                if (_psnOnly != value)
                {
                    _psnOnly = value;
                    OnPropertyChanged("PsnOnly");
                    UpdatePsnPreviewArguments("only", value);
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
                    // The parse back runs before the execute arguments are set. It may itself
                    // rewrite the preview through the categorical covariates setter, so the next
                    // step reads the property again rather than value.
                    UpdatePsnOriginalArguments(value);
                    Modules.PsnExecuteArguments = PsnPreviewArguments;
                }
            }
        }

        #endregion

        #region Psn_private methods
        /// <summary>
        /// Only the categorical covariates option is parsed back from the preview. The other
        /// properties keep their values when the preview text is edited.
        /// </summary>
        private void UpdatePsnOriginalArguments(string str)
        {
            // The lookbehind matches the text after "-categorical_covariates=". The value runs to
            // the next blank, so "-categorical_covariates=AGE,WT" gives "AGE,WT".
            if (RegexHelper.IsMatch(str, @"(?<=-categorical_covariates=)\S+"))
            {
                PsnCategoricalCovariates = RegexHelper.GetMatchValue(str, @"(?<=-categorical_covariates=)\S+");
            }
            else
            {
                // With no such option, or "-categorical_covariates=" with nothing after it, the
                // property is cleared. That in turn runs its own preview update.
                PsnCategoricalCovariates = null;
            }
        }

        /// <summary>
        /// Builds the preview from scratch in a fixed order, adding " -key=value" only for options
        /// with a non-empty value.
        /// </summary>
        private void InitPsnPreviewArguments()
        {
            var stringBuilder = new StringBuilder();

            if (!string.IsNullOrEmpty(PsnCategoricalCovariates))
            {
                stringBuilder.Append(" -categorical_covariates=");
                stringBuilder.Append(PsnCategoricalCovariates);
            }

            if (!string.IsNullOrEmpty(PsnContinuousCovariates))
            {
                stringBuilder.Append(" -continuous_covariates=");
                stringBuilder.Append(PsnContinuousCovariates);
            }

            if (!string.IsNullOrEmpty(PsnAddEtas))
            {
                stringBuilder.Append(" -add_etas=");
                stringBuilder.Append(PsnAddEtas);
            }

            if (!string.IsNullOrEmpty(PsnDvid))
            {
                stringBuilder.Append(" -dvid=");
                stringBuilder.Append(PsnDvid);
            }

            if (!string.IsNullOrEmpty(PsnIov))
            {
                stringBuilder.Append(" -iov=");
                stringBuilder.Append(PsnIov);
            }

            if (!string.IsNullOrEmpty(PsnResmodIdv))
            {
                stringBuilder.Append(" -resmod_idv=");
                stringBuilder.Append(PsnResmodIdv);
            }
            if (!string.IsNullOrEmpty(PsnSkip))
            {
                stringBuilder.Append(" -skip=");
                stringBuilder.Append(PsnSkip);
            }
            if (!string.IsNullOrEmpty(PsnOnly))
            {
                stringBuilder.Append(" -only=");
                stringBuilder.Append(PsnOnly);
            }
            // Path.GetFileName keeps just the name, so "C:\runs\run1.mod" becomes "run1.mod" in
            // the preview.
            var fileName = Path.GetFileName(Modules.SelectedFileName);
            PsnPreviewArguments = "qa " + fileName + stringBuilder.ToString();
        }

        /// <summary>
        /// Edits one option in place instead of rebuilding, so text typed into the preview
        /// elsewhere is kept. With preview "qa run1.mod -dvid=DVID", key "iov" and value "OCC" are
        /// missing and get appended, giving "qa run1.mod -dvid=DVID -iov=OCC". Then key "dvid" with
        /// "" removes " -dvid=DVID", giving "qa run1.mod -iov=OCC".
        /// </summary>
        private void UpdatePsnPreviewArguments(string key, string value)
        {
            var optionStr = " -" + key + "=";
            // The lookbehind takes the run of non-blank text after "-key=", so "-iov=OCC -skip=x"
            // yields "OCC" for key "iov".
            var str = "(?<=-" + key + "=)\\S+";

            if (PsnPreviewArguments.Contains(optionStr))
            {
                if (RegexHelper.IsMatch(PsnPreviewArguments, str))
                {
                    string matchValue = RegexHelper.GetMatchValue(PsnPreviewArguments, str);
                    if (!String.IsNullOrEmpty(value))
                    {
                        // String.Replace changes every copy of " -key=old" in the preview, not
                        // just the first.
                        PsnPreviewArguments = PsnPreviewArguments.Replace(optionStr + matchValue, optionStr + value);
                    }
                    else
                    {
                        // A null replacement removes the whole option, leading blank included.
                        PsnPreviewArguments = PsnPreviewArguments.Replace(optionStr + matchValue, null);
                    }
                }
                else
                {
                    // The option is present but has no value yet, so the new value is written
                    // right after its "=". An empty value leaves the text unchanged.
                    PsnPreviewArguments = PsnPreviewArguments.Replace(optionStr, optionStr + value);
                }
            }
            else
            {
                // An absent option with no value adds nothing to the preview.
                if (!String.IsNullOrEmpty(value))
                {
                    PsnPreviewArguments = PsnPreviewArguments + optionStr + value;
                }
            }
        }

        private void UpdateOkIsEnabled()
        {
            // OK is enabled when at least one of these six options is null or empty. It is
            // disabled only when all six hold a value; skip and only are not checked.
            if (string.IsNullOrEmpty(PsnCategoricalCovariates) || string.IsNullOrEmpty(PsnContinuousCovariates) || string.IsNullOrEmpty(PsnAddEtas) || string.IsNullOrEmpty(PsnDvid) || string.IsNullOrEmpty(PsnIov) || string.IsNullOrEmpty(PsnResmodIdv))
            {
                Modules.OKIsEnabled = true;
            }
            else
            {
                Modules.OKIsEnabled = false;
            }
        }
        #endregion
    }
}
