/*
 * Keeps five fields of an "mimp" command and a one-line preview of the command in step, and
 * publishes the preview to Modules.PsnExecuteArguments. Setting a field rewrites, inserts, appends
 * or removes its " -key=value" pair in the preview. Setting the preview reads all five values back
 * into the fields. Unlike the other argument views, a value here is any run of non-whitespace, so
 * it may contain hyphens.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using DravoLio.Utilities.Helpers;

namespace DravoLio.ViewModels
{
    public class MimpArgumentsViewModel : ViewModelBase
    {
        #region Members
        private string _psnBaseModel;
        private string _psnRegModel;
        private string _psnMiModel;
        private string _psnSimModel;
        private string _psnSamples;
        private string _psnPreviewArguments;
        #endregion

        #region Properties
        public MimpArgumentsViewModel()
        {
            // All fields start null, so the preview starts as "mimp ", with a trailing space and
            // no file name.
            InitPsnPreviewArguments();
        }

        public string PsnBaseModel
        {
            get
            {
                return _psnBaseModel;
            }
            set
            {
                if (_psnBaseModel != value)
                {
                    _psnBaseModel = value;
                    OnPropertyChanged("PsnBaseModel");
                    // Example: setting "m1" on "mimp " gives "mimp  -base_model=m1", with two
                    // spaces because each key text begins with a space.
                    UpdatePsnPreviewArguments("base_model", value);
                }
            }
        }

        public string PsnRegModel
        {
            get
            {
                return _psnRegModel;
            }
            set
            {
                if (_psnRegModel != value)
                {
                    _psnRegModel = value;
                    OnPropertyChanged("PsnRegModel");
                    UpdatePsnPreviewArguments("reg_model", value);
                }
            }
        }

        public string PsnMiModel
        {
            get
            {
                return _psnMiModel;
            }
            set
            {
                if (_psnMiModel != value)
                {
                    _psnMiModel = value;
                    OnPropertyChanged("PsnMiModel");
                    UpdatePsnPreviewArguments("mi_model", value);
                }
            }
        }

        public string PsnSimModel
        {
            get
            {
                return _psnSimModel;
            }
            set
            {
                if (_psnSimModel != value)
                {
                    _psnSimModel = value;
                    OnPropertyChanged("PsnSimModel");
                    UpdatePsnPreviewArguments("sim_model", value);
                }
            }
        }

        public string PsnSamples
        {
            get
            {
                return _psnSamples;
            }
            set
            {
                if (_psnSamples != value)
                {
                    _psnSamples = value;
                    OnPropertyChanged("PsnSamples");
                    // Example: setting "100" after the base model gives "mimp  -base_model=m1
                    // -samples=100". The re-read then finds every field unchanged.
                    UpdatePsnPreviewArguments("samples", value);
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
                    // Runs before publishing, so text typed into the preview reaches all five
                    // fields first. Each field assignment can re-enter UpdatePsnPreviewArguments,
                    // and the setters' equality checks end that cycle.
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
            // Reads from PsnPreviewArguments rather than str. Here these are the same text, since
            // the setter passes the field it has just stored.
            if (RegexHelper.IsMatch(this.PsnPreviewArguments, "(?<=-samples=)\\S+(?=\\s|$)"))
            {
                this.PsnSamples = RegexHelper.GetMatchValue(this.PsnPreviewArguments, "(?<=-samples=)\\S+(?=\\s|$)");
            }
            else
            {
                this.PsnSamples = null;
            }
            if (RegexHelper.IsMatch(str, "(?<=-base_model=)\\S+(?=\\s|$)"))
            {
                this.PsnBaseModel = RegexHelper.GetMatchValue(str, "(?<=-base_model=)\\S+(?=\\s|$)");
            }
            else
            {
                // A key missing from the preview clears the field to null.
                this.PsnBaseModel = null;

            }

            if (RegexHelper.IsMatch(str, "(?<=-reg_model=)\\S+(?=\\s|$)"))
            {
                this.PsnRegModel = RegexHelper.GetMatchValue(str, "(?<=-reg_model=)\\S+(?=\\s|$)");
            }
            else
            {
                this.PsnRegModel = null;

            }


            if (RegexHelper.IsMatch(str, "(?<=-mi_model=)\\S+(?=\\s|$)"))
            {
                this.PsnMiModel = RegexHelper.GetMatchValue(str, "(?<=-mi_model=)\\S+(?=\\s|$)");
            }
            else
            {
                // A mi_model key is not found inside sim_model text, because the lookbehind needs
                // "-mi_model=", which "-sim_model=" does not contain.
                this.PsnMiModel = null;
            }
            if (RegexHelper.IsMatch(str, "(?<=-sim_model=)\\S+(?=\\s|$)"))
            {
                this.PsnSimModel = RegexHelper.GetMatchValue(str, "(?<=-sim_model=)\\S+(?=\\s|$)");
            }
            else
            {
                this.PsnSimModel = null;
            }
        }


        /// <summary>
        /// 初始化命令行预览
        /// </summary>
        private void InitPsnPreviewArguments()
        {
            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(PsnBaseModel))
            {
                sb.Append(" -base_model=");
                sb.Append(PsnBaseModel);
            }
            if (!string.IsNullOrEmpty(PsnRegModel))
            {
                sb.Append(" -reg_model=");
                sb.Append(PsnRegModel);
            }
            if (!string.IsNullOrEmpty(PsnMiModel))
            {
                sb.Append(" -mi_model=");
                sb.Append(PsnMiModel);
            }
            if (!string.IsNullOrEmpty(PsnSimModel))
            {
                sb.Append(" -sim_model=");
                sb.Append(PsnSimModel);
            }
            if (!string.IsNullOrEmpty(PsnSamples))
            {
                sb.Append(" -samples=");
                sb.Append(PsnSamples);
            }
            // Pairs are emitted only for non-empty fields, in a fixed order. Pairs added later are
            // appended instead, so the order then follows the order of the edits.
            this.PsnPreviewArguments = "mimp " + sb.ToString();
        }

        /// <summary>
        /// A value is the text up to the next whitespace or the end. An empty value removes the
        /// " -key=old" pair.
        /// </summary>
        private void UpdatePsnPreviewArguments(string key, string value)
        {
            string keyWord = " -" + key + "=";
            // Greedy \S+ always ends at whitespace or the end, so this fails only when whitespace
            // or the end follows the key directly.
            string pattern = "(?<=-" + key + "=)\\S+(?=\\s|$)";
            if (PsnPreviewArguments.Contains(keyWord))
            {
                if (RegexHelper.IsMatch(PsnPreviewArguments, pattern))
                {
                    string originalValue = RegexHelper.GetMatchValue(PsnPreviewArguments, pattern);
                    if (!string.IsNullOrEmpty(value))
                    {
                        // Example: "mimp  -base_model=m1" with "m2" becomes "mimp
                        // -base_model=m2". String.Replace changes every occurrence of the old
                        // pair.
                        PsnPreviewArguments = PsnPreviewArguments.Replace(keyWord + originalValue, keyWord + value);
                    }
                    else
                    {
                        // A null replacement deletes the pair, so clearing the field drops "
                        // -base_model=m1" from the preview.
                        PsnPreviewArguments = PsnPreviewArguments.Replace(keyWord + originalValue, null);
                    }
                }
                else
                {
                    // Reached when the key is present but its value is empty. The new value then
                    // replaces the text after the key.
                    if (!string.IsNullOrEmpty(value))
                    {
                        // The match evaluator's result is inserted literally, so a "$" in the
                        // value is not read as a substitution. The count of 1 limits the change to
                        // the first occurrence of the key.
                        PsnPreviewArguments = new Regex(Regex.Escape(keyWord) + "\\S*").Replace(PsnPreviewArguments, m => keyWord + value, 1);
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // An absent key with an empty value leaves the preview as it is.
                    PsnPreviewArguments = PsnPreviewArguments + keyWord + value;
                }

            }
        }
        #endregion
    }
}
