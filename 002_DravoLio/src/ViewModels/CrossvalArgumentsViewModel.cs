/*
 * Keeps the groups and stratify_on fields of a "crossval" command and a one-line preview of the
 * command in step, and publishes the preview to Modules.PsnExecuteArguments. A field change
 * rewrites its " -key=value" pair inside the preview. Setting the preview reads both values back
 * into the fields. The setters' inequality guards stop this back-and-forth once the value read
 * back equals the stored one.
 */
using System;
using System.IO;
using System.Text;
using DravoLio.Utilities.Helpers;

namespace DravoLio.ViewModels
{
    public class CrossvalArgumentsViewModel : ViewModelBase
    {
        #region Members
        private string _psnGroups;
        private string _psnStratifyOn;
        private string _psnPreviewArguments;
        #endregion

        #region Properties
        /// <summary>
        /// default value of PsnGroups is 5
        /// </summary>
        public CrossvalArgumentsViewModel()
        {
            // Set on the field rather than the property, so no preview update runs before a
            // preview exists. InitPsnPreviewArguments then writes e.g. "crossval data.csv
            // -groups=5".
            _psnGroups = "5";
            InitPsnPreviewArguments();
        }
        public string PsnGroups
        {
            get
            {
                return _psnGroups;
            }
            set
            {
                if (_psnGroups != value)
                {
                    _psnGroups = value;
                    OnPropertyChanged("PsnGroups");
                    // Example: changing "5" to "10" turns "crossval data.csv -groups=5" into
                    // "crossval data.csv -groups=10".
                    UpdatePsnPreviewArguments("groups", value);
                }
            }
        }

        public string PsnStratifyOn
        {
            get
            {
                return _psnStratifyOn;
            }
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

        public string PsnPreviewArguments
        {
            get
            {
                return _psnPreviewArguments;
            }
            set
            {
                if (_psnPreviewArguments != value)
                {
                    _psnPreviewArguments = value;
                    OnPropertyChanged("PsnPreviewArguments");
                    // Runs before publishing, so text typed into the preview reaches PsnGroups and
                    // PsnStratifyOn first.
                    UpdatePsnOriginalArguments(_psnPreviewArguments);
                    Modules.PsnExecuteArguments = this.PsnPreviewArguments;
                }
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// 初始化命令行预览
        /// </summary>
        private void InitPsnPreviewArguments()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(PsnGroups))
            {
                sb.Append(" -groups=");
                sb.Append(PsnGroups);
            }

            if (!string.IsNullOrEmpty(PsnStratifyOn))
            {
                sb.Append(" -stratify_on=");
                sb.Append(PsnStratifyOn);
            }
            string fileName = Path.GetFileName(Modules.SelectedFileName);
            this.PsnPreviewArguments = "crossval " + fileName + sb.ToString();
        }

        private void UpdatePsnPreviewArguments(string key, string value)
        {
            string keyWord = " -" + key + "=";
            // Takes the shortest run of non-hyphen characters that ends at a word boundary, i.e.
            // the value up to the first boundary after its first character: "10" in "-groups=10",
            // "SEX" in "-stratify_on=SEX".
            string pattern = "(?<=-" + key + "=)[^-]+?\\b";
            if (PsnPreviewArguments.Contains(keyWord))
            {
                if (RegexHelper.IsMatch(PsnPreviewArguments, pattern))
                {
                    string originalValue = RegexHelper.GetMatchValue(PsnPreviewArguments, pattern);
                    if (!string.IsNullOrEmpty(value))
                    {

                        PsnPreviewArguments = PsnPreviewArguments.Replace(keyWord + originalValue, keyWord + value);
                    }
                    else
                    {
                        // Clearing a field deletes its pair, e.g. an empty PsnGroups turns
                        // "crossval data.csv -groups=5" into "crossval data.csv".
                        PsnPreviewArguments = PsnPreviewArguments.Replace(keyWord + originalValue, null);
                    }
                }
                else
                {
                    // The key is present but nothing readable follows it, e.g. a trailing "
                    // -groups=". The value is inserted directly after the key.
                    PsnPreviewArguments = PsnPreviewArguments.Replace(keyWord, keyWord + value);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // A new pair goes at the end, so setting "SEX" gives "crossval data.csv
                    // -groups=5 -stratify_on=SEX".
                    PsnPreviewArguments = PsnPreviewArguments + keyWord + value;
                }
            }
        }

        /// <summary>
        /// 根据PsnPreviewArguments更新原始值
        /// </summary>
        /// <param name="str"></param>
        private void UpdatePsnOriginalArguments(string str)
        {
            // Reads groups before stratify_on. Each assignment can re-enter
            // UpdatePsnPreviewArguments through the property setter.
            if (RegexHelper.IsMatch(str, "(?<=-groups=)[^-]+?\\b"))
            {
                this.PsnGroups = RegexHelper.GetMatchValue(str, "(?<=-groups=)[^-]+?\\b");
            }
            else
            {
                // Deleting "-groups=5" from the preview text sets PsnGroups to null; the default
                // of "5" is not put back.
                this.PsnGroups = null;
            }

            if (RegexHelper.IsMatch(str, "(?<=-stratify_on=)[^-]+?\\b"))
            {
                this.PsnStratifyOn = RegexHelper.GetMatchValue(str, "(?<=-stratify_on=)[^-]+?\\b");
            }
            else
            {
                this.PsnStratifyOn = null;
            }
        }
        #endregion
    }
}
