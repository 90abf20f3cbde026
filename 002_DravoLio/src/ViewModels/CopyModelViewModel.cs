/*
 * Backs the clone-model dialog, which creates a new NONMEM model from the file selected in the
 * editor by running the PsN update_inits command. On construction it proposes the next free runN
 * name in the model's directory and, if a .lst file with the model's name sits there, preselects
 * it. OKHandler first aligns the console and the default working directory with the model's
 * folder. It then assembles the update_inits arguments from the bound options, rejects missing or
 * unsafe input with an alert, and runs the command on a worker thread. When the new .mod file
 * appears, it is opened in the editor, and PsNRunRecords.PressOKFlag records success or failure.
 */
using CefSharp;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DravoLio.Managers;
using DravoLio.Models.EnvironmentService;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Exceptions;
using DravoLio.Utilities.Helpers;
using NGettext.Wpf;
using NLog;
using Telerik.Windows.Controls;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Authentication.ExtendedProtection;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DravoLio.ViewModels
{
    /// <summary>
    /// 克隆模型视图模型类
    /// </summary>    
    public class CopyModelViewModel : ViewModelBase
    {
        #region Private Fields        
        /// <summary>
        /// 结果文件的后缀名：*.lst
        /// </summary>
        const string LST_FILE_SUFFIX = ".lst";
        #endregion

        #region Public Property

        private string _newModelNo;//新模型编号
        /// <summary>
        /// 新模型编号
        /// </summary>
        public string NewModelNo
        {
            get { return _newModelNo; }
            set
            {
                if (_newModelNo != value)
                {
                    _newModelNo = value;
                    base.OnPropertyChanged("NewModelNo");
                }
            }
        }

        private bool _checkedUpdateModelNo;
        /// <summary>
        /// 是否同时更新模型编号注释和ID值
        /// </summary>
        public bool CheckedUpdateModelNo
        {
            get { return _checkedUpdateModelNo; }
            set
            {
                if (_checkedUpdateModelNo != value)
                {
                    _checkedUpdateModelNo = value;
                    base.OnPropertyChanged("CheckedUpdateModelNo");
                }
            }
        }

        private bool _checkedUseModelLstFileUpdateInitValue;//是否使用选择的结果文件更新模型初值
        /// <summary>
        /// 是否使用选择的结果文件更新模型初值
        /// </summary>
        public bool CheckedUseModelLstFileUpdateInitValue
        {
            get { return _checkedUseModelLstFileUpdateInitValue; }
            set
            {
                if (_checkedUseModelLstFileUpdateInitValue != value)
                {
                    _checkedUseModelLstFileUpdateInitValue = value;
                    base.OnPropertyChanged("CheckedUseModelLstFileUpdateInitValue");
                }
            }
        }

        private bool _checkedAddTags;//是否在模型文件中加入 $ message 设置 (根据.mod 文件中 $OMEGA BLOCK 的特征性注释)
        /// <summary>
        /// 是否在模型文件中加入 $ message 设置 (根据.mod 文件中 $OMEGA BLOCK 的特征性注释)
        /// </summary>
        public bool CheckedAddTags
        {
            get { return _checkedAddTags; }
            set
            {
                if (_checkedAddTags != value)
                {
                    _checkedAddTags = value;
                    base.OnPropertyChanged("CheckedAddTags");
                }
            }
        }

        private string _lstFilePath = null;
        /// <summary>
        /// .lst文件路径
        /// </summary>
        public string LstFilePath
        {
            get { return _lstFilePath; }
            set
            {
                if (_lstFilePath != value)
                {
                    _lstFilePath = value;
                    base.OnPropertyChanged("LstFilePath");
                }
            }
        }

        public RelayCommand<object> OKCommand { get; set; }
        #endregion

        #region Ctor
        public CopyModelViewModel()
        {
            this.Init();
            this.InitCommands();
        }
        #endregion        

        //加载初始化
        private void Init()
        {
            // Falls back to the configured default working directory when no file is selected in
            // the editor.
            string workingDirectory = EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory;

            if (!string.IsNullOrEmpty(Editor.SelectedFilePath))
            {
                workingDirectory = Path.GetDirectoryName(Editor.SelectedFilePath);
            }
            // Fields are assigned directly, so none of these defaults raise PropertyChanged.
            _newModelNo = GetNewModelName(workingDirectory);

            #region 获取模型序号对应的结果文件
            string newModelFileName = FileHelper.GetFileShortName(Editor.SelectedFilePath);
            // Only the short name from FileHelper.GetFileShortName plus .lst is stored, not a full
            // path; it is later resolved relative to realDir, which is the command's working
            // directory.
            if (FileHelper.FileExists(workingDirectory + "/" + newModelFileName + LST_FILE_SUFFIX))
            {
                _lstFilePath = newModelFileName + LST_FILE_SUFFIX;
            }
            #endregion

            // Updating the model number in comments and IDs is on by default; unchecking it adds
            // -renumber=0 to the command.
            _checkedUpdateModelNo = true;
        }
        //初始化命令
        private void InitCommands()
        {
            // The command parameter is the RadWindow that is closed once the command has been
            // launched.
            OKCommand = new RelayCommand<object>((x) => { OKHandler(x); });
        }

        #region Command Handler
        //OK Handler
        private void OKHandler(object args)
        {
            string inputModelName = FileHelper.GetFileName(Editor.SelectedFilePath);
            string workingDirectory = Path.GetDirectoryName(Editor.SelectedFilePath);
            // realDir doubles every backslash, so D:\models\a becomes D:\\models\\a; it is used in
            // the console messages, as the command's working directory and to locate the output
            // file.
            string realDir = workingDirectory.Replace("\\", "\\\\");

            //当克隆模型后OpenFiles区域和工作目录不统一的时候，优先把脚本区域和工作目录一致，然后进行克隆  
            if (workingDirectory != EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory)
            {
                // The prefix length comes from the colon's position in the install directory but
                // is cut from realDir; for a model in D:\models with the program under C:\, index
                // is 1, the first message carries D:; and the second carries cd D:\\models.
                int index = AppDomain.CurrentDomain.BaseDirectory.IndexOf(':'); //获取当前的程序安装的目录的index
                string s1 = realDir.Substring(0, index) + ":;";
                Messenger.Default.Send(new NotificationMessage<string>(this, s1, "SetCurrentDiretory"));

                string s = "cd " + realDir;
                Messenger.Default.Send(new NotificationMessage<string>(this, s, "SetCurrentDiretory"));

                // Both the global options and the environment are updated, so the default working
                // directory matches the model's folder from here on.
                GlobalOptions.DefaultWorkingDirectory = workingDirectory;
                EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory = workingDirectory;
            }

            StringBuilder sb = new StringBuilder();
            // With the results-file option on and no .lst chosen, no file arguments are appended;
            // the validation below then returns before anything runs.
            sb.Append("update_inits ");

            if (CheckedUseModelLstFileUpdateInitValue)
            {
                if (!string.IsNullOrEmpty(this.LstFilePath))
                {
                    // A path containing a backslash is quoted and escaped; a bare file name is
                    // quoted as is.
                    if (this.LstFilePath.Contains("\\"))
                    {
                        // For example, C:\runs\run3.lst is passed inside quotes as
                        // C:\\runs\\run3.lst.
                        string lstFileName = LstFilePath.Replace("\\", "\\\\");
                        sb.Append("\"" + inputModelName + "\" \"" + lstFileName + "\" -out=" + NewModelNo + ".mod ");
                    }
                    else
                    {
                        sb.Append("\"" + inputModelName + "\" \"" + LstFilePath + "\" -out=" + NewModelNo + ".mod ");
                    }
                }
            }
            else
            {
                // Without a results file the model is updated from itself: run3.mod with
                // NewModelNo run4 yields update_inits "run3.mod" -from_model="run3.mod"
                // -out=run4.mod.
                sb.Append("\"" + inputModelName + "\" -from_model=\"" + inputModelName + "\" -out=" + NewModelNo + ".mod " );
            }

            if (!CheckedUpdateModelNo)
            {
                sb.Append(" -renumber=0 ");
            }

            if (CheckedAddTags)
            {
                sb.Append(" -add_tags ");
            }

            //如果使用.lst结果文件更新模型初值，但是未选择结果文件时，提示用户需要选择.lst结果文件
            if (CheckedUseModelLstFileUpdateInitValue && String.IsNullOrEmpty(this.LstFilePath))
            {
                DialogParameters alertParam = new DialogParameters()
                {
                    Header = Translation._("信息"),
                    Content = Translation._("请选择 lst 文件以更新模型初值"),
                    OkButtonContent = Translation._("确定"),
                    Owner = Application.Current.MainWindow
                };
                base.OpenAlertDialog(alertParam);
                return;//需要选择结果文件时，直接跳出
            }

            //模型编号和文件名中不允许包含命令行特殊字符
            if (ContainsShellChars(NewModelNo) || ContainsShellChars(inputModelName)
                || (CheckedUseModelLstFileUpdateInitValue && ContainsShellChars(LstFilePath)))
            {
                // The .lst path is checked only when it will be part of the command.
                DialogParameters invalidParam = new DialogParameters()
                {
                    Header = Translation._("信息"),
                    Content = Translation._("模型编号或文件名包含非法字符"),
                    OkButtonContent = Translation._("确定"),
                    Owner = Application.Current.MainWindow
                };
                base.OpenAlertDialog(invalidParam);
                return;
            }

            try
            {
                // The command runs on a worker thread, and the dialog is closed right after it is
                // scheduled, so the window is gone before the result is known; UI work inside goes
                // through DispatcherHelper.UIDispatcher.
                Task.Run(() => 
                {
                    // A null or empty result is treated as failure, and nothing further happens,
                    // not even an error message.
                    string res = CmdHelper.ExecuteCmd(sb.ToString(), realDir);
                    //如果复制模型成功，返回.mod文件目录 
                    if (!string.IsNullOrEmpty(res))
                    {
                        // The output file is expected in the command's working directory, named
                        // NewModelNo with a .mod extension.
                        string copyModFile = Path.GetFullPath(realDir) + "\\" + NewModelNo + ".mod";

                        //用编辑器打开新模型文件
                        if (FileHelper.FileExists(copyModFile))
                        {
                            DispatcherHelper.UIDispatcher.Invoke(() =>
                            {
                                DocumentDispatcher.OpenDocument(DocumentViewModelBase.DocumentType.NONMEM, "EditorGroupArea", copyModFile);
                                Editor.UpdateExtWorkflowItem(copyModFile);
                            });

                            // Set after the synchronous Invoke returns, so the document is already
                            // open when the flag becomes true.
                            PsNRunRecords.PressOKFlag = true;
                        }
                        else
                        {
                            DispatcherHelper.UIDispatcher.Invoke(() =>
                            {
                                // A non-empty result without the expected file still counts as
                                // failure: the flag is cleared and the user is told to run the
                                // update manually.
                                PsNRunRecords.PressOKFlag = false;
                                DialogParameters p = new DialogParameters();
                                p.Header = Translation._("错误");
                                p.Content = Translation._("复制模型失败，请手动使用 PsN 的 update 命令复制模型文件。");
                                p.OkButtonContent = Translation._("确定");
                                p.Owner = Application.Current.MainWindow;
                                base.OpenAlertDialog(p);
                            });
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handling(ex);
            }

            ((args as RadWindow)).Close();
        }
        #endregion

        /// <summary>
        /// Returns false for null or empty input, and otherwise true if any of the listed
        /// command-line characters appears, including the double quote that delimits arguments.
        /// </summary>
        private static bool ContainsShellChars(string value)
        {
            return !string.IsNullOrEmpty(value) && value.IndexOfAny(new[] { '&', '|', '<', '>', '^', '"', '%' }) >= 0;
        }

        //获取新的模型名
        private string GetNewModelName(string directory)
        {
            // Scans the directory for .ctl and .mod files named run plus a number, and returns run
            // followed by one more than the highest number, or run1 when none is found.
            string newName = String.Empty;
            string digitsPattern = "[0-9]+";    //正则表达式：非负整数
            string getNewNum = "";   //符合条件的字符数
            int getMaxNum = 0;    //符合条件的最大数值
            
            try
            {
                foreach (FileInfo fileInfo in FileHelper.GetFiles(directory))
                {
                    // String.Equals compares case-sensitively, so files ending in .MOD or .CTL are
                    // not counted.
                    if (fileInfo.Extension.Equals(".ctl") || fileInfo.Extension.Equals(".mod"))
                    {
                        if (fileInfo.Name.StartsWith("run") && RegexHelper.IsMatch(fileInfo.Name, digitsPattern))
                        {
                            // The number is the digit sequence RegexHelper.GetMatchValue extracts;
                            // for example, run3.mod and run12.ctl give a maximum of 12 and the
                            // result run13.
                            getNewNum = RegexHelper.GetMatchValue(fileInfo.Name, digitsPattern);
                            //比较得到最大值
                            if (Int32.Parse(getNewNum) > getMaxNum)
                            {
                                getMaxNum = Int32.Parse(getNewNum);
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreadable directory or digits too large for
                // Int32.Parse, stops the scan and keeps the maximum found so far.
                ExceptionHandler.Handling(ex);
            }
            // A maximum of zero, including one from a file such as run0.mod, falls through to
            // run1.
            if (getMaxNum >= 1)
            {
                newName = "run" + (getMaxNum + 1);
            }
            else
            {
                newName = "run1";
            }
            
            return newName;
        }
    }
}
