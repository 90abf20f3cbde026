/*
 * Keeps two command lines, one starting "nmbs" and one starting "bootstrap", in two-way sync with
 * the fields edited beside them. Setting a field property rewrites or removes its "-key=value"
 * pair in the matching preview string. Setting a preview string parses every known key back into
 * the fields and copies the string to Modules. The two directions call each other, and the loop
 * ends because every setter does nothing when the value is unchanged. The preview strings must
 * exist before any field property is set, which is why the constructor writes the backing fields
 * directly.
 */
using GalaSoft.MvvmLight.Command;
using DravoLio.Utilities.Helpers;
using System;
using System.IO;
using System.Text;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// bootstrap 命令参数的视图类型
    /// </summary>
    public class BootstrapArgumentsViewModel : ViewModelBase
    {
        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        public BootstrapArgumentsViewModel()
        {
            // The backing field is assigned instead of the property because the property setter
            // would call UpdateWfnPreviewArguments while WfnPreviewArguments is still null, and
            // its Contains call would throw.
            _wfnSamples = "1000";
            // Builds the first preview string from the fields. Setting it also parses "1000" back
            // into WfnSamples, which is unchanged, so nothing further happens.
            InitWfnPreviewArguments();

            _psnSamples = "1000";
            InitPsnPreviewArguments();

            HyperlinkCommand = new RelayCommand(HyperlinkHandler);
        }

        #endregion

        #region 按钮命令

        /// <summary>
        /// 链接命令
        /// </summary>
        public RelayCommand HyperlinkCommand { get; set; }

        #endregion

        #region WFN 参数

        /// <summary>
        /// WFN 中，bootstrap 参数 samples 的值
        /// </summary>
        public string WfnSamples
        {
            get
            {
                return _wfnSamples;
            }
            set
            {
                if (_wfnSamples != value)
                {
                    _wfnSamples = value;
                    OnPropertyChanged("WfnSamples");

                    // Example: with preview "nmbs run1.mod -samples=1000", setting "500" gives
                    // "nmbs run1.mod -samples=500". The preview setter then parses "500" back,
                    // which equals the field, so the loop stops.
                    UpdateWfnPreviewArguments("samples", value);
                }
            }
        }
        private string _wfnSamples;

        /// <summary>
        /// WFN 中，预览参数
        /// </summary>
        public string WfnPreviewArguments
        {
            get
            {
                return _wfnPreviewArguments;
            }
            set
            {
                if (_wfnPreviewArguments != value)
                {
                    _wfnPreviewArguments = value;
                    OnPropertyChanged("WfnPreviewArguments");

                    // Parsing runs before the copy to Modules, so Modules.WfnBootstrapArguments
                    // receives the final string even if the parse triggers nested updates of this
                    // same property.
                    UpdateWfnOriginalArguments(value);

                    // 保存预览参数到 Modules 类型
                    Modules.WfnBootstrapArguments = WfnPreviewArguments;
                }
            }
        }
        private string _wfnPreviewArguments;

        private string _wfnCustomArgument;

        #endregion

        #region PSN 参数

        /// <summary>
        /// PSN 中，bootstrap 参数 samples 的值
        /// </summary>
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

                    UpdatePsnPreviewArguments("samples", value);
                }
            }
        }
        private string _psnSamples;

        /// <summary>
        /// PSN 中，bootstrap 参数 seed 的值
        /// </summary>
        public string PsnSeed
        {
            get
            {
                return _psnSeed;
            }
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
        private string _psnSeed;

        /// <summary>
        /// PSN 中，bootstrap 参数 threads 的值
        /// </summary>
        public string PsnThreads
        {
            get
            {
                return _psnThreads;
            }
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
        private string _psnThreads;

        /// <summary>
        /// PSN 中，预览参数
        /// </summary>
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

                    UpdatePsnOriginalArguments(value);

                    // 保存预览参数到 Modules 类型
                    Modules.PsnExecuteArguments = PsnPreviewArguments;
                }
            }
        }
        private string _psnPreviewArguments;

        private string _psnCustomArgument;

        #endregion

        #region 基础方法

        #region WFN 基础方法

        /// <summary>
        /// 初始化 WFN 预览参数
        /// </summary>
        private void InitWfnPreviewArguments()
        {
            // 拼接参数
            StringBuilder str = new StringBuilder();

            // A null or empty samples value leaves the key out entirely, so the string becomes
            // just the command and file name.
            if (!string.IsNullOrEmpty(WfnSamples))
            {
                str.Append(" -samples=");
                str.Append(WfnSamples);
            }

            // 设置命令 + “模型文件名” + 各种参数
            string fileName = Path.GetFileName(Modules.SelectedFileName);
            // Path.GetFileName returns null for a null name, and concatenating that null adds
            // nothing. The result looks like "nmbs run1.mod -samples=1000", with each pair led by
            // one space.
            WfnPreviewArguments = "nmbs " + fileName + str.ToString();
        }

        /// <summary>
        /// 更新 WFN 预览参数
        /// </summary>
        /// <param name="key">参数名</param>
        /// <param name="value">参数值</param>
        private void UpdateWfnPreviewArguments(string key, string value)
        {
            // The pattern takes the characters after "-key=" up to the next whitespace or the end.
            // A value containing '-' or whitespace does not match and counts as having no value.
            string paramName = " -" + key + "=";
            string restrictRegex = @"(?<=-" + key + @"=)[^-\s]+(?=\s|$)";

            if (WfnPreviewArguments.Contains(paramName)) // 包含参数
            {
                // Replace acts on every occurrence of the old pair, which is only one as long as
                // the key appears once.
                if (RegexHelper.IsMatch(WfnPreviewArguments, restrictRegex)) // 如果有值
                {
                    string str = RegexHelper.GetMatchValue(WfnPreviewArguments, restrictRegex);
                    if (!string.IsNullOrEmpty(value)) // 替换
                    {
                        WfnPreviewArguments = WfnPreviewArguments.Replace(paramName + str, paramName + value);
                    }
                    else // 删除
                    {
                        // Replacing with null deletes the pair including its leading space.
                        // Example: "nmbs run1.mod -samples=1000" becomes "nmbs run1.mod". The
                        // parse back then finds no samples and sets WfnSamples to null.
                        WfnPreviewArguments = WfnPreviewArguments.Replace(paramName + str, null);
                    }
                }
                else
                {
                    // The key is present but has no value it recognizes, for example a trailing "
                    // -samples=". The new value is written directly after the key, and a null or
                    // empty value leaves the string unchanged.
                    WfnPreviewArguments = WfnPreviewArguments.Replace(paramName, paramName + value);
                }
            }
            else // 不包含参数
            {
                // An absent key with an empty value needs no change; otherwise the pair is
                // appended at the end.
                if (!string.IsNullOrEmpty(value)) // 如果有值，则添加
                {
                    WfnPreviewArguments = WfnPreviewArguments + paramName + value;
                }
            }
        }

        /// <summary>
        /// 更新原始参数
        /// </summary>
        /// <param name="str">参数字符串</param>
        private void UpdateWfnOriginalArguments(string str)
        {
            // -samples=XXX
            if (RegexHelper.IsMatch(str, @"(?<=-samples=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                // Absent or value-less keys reset the field to null, so clearing a value in the
                // preview string clears the matching field.
                WfnSamples = RegexHelper.GetMatchValue(str, @"(?<=-samples=)[^-\s]+(?=\s|$)");
            }
            else
            {
                WfnSamples = null;
            }
        }
        #endregion

        #region PSN 基础方法

        /// <summary>
        /// 初始化 PSN 预览参数
        /// </summary>
        private void InitPsnPreviewArguments()
        {
            // 拼接参数
            StringBuilder str = new StringBuilder();

            // Seed and threads are still null when the constructor calls this, so the first string
            // holds only "-samples=1000".
            if (!string.IsNullOrEmpty(PsnSamples))
            {
                str.Append(" -samples=");
                str.Append(PsnSamples);
            }
            
            if (!string.IsNullOrEmpty(PsnSeed))
            {
                str.Append(" -seed=");
                str.Append(PsnSeed);
            }

            if (!string.IsNullOrEmpty(PsnThreads))
            {
                str.Append(" -threads=");
                str.Append(PsnThreads);
            }
            
            // 设置命令 + “模型文件名” + 各种参数
            string fileName = Path.GetFileName(Modules.SelectedFileName);
            // Setting this parses every key back, writing the same samples value and null to seed
            // and threads, which changes nothing, and stores the string in
            // Modules.PsnExecuteArguments.
            PsnPreviewArguments = "bootstrap " + fileName + str.ToString();
        }

        /// <summary>
        /// 更新 PSN 预览参数
        /// </summary>
        /// <param name="key">参数名</param>
        /// <param name="value">参数值</param>
        private void UpdatePsnPreviewArguments(string key, string value)
        {
            // Same add, replace and delete rules as the WFN version, applied to the bootstrap
            // string.
            string paramName = " -" + key + "=";
            string restrictRegex = @"(?<=-" + key + @"=)[^-\s]+(?=\s|$)";

            if (PsnPreviewArguments.Contains(paramName)) // 包含参数
            {
                if (RegexHelper.IsMatch(PsnPreviewArguments, restrictRegex)) // 如果有值
                {
                    string str = RegexHelper.GetMatchValue(PsnPreviewArguments, restrictRegex);

                    if (!string.IsNullOrEmpty(value)) // 替换
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(paramName + str, paramName + value);
                    }
                    else // 删除
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(paramName + str, null);
                    }
                }
                else
                {
                    PsnPreviewArguments = PsnPreviewArguments.Replace(paramName, paramName + value);
                }
            }
            else // 不包含参数
            {
                if (!string.IsNullOrEmpty(value)) // 如果有值，则添加
                {
                    PsnPreviewArguments = PsnPreviewArguments + paramName + value;
                }
            }
        }

        /// <summary>
        /// 更新原始参数
        /// </summary>
        /// <param name="str">参数字符串</param>
        private void UpdatePsnOriginalArguments(string str)
        {
            // -samples=xxx
            if (RegexHelper.IsMatch(str, @"(?<=-samples=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                // Each of the three keys is parsed on its own, so a string edited by hand that
                // drops one key resets only that field to null.
                PsnSamples = RegexHelper.GetMatchValue(str, @"(?<=-samples=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnSamples = null;
            }

            // -seed=xxx
            if (RegexHelper.IsMatch(str, @"(?<=-seed=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                PsnSeed = RegexHelper.GetMatchValue(str, @"(?<=-seed=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnSeed = null;
            }

            // -threads=xxx
            if (RegexHelper.IsMatch(str, @"(?<=-threads=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                PsnThreads = RegexHelper.GetMatchValue(str, @"(?<=-threads=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnThreads = null;
            }
        }

        #endregion

        #endregion

        #region 按钮响应方法

        /// <summary>
        /// 链接响应方法
        /// </summary>
        private void HyperlinkHandler()
        {
            // Opens a fixed user-guide address through ProcessHelper.Start.
            ProcessHelper.Start("https://github.com/UUPharmacometrics/PsN/releases/download/4.8.1/bootstrap_userguide.pdf");
        }
        #endregion
    }
}
