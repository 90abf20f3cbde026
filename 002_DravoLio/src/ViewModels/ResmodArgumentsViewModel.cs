/*
 * Keeps the dv, dvid and idv fields of a "resmod" command and a one-line preview of the command in
 * step, and publishes the preview to Modules.PsnExecuteArguments. The constructor seeds the three
 * defaults and builds the preview from them. A field change then rewrites its " -key=value" pair
 * in the preview, and a preview change reads all three values back into the fields. The setters'
 * inequality guards end the round trip once the re-read value matches the stored one.
 */
using System;
using System.IO;
using System.Text;
using DravoLio.Utilities.Helpers;

namespace DravoLio.ViewModels
{
    public class ResmodArgumentsViewModel : ViewModelBase
    {
        #region Members
        private string _psnDv;
        private string _psnDvid;
        private string _psnIdv;
        private string _psnPreviewArguments;
        #endregion

        #region Properties
        /// <summary>
        /// default value of PsnDv is CWRES
        /// default value of PsnDvid is DVID
        /// default value of PsnIdv is TIME
        /// </summary>
        public ResmodArgumentsViewModel()
        {
            _psnDv = "CWRES";
            _psnDvid = "DVID";
            _psnIdv = "TIME";
            // The defaults are written to the fields, so only this call updates the preview,
            // giving e.g. "resmod data.csv -dv=CWRES -dvid=DVID -idv=TIME".
            InitPsnPreviewArguments();
        }
        public string PsnDv
        {
            get
            {
                return _psnDv;
            }
            set
            {
                if (_psnDv != value)
                {
                    _psnDv = value;
                    OnPropertyChanged("PsnDv");
                    // Example: "PRED" replaces " -dv=CWRES" to give "resmod data.csv -dv=PRED
                    // -dvid=DVID -idv=TIME".
                    UpdatePsnPreviewArguments("dv", value);
                }
            }
        }

        public string PsnDvid
        {
            get
            {
                return _psnDvid;
            }
            set
            {
                if (_psnDvid != value)
                {
                    _psnDvid = value;
                    OnPropertyChanged("PsnDvid");
                    UpdatePsnPreviewArguments("dvid", value);
                }
            }
        }

        public string PsnIdv
        {
            get
            {
                return _psnIdv;
            }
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
                    // Runs before publishing, so text typed into the preview reaches the fields
                    // first, in the order dv, dvid, idv.
                    UpdatePsnOriginalArguments(_psnPreviewArguments);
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
            // The lookbehind includes the hyphen, so "-dv=" does not match inside "-idv=". It also
            // does not match at "-dvid=", where "i" follows "-dv" instead of "=".
            if (RegexHelper.IsMatch(str, "(?<=-dv=)[^-]+?\\b"))
            {
                this.PsnDv = RegexHelper.GetMatchValue(str, "(?<=-dv=)[^-]+?\\b");
            }
            else
            {
                // Deleting a pair from the preview text sets its field to null. The constructor
                // defaults are not restored.
                this.PsnDv = null;
            }

            if (RegexHelper.IsMatch(str, "(?<=-dvid=)[^-]+?\\b"))
            {
                this.PsnDvid = RegexHelper.GetMatchValue(str, "(?<=-dvid=)[^-]+?\\b");
            }
            else
            {
                this.PsnDvid = null;
            }

            if (RegexHelper.IsMatch(str, "(?<=-idv=)[^-]+?\\b"))
            {
                this.PsnIdv = RegexHelper.GetMatchValue(str, "(?<=-idv=)[^-]+?\\b");
            }
            else
            {
                this.PsnIdv = null;
            }

        }

        /// <summary>
        /// 初始化命令行预览
        /// </summary>
        private void InitPsnPreviewArguments()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(PsnDv))
            {
                sb.Append(" -dv=");
                sb.Append(PsnDv);
            }
            if (!string.IsNullOrEmpty(PsnDvid))
            {
                sb.Append(" -dvid=");
                sb.Append(PsnDvid);
            }
            if (!string.IsNullOrEmpty(PsnIdv))
            {
                sb.Append(" -idv=");
                sb.Append(PsnIdv);
            }
            string fileName = Path.GetFileName(Modules.SelectedFileName);
            this.PsnPreviewArguments = "resmod " + fileName + sb.ToString();
        }

        private void UpdatePsnPreviewArguments(string key, string value)
        {
            // The leading space keeps the Contains test for " -dv=" from hitting " -idv=".
            string keyWord = " -" + key + "=";
            // The value is read up to the first word boundary after its first character, e.g.
            // "CWRES" in "-dv=CWRES -dvid=DVID".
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
                        // Clearing PsnIdv turns "resmod data.csv -dv=CWRES -dvid=DVID -idv=TIME"
                        // into "resmod data.csv -dv=CWRES -dvid=DVID".
                        PsnPreviewArguments = PsnPreviewArguments.Replace(keyWord + originalValue, null);
                    }
                }
                else
                {
                    // The key is present but nothing readable follows it, e.g. a trailing " -dv=".
                    // The value is placed directly after the key.
                    PsnPreviewArguments = PsnPreviewArguments.Replace(keyWord, keyWord + value);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // A pair that was cleared and then set again is appended at the end, so the
                    // preview's key order can change.
                    PsnPreviewArguments = PsnPreviewArguments + keyWord + value;
                }
            }
        }
        #endregion
    }
}
