/*
 * Keeps the fields of a "cdd" command and a one-line preview of that command in step, and
 * publishes the preview to Modules.PsnExecuteArguments. A field change rewrites its " -key=value"
 * pair in the preview. A preview change reads the values back out into the fields. The inequality
 * guards in the setters end this round trip, because the value read back equals the one just
 * stored.
 */
using System;
using System.IO;
using System.Text;
using DravoLio.Utilities.Helpers;

namespace DravoLio.ViewModels
{
    public class CddArgumentsViewModel : ViewModelBase
    {
        #region Members
        private string _psnCaseColumn;
        private bool _psnXv;
        private string _psnPreviewArguments;
        #endregion

        #region Properties

        public CddArgumentsViewModel()
        {
            InitPsnPreviewArguments();
        }
        public string PsnCaseColumn
        {
            get
            {
                return _psnCaseColumn;
            }
            set
            {
                if (_psnCaseColumn != value)
                {
                    _psnCaseColumn = value;
                    OnPropertyChanged("PsnCaseColumn");
                    // Example: setting "ID" on "cdd data.csv -no-xv" appends " -case_column=ID".
                    // The preview setter then reads "ID" back, which matches the stored value, so
                    // nothing further runs.
                    UpdatePsnPreviewArguments("case_column", value);
                }
            }
        }

        public bool PsnXv
        {
            get
            {
                return _psnXv;
            }
            set
            {
                if (_psnXv != value)
                {
                    _psnXv = value;
                    // Only raises a notification; the " -xv" or " -no-xv" flag in the preview is
                    // written once, by InitPsnPreviewArguments.
                    OnPropertyChanged("PsnXv");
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
                    // Text typed straight into the preview reaches PsnCaseColumn here, before the
                    // text is published.
                    UpdatePsnOriginalArguments(this._psnPreviewArguments);
                    Modules.PsnExecuteArguments = this.PsnPreviewArguments;
                }
            }
        }
        #endregion

        #region Private

        /// <summary>
        /// 根据PsnPreviewArguments更新原始值
        /// </summary>
        /// <param name="str"></param>
        private void UpdatePsnOriginalArguments(string str)
        {
            // A value is read only as a run of characters other than hyphen and whitespace that is
            // followed by whitespace or the end; otherwise the field is reset to null.
            if (RegexHelper.IsMatch(str, "(?<=-case_column=)[^-\\s]+(?=\\s|$)"))
            {
                this.PsnCaseColumn = RegexHelper.GetMatchValue(str, "(?<=-case_column=)[^-\\s]+(?=\\s|$)");
            }
            else
            {
                this.PsnCaseColumn = null;
            }
        }


        /// <summary>
        /// 初始化命令行预览
        /// </summary>
        private void InitPsnPreviewArguments()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(PsnCaseColumn))
            {
                sb.Append(" -case_column=");
                sb.Append(PsnCaseColumn);
            }
            if (this.PsnXv)
            {
                sb.Append(" -xv");
            }
            else
            {
                sb.Append(" -no-xv");
            }
            string fileName = Path.GetFileName(Modules.SelectedFileName);
            this.PsnPreviewArguments = "cdd " + fileName + sb.ToString();
        }

        private void UpdatePsnPreviewArguments(string key, string value)
        {
            string keyWord = " -" + key + "=";
            string pattern = "(?<=-" + key + "=)[^-\\s]+(?=\\s|$)";
            // Also reached when the text after the key is not a readable value, e.g. a trailing "
            // -case_column=". In that case the new value is inserted right after the key.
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
                        // Replacing with null deletes the pair, so "cdd data.csv -no-xv
                        // -case_column=ID" becomes "cdd data.csv -no-xv".
                        PsnPreviewArguments = PsnPreviewArguments.Replace(keyWord + originalValue, null);
                    }
                }
                else
                {
                    PsnPreviewArguments = PsnPreviewArguments.Replace(keyWord, keyWord + value);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // An absent key with an empty value leaves the preview unchanged.
                    PsnPreviewArguments = PsnPreviewArguments + keyWord + value;
                }
            }
        }
        #endregion
    }
}
