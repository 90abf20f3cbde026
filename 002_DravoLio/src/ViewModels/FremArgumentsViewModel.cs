/*
 * Keeps three frem options (covariates, categorical, skip_omegas) and a preview command line in
 * sync in both directions. Setting an option rewrites its -key=value token in the preview. Setting
 * the preview parses all three tokens back into the options and copies the text to
 * Modules.PsnExecuteArguments. The equality checks in every setter stop this loop once both sides
 * agree. Modules.OKIsEnabled is turned on only when covariates and categorical are both non-empty.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using DravoLio.Utilities.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace DravoLio.ViewModels
{
    public class FremArgumentsViewModel : ViewModelBase
    {
        /// <summary>
        /// The option fields are still null here, so the first preview is just "frem " plus the
        /// selected file's short name, e.g. "frem run1.mod".
        /// </summary>
        public FremArgumentsViewModel()
        {
            InitPsnPreviewArguments();
        }

        private string _psnCovariates;
        public string PsnCovariates
        {
            get { return _psnCovariates; }
            set
            {
                if (_psnCovariates != value)
                {
                    // The field is stored before the preview is updated. The parse triggered by
                    // the preview setter then sees an equal value, and the recursion stops.
                    _psnCovariates = value;
                    OnPropertyChanged("PsnCovariates");
                    UpdatePsnPreviewArguments("covariates", value);
                    UpdateOkIsEnabled();
                }
            }
        }

        private string _psnCategorical;
        public string PsnCategorical
        {
            get { return _psnCategorical; }
            set
            {
                if (_psnCategorical != value)
                {
                    _psnCategorical = value;
                    OnPropertyChanged("PsnCategorical");
                    UpdatePsnPreviewArguments("categorical", value);
                    UpdateOkIsEnabled();
                }
            }
        }

        private string _psnSkipOmegas;
        public string PsnSkipOmegas
        {
            get { return _psnSkipOmegas; }
            set
            {
                if (_psnSkipOmegas != value)
                {
                    _psnSkipOmegas = value;
                    OnPropertyChanged("PsnSkipOmegas");
                    // Unlike the other two options, this one does not change the OK flag.
                    UpdatePsnPreviewArguments("skip_omegas", value);
                }
            }
        }

        private string _psnPreviewArguments;
        public string PsnPreviewArguments
        {
            get { return _psnPreviewArguments; }
            set
            {
                if (_psnPreviewArguments != value)
                {
                    _psnPreviewArguments = value;
                    OnPropertyChanged("PsnPreviewArguments");
                    // Parsing sets each option again, and an option whose token is absent becomes
                    // null.
                    UpdatePsnOriginalArguments(value);
                    Modules.PsnExecuteArguments = PsnPreviewArguments;
                }
            }
        }

        private void InitPsnPreviewArguments()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(PsnCovariates))
            {
                sb.Append(" -covariates=");
                sb.Append(PsnCovariates);
            }
            if (!string.IsNullOrEmpty(PsnCategorical))
            {
                sb.Append(" -categorical=");
                sb.Append(PsnCategorical);
            }
            if (!string.IsNullOrEmpty(PsnSkipOmegas))
            {
                sb.Append(" -skip_omegas=");
                sb.Append(PsnSkipOmegas);
            }
            string shortName = Path.GetFileName(Modules.SelectedFileName);
            PsnPreviewArguments = "frem " + shortName + sb.ToString();
        }

        /// <summary>
        /// Rewrites one -key=value token. A value is a run of characters with no '-' or whitespace
        /// that ends at whitespace or the end of the text. For example, "frem a.mod
        /// -covariates=AGE" with value "WT" becomes "frem a.mod -covariates=WT". With an empty
        /// value the token is removed, and with the key absent, " -covariates=WT" is appended.
        /// </summary>
        private void UpdatePsnPreviewArguments(string key, string value)
        {
            string append = " -" + key + "=";
            string pattern = "(?<=-" + key + "=)[^-\\s]+(?=\\s|$)";
            if (PsnPreviewArguments.Contains(append))
            {
                if (RegexHelper.IsMatch(PsnPreviewArguments, pattern))
                {
                    string originalValue = RegexHelper.GetMatchValue(PsnPreviewArguments, pattern);
                    if (!string.IsNullOrEmpty(value))
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(append + originalValue, append + value);
                    }
                    else
                    {
                        // Replacing with null deletes every occurrence of the key together with
                        // its old value.
                        PsnPreviewArguments = PsnPreviewArguments.Replace(append + originalValue, null);
                    }
                }
                else
                {
                    // The key is present but has no matching value after it, so the new value is
                    // inserted right after the key.
                    PsnPreviewArguments = PsnPreviewArguments.Replace(append, append + value);
                }
            }
            else
            {
                // An empty value for an absent key leaves the preview unchanged.
                if (!string.IsNullOrEmpty(value))
                {
                    PsnPreviewArguments = PsnPreviewArguments + append + value;
                }
            }
        }

        /// <summary>
        /// Each pattern takes the first value that follows its key. Assigning a different value
        /// re-enters that option's setter, which updates the preview and the OK flag.
        /// </summary>
        private void UpdatePsnOriginalArguments(string str)
        {
            if (RegexHelper.IsMatch(str, "(?<=-covariates=)[^-\\s]+(?=\\s|$)"))
            {
                PsnCovariates = RegexHelper.GetMatchValue(str, "(?<=-covariates=)[^-\\s]+(?=\\s|$)");
            }
            else
            {
                PsnCovariates = null;
            }

            if (RegexHelper.IsMatch(str, "(?<=-categorical=)[^-\\s]+(?=\\s|$)"))
            {
                PsnCategorical = RegexHelper.GetMatchValue(str, "(?<=-categorical=)[^-\\s]+(?=\\s|$)");
            }
            else
            {
                PsnCategorical = null;
            }

            if (RegexHelper.IsMatch(str, "(?<=-skip_omegas=)[^-\\s]+(?=\\s|$)"))
            {
                PsnSkipOmegas = RegexHelper.GetMatchValue(str, "(?<=-skip_omegas=)[^-\\s]+(?=\\s|$)");
            }
            else
            {
                PsnSkipOmegas = null;
            }
        }

        private void UpdateOkIsEnabled()
        {
            // Both covariates and categorical must be non-empty; skip_omegas is optional.
            if (string.IsNullOrEmpty(PsnCovariates) || string.IsNullOrEmpty(PsnCategorical))
            {
                Modules.OKIsEnabled = false;
            }
            else
            {
                Modules.OKIsEnabled = true;
            }
        }
    }
}
