/*
 * Maintains a "vpc" command line and its editable fields in two-way sync, in the same way as the
 * bootstrap view model, with three additions. The constructor derives defaults: the dependent
 * variable from the model file's $INPUT record and a not-yet-used output directory name. The
 * "-lst_file" pair is kept last and handled by its own regex, which runs to the end of the string.
 * The initial idv and dv values are also published to Modules. Field setters call the update
 * methods, the preview setter parses every field back, and the equality guards end the recursion.
 */
using GalaSoft.MvvmLight.Command;
using DravoLio.Utilities.Helpers;
using System;
using System.IO;
using System.Text;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// VPC 命令参数的视图类型
    /// </summary>
    public class VpcArgumentsViewModel : ViewModelBase
    {
        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        public VpcArgumentsViewModel()
        {
            // Backing fields are set directly because PsnPreviewArguments is still null until
            // InitPsnPreviewArguments runs, and the property setters would call Contains on it.
            _psnSamples = "1000";
            _psnAutoBin = "auto";

            // 初始化 DV
            string str = FileHelper.ReadTextFile(Modules.SelectedFilePath);
            // On a line after "$INPUT", it takes either the word aliased to DV or the word DV is
            // aliased to. Example: "$INPUT ID TIME CONC=DV AMT" yields "CONC", and "DV=CONC" also
            // yields "CONC". Since '.' stops at line ends, the alias must be on the same line as
            // $INPUT.
            const string restrictRegex = @"(?<=\$INPUT.+)(\w+(?==DV)|(?<=DV=)\w+)";
            if (RegexHelper.IsMatch(str, restrictRegex))
            {
                _psnDv = RegexHelper.GetMatchValue(str, restrictRegex);
            }
            else
            {
                // With no alias, the column is assumed to be named DV itself.
                _psnDv = "DV";
            }
            
            // 初始化 directory
            string currentedDir = Path.GetDirectoryName(Modules.SelectedFilePath);
            // The plain name "vpc_dir" is used while it is free; once it exists, a numbered name
            // one above the highest number found is chosen.
            if (!FileHelper.ExistsDirectory(currentedDir + @"/vpc_dir"))
            {
                _psnDirectory = "vpc_dir";
            }
            else
            {
                // 获取 vpc_dirxx 目录的最大数字
                DirectoryInfo[] dirs = FileHelper.GetSubDirectorys(currentedDir);
                int maxNumber = 0;
                foreach (DirectoryInfo tmp in dirs)
                {
                    if (tmp.Name.StartsWith("vpc_dir"))
                    {
                        // The first digit run in the name is the number. Example: folders vpc_dir,
                        // vpc_dir1 and vpc_dir3 give maxNumber 3 and "vpc_dir4". The plain vpc_dir
                        // has no digits and is skipped, so with only that folder the result is
                        // "vpc_dir1".
                        string restrictDirRegex = @"\d+\.?\d*";
                        if (RegexHelper.IsMatch(tmp.Name, restrictDirRegex))
                        {
                            int num = Convert.ToInt32(RegexHelper.GetMatchValue(tmp.Name, restrictDirRegex));
                            if (num > maxNumber)
                            {
                                maxNumber = num;
                            }
                        }
                    }
                }

                _psnDirectory = "vpc_dir" + (maxNumber + 1);
            }
            
            // 初始化预览参数
            InitPsnPreviewArguments();

            HyperlinkCommand = new RelayCommand(HyperlinkHandler);
            GeneratePlotCommand = new RelayCommand(GeneratePlotHandler);
        }
        #endregion

        #region 按钮命令

        /// <summary>
        /// 链接命令
        /// </summary>
        public RelayCommand HyperlinkCommand { get; set; }

        /// <summary>
        /// 生成图片命令
        /// </summary>
        public RelayCommand GeneratePlotCommand { get; set; }

        /// <summary>
        /// PSN 中，auto_bin 值被选中的命令
        /// </summary>
        public RelayCommand<string> PsnAutoBinSelectedCommand { get; set; }

        #endregion

        #region PSN 参数
        /// <summary>
        /// PSN 中，vpc 参数 samples 的值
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
        /// PSN 中，vpc 参数 seed 的值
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
        /// PSN 中，vpc 参数 auto_bin 的值
        /// </summary>
        public string PsnAutoBin
        {
            get
            {
                return _psnAutoBin;
            }
            set
            {
                if (_psnAutoBin != value)
                {
                    _psnAutoBin = value;
                    OnPropertyChanged("PsnAutoBin");

                    UpdatePsnPreviewArguments("auto_bin", value);
                }
            }
        }
        private string _psnAutoBin;

        /// <summary>
        /// PSN 中，vpc 参数 stratify_on 的值
        /// </summary>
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
        private string _psnStratifyOn;

        /// <summary>
        /// PSN 中，vpc 参数 threads 的值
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
        /// PSN 中，vpc 参数 idv 的值
        /// </summary>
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
        private string _psnIdv;

        /// <summary>
        /// PSN 中，vpc 参数 dv 的值
        /// </summary>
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

                    UpdatePsnPreviewArguments("dv", value);
                }
            }
        }
        private string _psnDv;

        /// <summary>
        /// PSN 中，vpc 参数 directory 的值
        /// </summary>
        public string PsnDirectory
        {
            get
            {
                return _psnDirectory;
            }
            set
            {
                if (_psnDirectory != value)
                {
                    _psnDirectory = value;
                    OnPropertyChanged("PsnDirectory");
                    // A value with at least one non-whitespace character goes through the normal
                    // update; an empty or blank one takes the else branch.
                    if (RegexHelper.IsMatch(PsnDirectory, @"[^\s]+"))
                    {
                        UpdatePsnPreviewArguments("directory", value);
                    }
                    else
                    {
                        // 匹配删除字符串
                        string restrictDetailRegex = @"(?<=-directory=)[^-]+?\b";
                        if (RegexHelper.IsMatch(PsnPreviewArguments, restrictDetailRegex))
                        {
                            string directory = RegexHelper.GetMatchValue(PsnPreviewArguments, restrictDetailRegex);
                            PsnPreviewArguments = PsnPreviewArguments.Replace("-directory=" + directory, "-directory=");
                        }
                    }
                }
            }
        }
        private string _psnDirectory;


        /// <summary>
        /// PSN 中，vpc 参数绘制图片的 LST 文件的值
        /// </summary>
        public string PsnLstFile
        {
            get
            {
                return _psnLstFile;
            }
            set
            {
                if (_psnLstFile != value)
                {
                    _psnLstFile = value;
                    OnPropertyChanged("PsnLstFile");

                    // The file path has its own update method because its value is quoted and may
                    // contain characters that the shared pattern rejects.
                    UpdateLstPreviewArgument(value);
                }
            }
        }
        private string _psnLstFile;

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

                    // Plain fields are parsed first, then the file path. The copy to
                    // Modules.PsnExecuteArguments comes last, so it receives the string after any
                    // nested updates.
                    UpdatePsnOriginalArguments(value);

                    UpdateLstOriginalArgument(value);

                    // 保存预览参数到 Modules 类型
                    Modules.PsnExecuteArguments = PsnPreviewArguments;
                }
            }
        }
        private string _psnPreviewArguments;

        #endregion

        #region 基础方法

        #region PSN 基础方法

        /// <summary>
        /// 初始化 PSN 预览参数
        /// </summary>
        private void InitPsnPreviewArguments()
        {
            // 拼接参数
            StringBuilder str = new StringBuilder();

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

            if (!string.IsNullOrEmpty(PsnAutoBin))
            {
                str.Append(" -auto_bin=");
                str.Append(PsnAutoBin);
            }

            if (!string.IsNullOrEmpty(PsnStratifyOn))
            {
                str.Append(" -stratify_on=");
                str.Append(PsnStratifyOn);
            }

            if (!string.IsNullOrEmpty(PsnThreads))
            {
                str.Append(" -threads=");
                str.Append(PsnThreads);
            }

            if (!string.IsNullOrEmpty(PsnIdv))
            {
                str.Append(" -idv=");
                str.Append(PsnIdv);
                // Modules.CommonTime and Modules.CommonDv are written only here; the PsnIdv and
                // PsnDv setters never update them, so they keep the values present at
                // construction.
                Modules.CommonTime = PsnIdv;
            }

            if (!string.IsNullOrEmpty(PsnDv))
            {
                str.Append(" -dv=");
                str.Append(PsnDv);
                Modules.CommonDv = PsnDv;
            }

            if (!string.IsNullOrEmpty(PsnDirectory))
            {
                str.Append(" -directory=");
                str.Append(PsnDirectory);
            }
            
            // PsnLstFile is still null when the constructor runs this, so nothing is appended here
            // during construction.
            if (!string.IsNullOrEmpty(PsnLstFile))
            {
                str.Append(" -lst_file=");
                if (PsnLstFile.Contains(@"\"))
                {
                    str.Append(@"""" + PsnLstFile + @"""");
                }
            }
            
            // 设置命令 + “模型文件名” + 各种参数
            string fileName = Path.GetFileName(Modules.SelectedFileName);
            // Example with defaults: "vpc run1.mod -samples=1000 -auto_bin=auto -dv=CONC
            // -directory=vpc_dir".
            PsnPreviewArguments = "vpc " + fileName + str.ToString();
        }

        /// <summary>
        /// 更新 PSN 预览参数
        /// </summary>
        /// <param name="key">参数名</param>
        /// <param name="value">参数值</param>
        private void UpdatePsnPreviewArguments(string key, string value)
        {
            // The pair pattern accepts only values free of '-' and whitespace, so a quoted path
            // with spaces never matches it.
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
                    // A new pair goes before "-lst_file=" because the file-path pattern runs to
                    // the end of the string and would swallow anything appended after it. Example:
                    // adding seed 7 to "... -samples=1000 -lst_file="a.lst"" inserts " -seed=7" at
                    // the space before "-lst_file=", giving "... -samples=1000 -seed=7
                    // -lst_file="a.lst"".
                    if (PsnPreviewArguments.Contains("-lst_file="))
                    {
                        int index = PsnPreviewArguments.IndexOf("-lst_file=");
                        PsnPreviewArguments = PsnPreviewArguments.Insert(index - 1, paramName + value);
                    }
                    else
                    {
                        PsnPreviewArguments = PsnPreviewArguments + paramName + value;
                    }
                }
            }
        }

        /// <summary>
        /// 更新 LST 预览参数
        /// </summary>
        /// <param name="value">参数</param>
        private void UpdateLstPreviewArgument(string value)
        {
            string paramName = " -lst_file=";
            // The pattern takes every character after "-lst_file=" up to a '?' or the end, so the
            // file path is expected to be the last pair.
            string restrictRegex = @"(?<=-lst_file=)[^?]+";

            if (RegexHelper.IsMatch(PsnPreviewArguments, restrictRegex)) // 包含参数
            {
                string str = RegexHelper.GetMatchValue(PsnPreviewArguments, restrictRegex);

                if (!string.IsNullOrEmpty(value)) // 替换
                {
                    // A path that was quoted stays quoted. The quotes are kept because a path with
                    // spaces would otherwise split into separate arguments.
                    if (str.StartsWith("\"") && str.EndsWith("\""))
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(paramName + str, paramName + "\"" + value + "\"");
                    }
                    else
                    {
                        PsnPreviewArguments = PsnPreviewArguments.Replace(paramName + str, paramName + value);
                    }
                }
                else // 删除
                {
                    // Deleting with null removes " -lst_file=" together with its path.
                    PsnPreviewArguments = PsnPreviewArguments.Replace(paramName + str, null);
                }
            }
            else // 不包含参数
            {
                if (!string.IsNullOrEmpty(value)) // 如果有值，则添加
                {
                    // A new path is always appended last and quoted, which keeps the ordering rule
                    // the other updates rely on.
                    PsnPreviewArguments = PsnPreviewArguments + " -lst_file=\"" + value + "\"";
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
            if (RegexHelper.IsMatch(PsnPreviewArguments, @"(?<=-samples=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                // This reads PsnPreviewArguments, not str. The backing field is assigned before
                // this method runs, so both hold the same text.
                PsnSamples = RegexHelper.GetMatchValue(PsnPreviewArguments, @"(?<=-samples=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnSamples = null;
            }

            if (RegexHelper.IsMatch(str, @"(?<=-seed=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                PsnSeed = RegexHelper.GetMatchValue(str, @"(?<=-seed=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnSeed = null;
            }

            if (RegexHelper.IsMatch(str, @"(?<=-auto_bin=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                PsnAutoBin = RegexHelper.GetMatchValue(str, @"(?<=-auto_bin=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnAutoBin = null;
            }

            if (RegexHelper.IsMatch(str, @"(?<=-stratify_on=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                PsnStratifyOn = RegexHelper.GetMatchValue(str, @"(?<=-stratify_on=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnStratifyOn = null;
            }

            if (RegexHelper.IsMatch(str, @"(?<=-threads=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                PsnThreads = RegexHelper.GetMatchValue(str, @"(?<=-threads=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnThreads = null;
            }

            if (RegexHelper.IsMatch(str, @"(?<=-idv=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                PsnIdv = RegexHelper.GetMatchValue(str, @"(?<=-idv=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnIdv = null;
            }

            if (RegexHelper.IsMatch(str, @"(?<=-dv=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                PsnDv = RegexHelper.GetMatchValue(str, @"(?<=-dv=)[^-\s]+(?=\s|$)");
            }
            else
            {
                PsnDv = null;
            }

            if (RegexHelper.IsMatch(str, @"(?<=-directory=)[^-\s]+(?=\s|$)")) // 包含参数
            {
                PsnDirectory = RegexHelper.GetMatchValue(str, @"(?<=-directory=)[^-\s]+(?=\s|$)");
            }
            else
            {
                // Setting PsnDirectory to null routes through its blank-value branch, which leaves
                // an empty "-directory=" in the string, not removing the key.
                PsnDirectory = null;
            }
        }

        /// <summary>
        /// 更新 LST 参数
        /// </summary>
        /// <param name="str">参数字符串</param>
        private void UpdateLstOriginalArgument(string str)
        {
            const string lstFileParamName = "-lst_file=";
            // Unlike the other fields, PsnLstFile keeps its value when the key is absent or empty,
            // because nothing here resets it.
            if (str.Contains(lstFileParamName))
            {
                const string restrictLstDetailRegex = @"(?<=-lst_file=)[^?]+";
                if (RegexHelper.IsMatch(str, restrictLstDetailRegex))
                {
                    var lstFile = RegexHelper.GetMatchValue(str, restrictLstDetailRegex);
                    // Quotes are stripped for the field. Its setter then re-quotes the value when
                    // writing it back, which reproduces the same string, so the round trip stops.
                    lstFile = lstFile.TrimStart('"');
                    lstFile = lstFile.TrimEnd('"');
                    PsnLstFile = lstFile;
                }
            }
        }
        #endregion
        #endregion

        #region 按钮响应方法

        /// <summary>
        /// 生成图片响应方法
        /// </summary>
        private void GeneratePlotHandler()
        {
            // Only sets a shared flag in Modules; this class never resets it.
            Modules.PsnVpcGeneratePlot = true;
        }

        /// <summary>
        /// 链接响应方法
        /// </summary>
        private void HyperlinkHandler()
        {
            // Opens a fixed user-guide address through ProcessHelper.Start.
            ProcessHelper.Start("https://github.com/UUPharmacometrics/PsN/releases/download/4.8.1/vpc_npc_userguide.pdf");
        }
        #endregion
    }
}
