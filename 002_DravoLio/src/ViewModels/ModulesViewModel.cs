/*
 * Backs a dialog that starts PsN and workflow runs: it holds the user's module choice,
 * command-line arguments and output settings, and on OK hands them to a command runner or sends
 * them as MvvmLight messenger notifications. The constructor creates the three commands, turns
 * plot generation on by default, then loads four PsN help texts from the user app-data folder into
 * Common. OKHandler chooses a path from OutputRunrecordMode,
 * EnvironmentManager.DravolioEnvironment.WfnEnabled and the module indexes. JoinPsnExecuteArgument
 * rewrites the argument text for each submodule before sending it. VariableHelpHandler searches
 * the loaded help texts to fill a glyph's tooltip with the entry for one option.
 */
using System;
using System.Text.RegularExpressions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DravoLio.Factorys;
using DravoLio.Factorys.Services;
using DravoLio.Managers;
using DravoLio.Managers.Services;
using DravoLio.Services;
using DravoLio.Services.Logics;
using DravoLio.ViewModels;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;
using Microsoft.Win32;

using Telerik.Windows.Controls.Docking;
using Button = System.Windows.Controls.Button;
using Telerik.Windows.Controls;
using DravoLio.Startup.Localization.Languages;
using static DravoLio.Managers.EnvironmentManager;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using System.Windows;
using System.Windows.Controls;

using NGettext.Wpf;
using static NGettext.Wpf.Translation;


namespace DravoLio.ViewModels
{
    public class ModulesViewModel : ViewModelBase
    {
        /// <summary>
        /// Module and submodule indexes are stored as strings and compared with literals such as
        /// "0" and "1" in OKHandler and JoinPsnExecuteArgument.
        /// </summary>
        private string _selectedModuleIndex;
        private string _selectedSubModuleIndex;
        private string _selectedFileName;
        private string _selectedFilePath;
        private string _wfnBootstrapArguments;
        private string _psnExecuteArguments;
        private string _psnVpcOutputDirectory;
        private string _psnNpcOutputDirectory;
        private bool _psnVpcGeneratePlot;
        /// <summary>
        /// Zero selects the direct path in OKHandler, which runs the arguments as a command and
        /// opens the run-record result file; any other value goes through the workflow or PsN
        /// message path.
        /// </summary>
        private int _outputRunrecordMode;
        private string _variableHelpToolTip;
        /// <summary>
        /// InitData sets this through the field, so no change notification is raised while the
        /// object is still being built.
        /// </summary>
        private bool _oKIsEnabled;

        public ModulesViewModel()
        {
            InitCommands();
            // The plot default is written to the field rather than the property, so construction
            // raises no PropertyChanged.
            this._psnVpcGeneratePlot = true;
            InitData();
        }

        public string CommonId { get; set; }
        public string CommonTime { get; set; }
        public string CommonDv { get; set; }
        public string CommonModel { get; set; }

        /// <summary>
        /// The document opened after a direct run, when OutputRunrecordMode is 0.
        /// </summary>
        public string PsnRunrecordResFilePath { get; set; }

        public RelayCommand<object> CancelCommand { get; set; }
        public RelayCommand<object> OKCommand { get; set; }
        public RelayCommand<object> VariableHelpCommand { get; set; }

        /// <summary>
        /// Each setter in this group compares first, so assigning an equal value raises no
        /// PropertyChanged; this one is filled by JoinPsnExecuteArgument for submodule "0".
        /// </summary>
        public string PsnVpcOutputDirectory
        {
            get { return _psnVpcOutputDirectory; }
            set
            {
                if (_psnVpcOutputDirectory != value)
                {
                    _psnVpcOutputDirectory = value;
                    OnPropertyChanged(nameof(PsnVpcOutputDirectory));
                }
            }
        }

        /// <summary>
        /// Filled by JoinPsnExecuteArgument for submodule "1" from the -directory= value.
        /// </summary>
        public string PsnNpcOutputDirectory
        {
            get { return _psnNpcOutputDirectory; }
            set
            {
                if (_psnNpcOutputDirectory != value)
                {
                    _psnNpcOutputDirectory = value;
                    OnPropertyChanged(nameof(PsnNpcOutputDirectory));
                }
            }
        }

        /// <summary>
        /// Copied to Plots.PsnVpcGeneratePlot at the end of every OK, whichever branch ran.
        /// </summary>
        public bool PsnVpcGeneratePlot
        {
            get { return _psnVpcGeneratePlot; }
            set
            {
                if (_psnVpcGeneratePlot != value)
                {
                    _psnVpcGeneratePlot = value;
                    OnPropertyChanged(nameof(PsnVpcGeneratePlot));
                }
            }
        }

        public string SelectedModuleIndex
        {
            get { return _selectedModuleIndex; }
            set
            {
                if (_selectedModuleIndex != value)
                {
                    _selectedModuleIndex = value;
                    OnPropertyChanged(nameof(SelectedModuleIndex));
                }
            }
        }

        public string SelectedSubModuleIndex
        {
            get { return _selectedSubModuleIndex; }
            set
            {
                if (_selectedSubModuleIndex != value)
                {
                    _selectedSubModuleIndex = value;
                    OnPropertyChanged(nameof(SelectedSubModuleIndex));
                }
            }
        }

        public string SelectedFileName
        {
            get { return _selectedFileName; }
            set
            {
                if (_selectedFileName != value)
                {
                    _selectedFileName = value;
                    OnPropertyChanged(nameof(SelectedFileName));
                }
            }
        }

        public string SelectedFilePath
        {
            get { return _selectedFilePath; }
            set
            {
                if (_selectedFilePath != value)
                {
                    _selectedFilePath = value;
                    OnPropertyChanged(nameof(SelectedFilePath));
                }
            }
        }

        public string WfnBootstrapArguments
        {
            get { return _wfnBootstrapArguments; }
            set
            {
                if (_wfnBootstrapArguments != value)
                {
                    _wfnBootstrapArguments = value;
                    OnPropertyChanged(nameof(WfnBootstrapArguments));
                }
            }
        }

        public string PsnExecuteArguments
        {
            get { return _psnExecuteArguments; }
            set
            {
                if (_psnExecuteArguments != value)
                {
                    _psnExecuteArguments = value;
                    OnPropertyChanged(nameof(PsnExecuteArguments));
                }
            }
        }

        public int OutputRunrecordMode
        {
            get { return _outputRunrecordMode; }
            set
            {
                if (_outputRunrecordMode != value)
                {
                    _outputRunrecordMode = value;
                    OnPropertyChanged(nameof(OutputRunrecordMode));
                }
            }
        }

        public string VariableHelpToolTip
        {
            get { return _variableHelpToolTip; }
            set
            {
                if (_variableHelpToolTip != value)
                {
                    _variableHelpToolTip = value;
                    OnPropertyChanged(nameof(VariableHelpToolTip));
                }
            }
        }

        public bool OKIsEnabled
        {
            get { return _oKIsEnabled; }
            set
            {
                if (_oKIsEnabled != value)
                {
                    _oKIsEnabled = value;
                    OnPropertyChanged(nameof(OKIsEnabled));
                }
            }
        }

        #region ==============================Method==============================
        /// <summary>
        /// Each command passes its CommandParameter unchanged to the matching private handler.
        /// </summary>
        private void InitCommands()
        {
            OKCommand = new RelayCommand<object>(x =>
            {
                OKHandler(x);
            });

            CancelCommand = new RelayCommand<object>(x =>
            {
                CancelHandler(x);
            });

            VariableHelpCommand = new RelayCommand<object>(x =>
            {
                VariableHelpHandler(x);
            });
        }

        /// <summary>
        /// Marks the footer busy and selects the terminal pane, then takes one of three branches.
        /// If OutputRunrecordMode is 0, it runs PsnExecuteArguments in the default working
        /// directory and opens PsnRunrecordResFilePath. Otherwise, if WfnEnabled is true, module 0
        /// with submodule 0 sends the bootstrap arguments and module 1 goes through
        /// JoinPsnExecuteArgument; if it is false, only module 0 does. Any other combination runs
        /// nothing but still copies the plot flag and closes the window.
        /// </summary>
        private void OKHandler(object args)
        {
            Footer.IsBusy = true;
            Footer.BusyContent = DravoLio.Startup.Localization.Languages.Modules.Resources.Runing;
            Terminal.TerminalPaneSelected = true;
            if (OutputRunrecordMode == 0)
            {
                CmdHelper.ExecuteCmd(PsnExecuteArguments, EnvironmentManager.DravolioEnvironment.DefaultWorkingDirectory);
                DocumentDispatcher.OpenDocument(PsnRunrecordResFilePath);
            }
            else if (EnvironmentManager.DravolioEnvironment.WfnEnabled)
            {
                if (SelectedModuleIndex.Equals("0") && SelectedSubModuleIndex.Equals("0"))
                {
                    // Receivers registered for the "WfnExecute" token get the bootstrap argument
                    // text as typed; backslashes are not doubled on this path.
                    Messenger.Default.Send(new NotificationMessage<string>(this, WfnBootstrapArguments, "WfnExecute"));
                    Editor.UpdateExtWorkflowItem(SelectedFilePath);
                }
                if (SelectedModuleIndex.Equals("1"))
                {
                    JoinPsnExecuteArgument();
                }
            }
            else if (SelectedModuleIndex.Equals("0"))
            {
                JoinPsnExecuteArgument();
            }

            Plots.PsnVpcGeneratePlot = PsnVpcGeneratePlot;

            // The window closes only when the window itself was passed as the command parameter;
            // any other parameter leaves it open.
            if (args is RadWindow window) window.Close(); 
        }

        /// <summary>
        /// Adjusts PsnExecuteArguments for the current submodule, then always sends the result as a
        /// "PsnExecute" message and updates the workflow item for SelectedFilePath. Submodules 7 to
        /// 12, and any value without a case such as "2", pass the text through unchanged.
        /// </summary>
        private void JoinPsnExecuteArgument()
        {
            switch (SelectedSubModuleIndex)
            {
                // Backslashes are doubled first and the -directory= value is then read from the
                // doubled text. For example, "-directory=C:\runs\vpc1 -samples=200" becomes
                // "-directory=C:\\runs\\vpc1 -samples=200", and PsnVpcOutputDirectory gets
                // "C:\\runs\\vpc1" with doubled backslashes.
                case "0":
                    // Assigning the property raises PropertyChanged, so a bound view also shows
                    // the doubled form.
                    if (PsnExecuteArguments.Contains(@"\"))
                        PsnExecuteArguments = PsnExecuteArguments.Replace(@"\", @"\\");
                    // The pattern takes the value after -directory= up to whitespace or end of
                    // text.
                    if (RegexHelper.IsMatch(PsnExecuteArguments, @"(?<=-directory=)\S+(?=\s|$)"))
                        PsnVpcOutputDirectory = RegexHelper.GetMatchValue(PsnExecuteArguments, @"(?<=-directory=)\S+(?=\s|$)");
                    break;

                case "1":
                    if (PsnExecuteArguments.Contains(@"\"))
                        PsnExecuteArguments = PsnExecuteArguments.Replace(@"\", @"\\");
                    // This pattern excludes hyphens, so "-directory=out-2 " does not match: the
                    // match has to stop at the hyphen, where the lookahead needs whitespace or end
                    // of text. PsnNpcOutputDirectory then keeps its previous value.
                    if (RegexHelper.IsMatch(PsnExecuteArguments, @"(?<=-directory=)[^-\s]+(?=\s|$)"))
                        PsnNpcOutputDirectory = RegexHelper.GetMatchValue(PsnExecuteArguments, @"(?<=-directory=)[^-\s]+(?=\s|$)");
                    break;

                // Submodules 3 and 6 only double backslashes; they capture no output directory.
                case "3":
                    if (PsnExecuteArguments.Contains(@"\"))
                        PsnExecuteArguments = PsnExecuteArguments.Replace(@"\", @"\\");
                    break;

                case "6":
                    if (PsnExecuteArguments.Contains(@"\"))
                        PsnExecuteArguments = PsnExecuteArguments.Replace(@"\", @"\\");
                    break;

                // These cases leave the argument text as typed.
                case "7":break;
                case "8":break;
                case "9":break;
                case "10":break;
                case "11":break;
                case "12":break;
            }
            // Sent with this view model as the sender; the text carries whatever rewriting the
            // matching case did.
            Messenger.Default.Send(new NotificationMessage<string>(this, PsnExecuteArguments, "PsnExecute"));
            Editor.UpdateExtWorkflowItem(SelectedFilePath);
        }

        /// <summary>
        /// Expects the RadWindow itself as the command parameter and closes it without running
        /// anything.
        /// </summary>
        private void CancelHandler(object args)
        {
            (args as RadWindow).Close();
        }

        /// <summary>
        /// Each help file is read only if it exists, so a missing file leaves its Common text as it
        /// was. VariableHelpHandler then shows its alert for as long as any of the four texts is
        /// empty.
        /// </summary>
        private void InitData()
        {
            // All four paths are under DravoLio-Studio\psn-docs in the user application-data
            // folder.
            string vpcHelpFilePath = EnvironmentConstants.USER_APP_DATA_DIC + @"\DravoLio-Studio\psn-docs\vpc_help.txt";
            string bootstrapHelpFilePath = EnvironmentConstants.USER_APP_DATA_DIC + @"\DravoLio-Studio\psn-docs\bootstrap_help.txt";
            string runrecordHelpFilePath = EnvironmentConstants.USER_APP_DATA_DIC + @"\DravoLio-Studio\psn-docs\runrecord_help.txt";
            string psnOptionFilePath = EnvironmentConstants.USER_APP_DATA_DIC + @"\DravoLio-Studio\psn-docs\psn_options.txt";
            if (FileHelper.FileExists(vpcHelpFilePath))
                Common.VpcHelpText = FileHelper.ReadTextFile(vpcHelpFilePath);
            if (FileHelper.FileExists(bootstrapHelpFilePath))
                Common.BootstrapHelpText = FileHelper.ReadTextFile(bootstrapHelpFilePath);
            if (FileHelper.FileExists(runrecordHelpFilePath))
                Common.RunrecordHelpText = FileHelper.ReadTextFile(runrecordHelpFilePath);
            if (FileHelper.FileExists(psnOptionFilePath))
                Common.PsnOptionText = FileHelper.ReadTextFile(psnOptionFilePath);
            // OK starts enabled whether or not any help file was found.
            _oKIsEnabled = true;
        }

        /// <summary>
        /// 命令工具提示
        /// </summary>
        /// <param name="args">参数</param>

        private void VariableHelpHandler(object args)
        {
            // The tooltip event's OriginalSource must be a RadGlyph whose Name encodes the lookup
            // as prefix_option or prefix_word_word, where the prefix is vpc, bootstrap or
            // runrecord.
            Telerik.Windows.Controls.RadGlyph radGlyph = ((System.Windows.Controls.ToolTipEventArgs)args).OriginalSource as Telerik.Windows.Controls.RadGlyph;
            string[] resourceNameArray = radGlyph.Name.Split('_');
            string esultRegex = string.Empty;
            // With three parts the option keeps its underscore: "vpc_auto_bin" builds
            // ^-auto_bin=.+\n(^ {3}.+\n)+, which matches an option line followed by one or more
            // lines indented by three spaces. "runrecord_res_file" or any name ending in res_file
            // is matched without the leading hyphen.
            if(resourceNameArray.Length == 3)
            {
                esultRegex = @"^-" + resourceNameArray[1] + @"_" + resourceNameArray[2] + @"=.+\n(^ {3}.+\n)+";
                if (resourceNameArray[1] == "res" && resourceNameArray[2] == "file")
                    esultRegex = @"^" + resourceNameArray[1] + @"_" + resourceNameArray[2] + @"=.+\n(^ {3}.+\n)+";
            }
            else
            {
                // A two-part name uses its second part alone, so "vpc_samples" searches for
                // ^-samples=. A name with four or more parts also comes here and uses only its
                // second part.
                esultRegex = @"^-" + resourceNameArray[1] + @"=.+\n(^ {3}.+\n)+";
            }
            // Multiline lets ^ match at the start of each line. Every matched line must end in \n,
            // so an entry on the last line of a text with no trailing newline is not found.
            Regex regex = new Regex(esultRegex, RegexOptions.Multiline);

            // Every lookup needs all four help texts loaded. If any is empty, no tooltip is set
            // and a translated alert asks the user to check that the PsN help files are installed.
            if (!string.IsNullOrEmpty(Common.VpcHelpText) && !string.IsNullOrEmpty(Common.BootstrapHelpText) && !string.IsNullOrEmpty(Common.RunrecordHelpText) && !string.IsNullOrEmpty(Common.PsnOptionText))
            {
                // The prefix decides which help text is searched first, and PsnOptionText is the
                // fallback. If neither matches, or the prefix is none of the three, the tooltip
                // stays as it was; only the first match becomes the tooltip.
                if (resourceNameArray[0].Equals("vpc"))
                {
                    if (regex.IsMatch(Common.VpcHelpText))
                        radGlyph.ToolTip = regex.Match(Common.VpcHelpText).Value;
                    else if (regex.IsMatch(Common.PsnOptionText))
                        radGlyph.ToolTip = regex.Match(Common.PsnOptionText).Value;
                }
                else if (resourceNameArray[0].Equals("bootstrap"))
                {
                    if (regex.IsMatch(Common.BootstrapHelpText))
                        radGlyph.ToolTip = regex.Match(Common.BootstrapHelpText).Value;
                    else if (regex.IsMatch(Common.PsnOptionText))
                        radGlyph.ToolTip = regex.Match(Common.PsnOptionText).Value;
                }
                else if (resourceNameArray[0].Equals("runrecord"))
                {
                    if (regex.IsMatch(Common.RunrecordHelpText))
                        radGlyph.ToolTip = regex.Match(Common.RunrecordHelpText).Value;
                    else if (regex.IsMatch(Common.PsnOptionText))
                        radGlyph.ToolTip = regex.Match(Common.PsnOptionText).Value;
                }
            }
            else
                PopupAlertUI(_("请确保您的 PsN 正确安装帮助文件：尝试在命令行中执行 vpc -help。"), "信息");
        }
        #endregion
    }
}
