/*
 * Runs application start-up as a chain of static stages that share one flag set. InitMode runs
 * only while no flag is set. Each later stage runs only once the flag it depends on is present,
 * then ORs in its own flag, so a call made out of order does nothing. Along the way the stages
 * load the project or global environment from the archive path, merge the WPF theme resources and
 * prepare the config files. They also run an elevated batch script, start a 30-second keep-alive
 * timer that restarts the background EBT service, and import licensed algorithm modules over
 * XML-RPC on the local EBT port. Finally they validate, recover and upgrade the project archive.
 * All members are static, so the state is shared by the whole process.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Linq;
using System.Text;
using System.Linq;
using System.Timers;
using System.Threading;
using System.Threading.Tasks;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using DravoLio.Models.EnvironmentService;
using DravoLio.Utilities.Helpers;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Handlers;

using NLog;
using NGettext.Wpf;
using Telerik.Windows.Controls;

using CookComputing.XmlRpc;
using System.IO.Compression;
using DravoLio.Views;
using DravoLio.ViewModels;
using System.Windows;
using System.Windows.Media;

namespace DravoLio.Managers
{
    public class EnvironmentManager
    {
        /// <summary>
        /// The leading and trailing backslashes let this fragment sit between a base folder and a
        /// file name without adding separators.
        /// </summary>
        public const string DRAVOLIO_FOLDER = "\\DravoLio-Studio\\";
        public const string DRAVOLIO_LOCAL_CONFIG_FILENAME = "dravolio-config.json";
        public const string DRAVOLIO_LOCAL_KEYMAP_FILENAME = "keymap.json";
        public const string ChinaCultureName = "zh-CN";
        public const string EnglishCultureName = "en-US";
        private const string DRAVOLIO_CONFIG_FILE = "Startup\\Config\\KeyMap.json";
        private const string DRAVOLIO_KEYMAP_FILE = "Startup\\Config\\DravoLioConfig.json";

        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private static Dictionary<string, string> _fileCopyList = new Dictionary<string, string>();
        private static List<string> _echoList = new List<string>();
        private static List<string> _regList = new List<string>();

        /// <summary>
        /// Public so other code can reach the keep-alive timer; StartTimerForEbt sets it up and
        /// TimersTimer_Elapsed handles its ticks.
        /// </summary>
        public static System.Timers.Timer EbtTimer = new System.Timers.Timer();

        /// <summary>
        /// The one holder of the start-up flags: every stage reads it and ORs its bit into it, and
        /// the public State property exposes it read-only.
        /// </summary>
        private static EnvironmentStateManager stateManager = new EnvironmentStateManager();

        /// <summary>
        /// Each stage owns one bit: InitMode 1, InitTheme 2, InitConfigFile 4, UpdateConfigFile 8,
        /// InitEbtTimer 16, StartEbt 32, InitAlgorithm 64, InitOthers 128. ConfigReady is 31, so
        /// HasFlag(ConfigReady) is true only when all five configuration bits are set. Complete is
        /// 255, every bit.
        /// </summary>
        [Flags]
        public enum EnvironmentState
        {
            InitMode = (1 << 0),
            InitTheme = (1 << 1),
            InitConfigFile = (1 << 2),
            UpdateConfigFile = (1 << 3),
            InitEbtTimer = (1 << 4),
            ConfigReady = (InitMode | InitTheme | InitConfigFile | UpdateConfigFile | InitEbtTimer),
            StartEbt = (1 << 5),
            InitAlgorithm = (1 << 6),
            InitOthers = (1 << 7),
            Complete = (StartEbt | InitAlgorithm | InitOthers | ConfigReady),
        }

        /// <summary>
        /// Keeps the flag value in one instance so that all stages mutate the same State; it starts
        /// at 0, meaning no stage has run, which is what InitMode tests.
        /// </summary>
        class EnvironmentStateManager
        {
            public EnvironmentState State { get; set; }

            public EnvironmentStateManager()
            {
                State = 0;
            }
        }

        public static EnvironmentState State
        {
            get
            {
                return stateManager.State;
            }
        }

        /// <summary>
        /// True when either the system or the user local config file is missing, so a single absent
        /// file already counts as a first install.
        /// </summary>
        public static bool IsFirstInstall
        {
            get
            {
                if (!File.Exists(SystemEnvironmentSingleton.GetLocalConfigFilePath)
                    || !File.Exists(UserEnvironmentSingleton.GetLocalConfigFilePath))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Filled by InitMode from DravoLioEnvironment.GetInstance() and null before that, so
        /// InitTheme and InitPsNDocs rely on InitMode having run first.
        /// </summary>
        private static DravoLioEnvironment _dravolioEnvironment = null;//环境单例模型
        public static DravoLioEnvironment DravolioEnvironment
        {
            get
            {
                return _dravolioEnvironment;
            }
        }

        /// <summary>
        /// ORed with each module import result in LoadAlgorithmModule, so it turns true if any one
        /// module loads; the code here never sets it back to false.
        /// </summary>
        private static bool _hasAlgorithmModule = false;
        public static bool HasAlgorithmModule
        {
            get
            {
                return _hasAlgorithmModule;
            }
        }

        //初始化得到当前项目的模式
        private static EnvironmentMode _currentEnvironmentMode = EnvironmentMode.UnSelected;
        public static EnvironmentMode CurrentEnvironmentMode
        {
            get
            {
                return _currentEnvironmentMode;
            }
        }

        /// <summary>
        /// Written into upgraded project files. CheckAndUpdateProjectVersion compares the
        /// manifest.xml version against it: a manifest at 1.2 leads to an upgrade and one at 1.4 is
        /// refused in Project mode.
        /// </summary>
        public static double ProjectVersion
        {
            get
            {
                return 1.3; //项目文件版本
            }
        }

        private static string _zipFilePath;
        public static string ZipFilePath
        {
            get
            {
                return _zipFilePath;
            }
        }

        //设置当前值是否为初始化后启动
        public static bool IsFirstStart
        {
            get; set;
        }

        /// <summary>
        /// Set only in Project mode, to the folder holding the project archive; in any other mode
        /// it stays null.
        /// </summary>
        private static string _projectWorkingDirectory;
        public static string ProjectWorkingDirectory
        {
            get
            {
                return _projectWorkingDirectory;
            }
        }

        private static string UserEnvironmentFolder
        {
            get
            {
                return EnvironmentConstants.USER_APP_DATA_DIC;
            }
        }

        #region Environment Methods Complete
        //初始化项目模式，如果文件不存在则创建环境
        public static void InitMode(EnvironmentMode mode, string zipFilePath)
        {
            // Acts only on the first stage call, while no flag is set; any later call, even with
            // another mode or path, is ignored.
            if (State == 0)
            {
                _zipFilePath = zipFilePath;
                _logger.Info($"项目路径：{zipFilePath}");
                _dravolioEnvironment = DravoLioEnvironment.GetInstance();
                _logger.Info($"运行模式：{mode}");
                if (mode == EnvironmentMode.Project)
                {
                    // In Project mode a missing archive is first created by
                    // ProjectEnvironment.Init. The working directory is then taken from the path,
                    // so D:\p\demo.masproj gives D:\p.
                    if (!FileHelper.FileExists(zipFilePath))
                    {
                        ProjectEnvironment _projectEnvironment = new ProjectEnvironment();
                        _projectEnvironment.Init(zipFilePath);
                        _logger.Debug("初次安装");
                    }
                    // 文件路径即为项目工作路径
                    _projectWorkingDirectory = Path.GetDirectoryName(zipFilePath);
                }
                else
                {
                    // Any mode other than Project creates a missing archive through
                    // GlobalEnvironment.Init and leaves ProjectWorkingDirectory unset.
                    if (!FileHelper.FileExists(zipFilePath))
                    {
                        GlobalEnvironment _globalEnvironment = new GlobalEnvironment();
                        _globalEnvironment.Init(zipFilePath);

                        _logger.Debug("初次安装");
                    }
                }

                // Mode and flag are stored last; CheckAndUpdateProjectVersion,
                // UpdateProjectVersion and ValidateProjectCompleteable later branch on this mode.
                _currentEnvironmentMode = mode;
                stateManager.State |= EnvironmentState.InitMode;
            }
        }

        //InitMode -> InitTheme
        public static void InitTheme()
        {
            // Needs InitMode because _dravolioEnvironment supplies the theme and the language;
            // without that flag nothing is merged and InitTheme stays unset.
            if (stateManager.State.HasFlag(EnvironmentState.InitMode))
            {
                //增加字体
                _logger.Debug("加入 font  字体");
                AddFont();
                _logger.Debug("加载主题资源文件");
                // Both branches do the same four things for their variant: load the palette
                // preset, merge the theme style and the theme resources, record one entry naming
                // the theme, and switch the icon set.
                if (_dravolioEnvironment.CurrrentTheme == Theme.Dark)
                {
                    //资源合并一次即可，之后切换主题不需要重新合并资源
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Dark);

                    ResourceDictionary dark = new ResourceDictionary();
                    dark.Source = new Uri("/Views/Style/Dark.xaml", UriKind.RelativeOrAbsolute);

                    ResourceDictionary resourceDark = new ResourceDictionary();
                    resourceDark.Source = new Uri("/Views/Resources/Dark/Style_Resources.xaml", UriKind.RelativeOrAbsolute);

                    App.Current.Resources.MergedDictionaries.Add(dark);
                    App.Current.Resources.MergedDictionaries.Add(resourceDark);


                    // A new dictionary replaces any earlier one, so it only ever holds the entry
                    // for the theme just loaded.
                    _dravolioEnvironment.CurrrentThemeDictionary = new Dictionary<string, string>();
                    _dravolioEnvironment.CurrrentThemeDictionary.Add("Dark", "暗色主题");
                    IconSources.ChangeIconsSet(IconsSet.Dark);
                }
                else
                {
                    VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Light);

                    ResourceDictionary light = new ResourceDictionary();
                    light.Source = new Uri("/Views/Style/Light.xaml", UriKind.RelativeOrAbsolute);

                    ResourceDictionary resourceLight = new ResourceDictionary();
                    resourceLight.Source = new Uri("/Views/Resources/Light/Style_Resources.xaml", UriKind.RelativeOrAbsolute);

                    App.Current.Resources.MergedDictionaries.Add(light);
                    App.Current.Resources.MergedDictionaries.Add(resourceLight);
                    _dravolioEnvironment.CurrrentThemeDictionary = new Dictionary<string, string>();
                    _dravolioEnvironment.CurrrentThemeDictionary.Add("Light", "浅色主题");

                    IconSources.ChangeIconsSet(IconsSet.Light);
                }

                //加载基础控件的各种样式
                ResourceDictionary textBaseStyle = new ResourceDictionary();
                textBaseStyle.Source = new Uri("/Views/Style/TextBase.xaml", UriKind.RelativeOrAbsolute);

                ResourceDictionary textControlStyle = new ResourceDictionary();
                textControlStyle.Source = new Uri("/Views/Style/TextControl.xaml", UriKind.RelativeOrAbsolute);

                ResourceDictionary windowStyle = new ResourceDictionary();
                windowStyle.Source = new Uri("/Views/Style/Window.xaml", UriKind.RelativeOrAbsolute);

                ResourceDictionary buttonStyle = new ResourceDictionary();
                buttonStyle.Source = new Uri("/Views/Style/Button.xaml", UriKind.RelativeOrAbsolute);

                ResourceDictionary layoutStyle = new ResourceDictionary();
                layoutStyle.Source = new Uri("/Views/Style/Layout.xaml", UriKind.RelativeOrAbsolute);

                // WPF searches merged dictionaries from the last one added back to the first.
                // These shared control styles, and the custom control style added after them,
                // therefore win over equal keys in the theme dictionaries merged above.
                App.Current.Resources.MergedDictionaries.Add(textBaseStyle);
                App.Current.Resources.MergedDictionaries.Add(textControlStyle);
                App.Current.Resources.MergedDictionaries.Add(windowStyle);
                App.Current.Resources.MergedDictionaries.Add(buttonStyle);
                App.Current.Resources.MergedDictionaries.Add(layoutStyle);

                ResourceDictionary customControlStyle = new ResourceDictionary();
                customControlStyle.Source = new Uri("/Views/Resources/GeneralStyle/CustomControlStyle.xaml", UriKind.RelativeOrAbsolute);
                App.Current.Resources.MergedDictionaries.Add(customControlStyle);

                // Only an exact "zh-CN" picks the Chinese UI font; any other value, null included,
                // gets Segoe UI, and the size of 12 applies either way.
                if (_dravolioEnvironment.CurrrentLanguage == "zh-CN")
                {
                    VisualStudio2013Palette.Palette.FontFamily = new FontFamily("微软雅黑");
                }
                else
                {
                    VisualStudio2013Palette.Palette.FontFamily = new FontFamily("Segoe UI");
                }
                VisualStudio2013Palette.Palette.FontSize = 12;
                stateManager.State |= EnvironmentState.InitTheme;
            }

        }
        //InitTheme -> InitConfigFile
        public static void InitConfigFile()
        {
            // Guarded by InitMode rather than InitTheme, so it can run whether or not the theme
            // loaded; it prepares the system and user access points that UpdateConfigFile then
            // updates.
            if (stateManager.State.HasFlag(EnvironmentState.InitMode))
            {
                SystemEnvironmentSingleton.GetInstance().InitGlobalAccessPoint();
                UserEnvironmentSingleton.GetInstance().InitGlobalAccessPoint();
                stateManager.State |= EnvironmentState.InitConfigFile;
            }
        }

        //InitConfig -> UpdateConfigFile
        public static void UpdateConfigFile()
        {
            // Order matters here. The system environment is updated and its config file written
            // before its batch lines are fetched. Those lines go to ExecuteScriptFile, which
            // starts an elevated script without waiting for it, and only then is the user
            // environment updated.
            if (stateManager.State.HasFlag(EnvironmentState.InitConfigFile))
            {
                SystemEnvironmentSingleton systemEnvironment = SystemEnvironmentSingleton.GetInstance();
                systemEnvironment.Update();
                systemEnvironment.InitConfigFile();

                //在进入安装界面之前，需要将一些必要的注册文件和dll复制到指定目录
                ExecuteScriptFile(systemEnvironment.GetBatLineList());

                UserEnvironmentSingleton userEnvironment = UserEnvironmentSingleton.GetInstance();
                userEnvironment.Update();

                stateManager.State |= EnvironmentState.UpdateConfigFile;
            }
        }
        /// <summary>
        /// 开启ebt定时器
        /// </summary>
        public static void InitEbtTimer()
        {
            // Only the UpdateConfigFile flag is checked, and StartTimerForEbt subscribes its
            // Elapsed handler on each call that gets through.
            if (stateManager.State.HasFlag(EnvironmentState.UpdateConfigFile))
            {
                _logger.Debug("启动后台服务监听器");
                StartTimerForEbt();
                stateManager.State |= EnvironmentState.InitEbtTimer;
            }
        }

        public static void InitOthers()
        {
            // Steps run in order and stop at the first failure: write the psn help files, validate
            // the archive, then check or upgrade its version. Only a Project that passes both
            // checks is added to the recent-files history.
            if (stateManager.State.HasFlag(EnvironmentState.InitEbtTimer))
            {
                InitPsNDocs();

                //校验项目文件完整性
                if (!ValidateProjectCompleteable(ZipFilePath))
                {
                    // ValidateProjectCompleteable may already have set InitOthers after a
                    // successful recovery, so returning here does not always leave that flag
                    // clear.
                    _logger.Debug("校验项目文件完整性失败");
                    return;
                }

                //校验项目文件版本号并升级
                if (!CheckAndUpdateProjectVersion())
                {
                    _logger.Debug("检查更新项目版本失败");
                    return;
                }

                //校验通过，更新打开工程历史记录
                if (CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    RecentFileHelper.UpdateRecentProjFileLines(ZipFilePath);
                }

                stateManager.State |= EnvironmentState.InitOthers;
            }
        }


        //检查项目版本号，对项目进行升级更新
        private static bool CheckAndUpdateProjectVersion()
        {
            //manifest.xml 记录项目文件的版本号
            var manifestXmlContent = ProjectHelper.GetInstance().Open(ZipFilePath, "manifest.xml");
            // Null means manifest.xml could not be read from the archive, and the project then
            // fails the version check.
            if (manifestXmlContent == null)
            {
                _logger.Debug("manifest.xml 文件读取失败");
                return false;
            }

            var attr = manifestXmlContent.Root.Attribute("version");
            if (attr == null)
            {
                _logger.Debug("manifest.xml 的根节点中没有version");
                return false;
            }

            // There are three cases. A lower version in Project mode asks the user, a higher one
            // in Project mode is refused, and a lower one in Global mode upgrades silently. An
            // equal version, or a higher one in Global mode, passes unchanged.
            var projectVersion = double.Parse(attr.Value);
            if (CurrentEnvironmentMode == EnvironmentMode.Project &&
                projectVersion < ProjectVersion)
            {
                var result = false;
                // The user's choice reaches result only through the Closed handler: OK runs
                // UpdateProjectVersion and takes its outcome, any other close gives false.
                RadWindow.Confirm(new DialogParameters
                {
                    Header = Translation._("警告"),
                    Content = Translation._("您正在打开一个低版本（或高版本）项目, 是否升级项目到当前版本? 升级项目将在项目文件夹下保留一份原有项目副本，下载安装对应版本的 DravoLio Studio 可打开原项目。"),
                    OkButtonContent = Translation._("确定"),
                    CancelButtonContent = Translation._("取消"),
                    Owner = System.Windows.Application.Current.MainWindow,
                    WindowStyle = (System.Windows.Style)App.Current.Resources["CustomizedWindowStyle"],
                    ContentStyle = (System.Windows.Style)App.Current.Resources["ConfirmContentStyle"],
                    Closed = (object sender, WindowClosedEventArgs e) =>
                    {
                        if (e.DialogResult == true)
                        {
                            result = UpdateProjectVersion();
                        }
                        else
                        {
                            result = false;
                        }
                    }
                });
                return result;
            }
            else if (CurrentEnvironmentMode == EnvironmentMode.Project &&
               projectVersion > ProjectVersion)
            {
                AlertWindow(Translation._("警告"), Translation._("当前版本的 DravoLio Studio 无法打开该项目文件，请安装最新版本。"));
                return false;
            }
            else if (CurrentEnvironmentMode == EnvironmentMode.Global &&
                projectVersion < ProjectVersion)
            {
                //升级项目不提示
                return UpdateProjectVersion();
            }
            return true;
        }

        private static bool UpdateProjectVersion()
        {
            try
            {
                // Project mode first keeps a backup beside the archive, then asks the EBT utils
                // endpoint to convert it. Global mode skips both and only rewrites the version
                // attributes.
                if (CurrentEnvironmentMode == EnvironmentMode.Project)
                {
                    // For example, demo.masproj is copied to demo.masproj.bak, or to
                    // demo.masproj.bak(1) when that name is already taken.
                    string backupFileName = ZipFilePath + ".bak";
                    if (File.Exists(backupFileName))
                    {
                        UpdateIndexOfFileName(ref backupFileName);
                    }

                    File.Copy(ZipFilePath, backupFileName, true);

                    var rpc = XmlRpcHandler.GetUtilsProxy();
                    rpc.Url = $"http://127.0.0.1:{Common.EbtPort}/utils";

                    XmlRpcStruct masprojConvertResult = rpc.UpgradeMasproj(ZipFilePath);

                    bool validateSuccess = XmlRpcHandler.ValidateXmlRpcResult(masprojConvertResult);
                    if (!validateSuccess)
                    {
                        string message;
                        // The failure struct holds messages keyed by culture names with
                        // underscores, so a UI culture of zh-CN looks up "zh_CN".
                        string threadUICultureName = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.Replace("-", "_");
                        message = ((string)((XmlRpcStruct)(masprojConvertResult)["message"])[threadUICultureName]);

                        AlertWindow(Translation._("错误"), message);
                        return false;
                    }
                }

                // Each of the three entries is rewritten only if it exists and its root has a
                // version attribute; other entries stay as they are.
                string[] files = new string[] { "manifest.xml", "workspace.xml", "assets.xml" };
                using (var zip = ZipFile.Open(ZipFilePath, ZipArchiveMode.Update))
                {
                    foreach (var name in files)
                    {
                        ZipArchiveEntry manifestEntry = zip.GetEntry(name);
                        if (manifestEntry != null)
                        {
                            Stream s = manifestEntry.Open();
                            var doc = LinqToXmlHelper.Load(s);
                            if (doc != null && doc.Root != null && doc.Root.Attribute("version") != null)
                            {
                                // The entry stream is closed before the entry is deleted. The
                                // edited XML is saved under the same name in the temp directory
                                // and added back as a new entry.
                                s.Close();
                                doc.Root.SetAttributeValue("version", ProjectVersion);

                                string manifestFilePath = Common.AllTempDirectory + name;
                                doc.Save(manifestFilePath);

                                manifestEntry.Delete();

                                ZipFileExtensions.CreateEntryFromFile(zip, manifestFilePath, name);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, in the backup, the RPC call or the archive rewrite, is logged,
                // shown in a message box and reported as false; a backup that was already made
                // remains.
                _logger.Debug(ex.Message);
                System.Windows.MessageBox.Show(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Appends an increasing counter in parentheses to the original name until no file has that
        /// name: if x.bak(1) exists too, the result is x.bak(2).
        /// </summary>
        private static void UpdateIndexOfFileName(ref string fileName)
        {
            string name = (string)(fileName.Clone());
            int i = 1;

            do
            {
                fileName = name + "(" + i + ")";
                i++;
            } while (File.Exists(fileName));
        }

        //校验项目文件的完整性
        private static bool ValidateProjectCompleteable(string projectFilePath)
        {
            string fileName = projectFilePath;

            // Both the archive check and the XML check must pass. On success BackUpMasproj takes a
            // fresh backup, which the failure path looks for on a later start.
            if (ProjectFileRecoveryHelper.ValidateMasproj(fileName, null, CurrentEnvironmentMode, true) &&
                ProjectFileRecoveryHelper.ValidateXmlInMasproj(fileName, CurrentEnvironmentMode, true))
            {
                _logger.Info("项目校验完整性成功");
                ProjectFileRecoveryHelper.BackUpMasproj(fileName);
                return true;
            }
            else
            {
                _logger.Info("项目校验完整性失败");

                AlertWindow(Translation._("错误"), Translation._("项目文件已损坏，正在尝试恢复..."));

                // Recovery is tried only when a backup named from PathToMD5 of the project path
                // exists in the temp directory.
                if (File.Exists(Common.AllTempDirectory + ProjectFileRecoveryHelper.PathToMD5(fileName)))
                {
                    if (ProjectFileRecoveryHelper.RecoveryMasproj(fileName))
                    {
                        AlertWindow(Translation._("信息"), Translation._("项目文件恢复成功"));
                        // A successful recovery sets InitOthers here while the method still
                        // returns false, so InitOthers skips its remaining steps yet the flag
                        // reads as set.
                        stateManager.State |= EnvironmentState.InitOthers;
                    }
                    else
                    {
                        AlertWindow(Translation._("信息"), Translation._("项目文件恢复失败"));
                    }
                }
                else
                {
                    AlertWindow(Translation._("信息"), Translation._("项目文件恢复失败"));

                    // With no backup, a Project-mode archive is deleted; in Global mode the file
                    // is kept.
                    if (CurrentEnvironmentMode == EnvironmentMode.Project)
                    {
                        File.Delete(ZipFilePath);
                    }
                }
                return false;
            }
        }
        //启动EBT
        public static void StartEbt()
        {
            // Needs all five configuration bits. The keep-alive timer calls this again when those
            // bits are already set, so each failed check starts the service once more.
            if (stateManager.State.HasFlag(EnvironmentState.ConfigReady))
            {
                _logger.Debug("启动Ebt");
                BackgroundServiceManager.Start("ebt");
                stateManager.State |= EnvironmentState.StartEbt;
            }
        }

        //校验算法模块
        public static void InitAlgorithm()
        {
            // LoadAlgorithmModule blocks the calling thread until the EBT environment endpoint
            // answers, so this flag is set only after the service is reachable.
            if (stateManager.State.HasFlag(EnvironmentState.StartEbt))
            {
                _logger.Debug("校验算法模块");
                LoadAlgorithmModule();
                stateManager.State |= EnvironmentState.InitAlgorithm;
            }
        }

        #endregion
        //增加font
        private static void AddFont()
        {
            // The 10-slot array receives the families found in the font file; CopyTo throws if
            // there are more than ten. Only the first family is registered, under the name
            // "fontello" for RadGlyph.
            string fontelloUri = AppDomain.CurrentDomain.BaseDirectory + "\\Views\\Resources\\Font\\fontello.ttf";
            FontFamily[] fontFamilies = new FontFamily[10];
            Fonts.GetFontFamilies(new Uri(fontelloUri)).CopyTo(fontFamilies, 0);

            if (fontFamilies[0] != null)
            {
                Telerik.Windows.Controls.RadGlyph.RegisterFont(fontFamilies[0], "fontello");
            }
        }

        #region welcome初始化最新热点
        /// <summary>
        /// Opens the SQLite store, deletes the entry with one title, inserts a news item under
        /// another, and closes the store again.
        /// </summary>
        private static void InitWelcome()
        {
            //启动下滑面板，即启动welcom界面，加载lastest news
            SQLiteHelper.InitSqlite();
            SQLiteHelper.DeleteDataByTitle("定量药理软件平台 DravoLio Studio 公测版发布");

            SQLiteHelper.InsertData(
                "定量药理软件平台 DravoLio Studio (Beta)发布",
                "定量药理学的运用可极大地提高了新药研发效率和成功率，已成为新药研发和科学审评的关键技术，国内有大量市场需求，但人才奇缺...",
                "12月 9, 2019",
                "https://www.vendor-news.example/blog/dravolio-studio-1/post/dravolio-studio-beta-1");

            SQLiteHelper.UninitSqlite();
        }


        #endregion

        private static void LoadAlgorithmModule()
        {
            // Only the "pk" and "be" modules are tried, and only when a release line is
            // configured.
            List<string> moduleKeyList = new List<string>() { "pk", "be" };
            //加载 EBT 模块
            var proxy = XmlRpcHandler.GetImportModuleProxy();
            proxy.Url = $"http://127.0.0.1:{ DravoLio.Utilities.Commons.Common.EbtPort}/env";
            // This poll has no limit: it retries every 300 ms until CheckEnvIsActive stops
            // throwing, so start-up waits here for as long as the service is down.
            while (true)
            {
                try
                {
                    proxy.CheckEnvIsActive();

                    break;
                }
                catch (Exception)
                {
                    Thread.Sleep(300);
                    continue;
                }
            }

            try
            {
                // The version goes to the utils endpoint; a failure is only logged. The URL is
                // switched back to the env endpoint before the imports.
                proxy.Url = $"http://127.0.0.1:{ DravoLio.Utilities.Commons.Common.EbtPort}/utils";
                proxy.SetDravolioVersion(Common.DravolioVersion);

            }
            catch (Exception ex)
            {
                _logger.Info($"设定MasVersion失败");
                _logger.Error(ex.Message);
            }

            proxy.Url = $"http://127.0.0.1:{ DravoLio.Utilities.Commons.Common.EbtPort}/env";
            // With an empty release line nothing is imported, so HasAlgorithmModule, PkEnabled and
            // BeEnabled keep whatever values they had.
            if (!string.IsNullOrEmpty(Common.DravolioReleaseLine))
            {
                foreach (var key in moduleKeyList)
                {
                    var moduleValidDate = "";
                    var result = ValidateAndImportModule(key, ref moduleValidDate);

                    // Per key: if pk loads and be fails, HasAlgorithmModule and PkEnabled become
                    // true and BeEnabled false. A license prompt is considered only for the
                    // modules that loaded.
                    _hasAlgorithmModule |= result;

                    if (key == "pk")
                    {
                        Common.PkEnabled = result;
                    }
                    if (key == "be")
                    {
                        Common.BeEnabled = result;
                    }
                    if (result == true)
                    {
                        ValidateLicenseDate(key, moduleValidDate);
                    }
                }
            }
        }

        private static bool ValidateAndImportModule(string key, ref string valid_date)
        {
            var proxy = XmlRpcHandler.GetImportModuleProxy();
            proxy.Url = $"http://127.0.0.1:{ DravoLio.Utilities.Commons.Common.EbtPort}/env";
            bool importResult = true;
            bool result = false;
            // A module counts only if its folder under ebt\lib exists and holds at least one .pyd
            // file anywhere beneath it; otherwise false is returned with no further checks.
            var modulePath = AppDomain.CurrentDomain.BaseDirectory + $"\\ebt\\lib\\{key}\\";
            if (Directory.Exists(modulePath) && Directory.GetFiles(modulePath, "*.pyd", SearchOption.AllDirectories).Length > 0)
            {
                try
                {
                    // Each non-empty md5sum line is read as "hash*relative path", and hashes are
                    // compared after upper-casing both sides. One mismatch, a missing file or a
                    // line with no '*' throws or clears importResult, which fails the whole
                    // module.
                    var md5DicList = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + $"\\ebt\\lib\\{key}\\md5sum").Split('\n');
                    foreach (var item in md5DicList)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            var _md5KEY = item.Split('*')[0].Trim().ToUpper();
                            var _filePath = item.Split('*')[1].Trim();
                            var fileToCheckMD5 = MD5Helper.GetFileMD5Hash(AppDomain.CurrentDomain.BaseDirectory + $"\\ebt\\lib\\{key}\\" + _filePath).ToUpper();
                            if (fileToCheckMD5 != _md5KEY)
                            {
                                importResult = false;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.Info(key + " md5校验 : " + ex.Message);
                    importResult = false;
                }

                if (importResult)
                {
                    try
                    {
                        var licensePath = UserEnvironmentFolder + $"\\DravoLio-Studio\\ModuleLicense\\{key}\\license";
                        // A license file is needed unless the release line is alpha or develop; in
                        // those two cases the import is attempted with the license path even when
                        // no file exists.
                        if (File.Exists(licensePath) || Common.DravolioReleaseLine == "alpha" || Common.DravolioReleaseLine == "develop")
                        {
                            var importModuleResult = (XmlRpcStruct)proxy.ImportModule(key, licensePath);
                            _logger.Info($"加载  {key}");
                            // Status 0 from the service means success. The valid date is read only
                            // when a license file exists, and a read error is logged without
                            // undoing the success.
                            if ((int)importModuleResult["status"] == 0)
                            {
                                result = true;
                                _logger.Info($"加载 {key} 成功 ");
                                try
                                {
                                    if (File.Exists(licensePath))
                                    {
                                        GetModuleValideDate(licensePath, ref valid_date);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _logger.Debug(ex.Message);
                                }
                            }
                        }
                        else
                        {
                            result = false;
                            _logger.Info($"加载 {key} 失败 ,没有license文件");
                        }
                    }
                    catch (Exception ex)
                    {
                        result = false;
                        _logger.Info($"加载 {key} 失败 " + ex.Message);
                    }
                }
            }
            return result;
        }

        private static void ValidateLicenseDate(string key, string date)
        {
            // A null or empty date shows nothing. Otherwise the date is parsed with the yyyy-MM-dd
            // HH:mm:ss pattern and listed as bullet lines, joined by newlines with none at the
            // end, in a modal window.
            if (!string.IsNullOrEmpty(date))
            {
                var licensePrompt = new LicensePrompt();
                var parameters = new List<string>();

                DateTime _date;
                var dateTimeFormat = new DateTimeFormatInfo { ShortDatePattern = "yyyy-MM-dd  HH:mm:ss" };
                if (!string.IsNullOrEmpty(date))
                {

                    _date = Convert.ToDateTime(date, dateTimeFormat);
                    parameters.Add($"DravoLio Studio for {key.ToUpper()}  : {_date.Year}年{_date.Month}月{_date.Day}日到期");

                }

                string licensePromptText = "";
                for (int i = 0; i < parameters.Count; i++)
                {
                    licensePromptText += $"•{parameters[i]}";
                    if (i != parameters.Count - 1)
                    {
                        licensePromptText += Environment.NewLine;
                    }
                }

                ((LicensePromptViewModel)licensePrompt.DataContext).LicensePrompt = licensePromptText;

                var licenseWindow = new RadWindow()
                {
                    Style = System.Windows.Application.Current.Resources["CustomizedWindowStyle"] as Style,
                    Header = Translation._("提示"),
                    Owner = System.Windows.Application.Current.MainWindow,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
                    Width = 400,
                    ResizeMode = System.Windows.ResizeMode.NoResize,
                    Content = licensePrompt,
                    SizeToContent = true
                };
                // ShowDialog blocks start-up until the user closes the license prompt.
                licenseWindow.ShowDialog();
            }
        }

        /// <summary>
        /// 30000 ms gives one keep-alive check every 30 seconds. Setting Enabled to true already
        /// starts the timer, so the Start call below changes nothing more.
        /// </summary>
        private static void StartTimerForEbt()
        {
            //ebt timer
            EbtTimer.Interval = 30000;
            EbtTimer.Enabled = true;
            EbtTimer.Elapsed += new ElapsedEventHandler(TimersTimer_Elapsed);
            EbtTimer.Start();
        }

        //从License文件读取校验时间
        private static void GetModuleValideDate(string licensePath, ref string validaDate)
        {
            // Reads at most the first 1000 bytes, decoded with Encoding.Default. Bytes not filled
            // by the file stay zero, which is why a line counts as empty only after '\0' is
            // trimmed as well.
            FileStream fs = new FileStream(licensePath, FileMode.Open, FileAccess.ReadWrite);
            Dictionary<string, string> moduleDic = new Dictionary<string, string>();

            byte[] arr = new byte[1000];
            fs.Read(arr, 0, 1000);
            // This is the full file length, not the number of bytes read, and it selects the
            // warning window below.
            var length = fs.Length;

            fs.Close();
            var LicenseStr = Encoding.Default.GetString(arr);
            var mouduleLineList = LicenseStr.Split(new char[] { '\r', '\n' });

            foreach (var mouduleLine in mouduleLineList)
            {
                var trimedModulesLine = mouduleLine.Trim();
                if (!string.IsNullOrEmpty(trimedModulesLine.Trim(new char[1] { '\0' })))
                {
                    // Each line splits at its first ':' only, so a line like valid_date:<value>
                    // keeps the colons of the time inside the value. A line without ':' or a
                    // repeated key throws, and the caller catches and logs it.
                    moduleDic.Add(trimedModulesLine.Split(new char[] { ':' }, 2)[0], trimedModulesLine.Split(new char[] { ':' }, 2)[1]);
                }
            }

            if (moduleDic != null && moduleDic.ContainsKey("valid_date"))
            {
                validaDate = moduleDic["valid_date"];
                DateTime _valideDate;
                var dateTimeFormat = new DateTimeFormatInfo { ShortDatePattern = "yyyy-MM-dd  HH:mm:ss" };

                _valideDate = Convert.ToDateTime(validaDate, dateTimeFormat);

                TimeSpan ts = _valideDate - DateTime.Now;

                // The file length acts as a counter. At 2000 bytes or fewer, a date within 30 days
                // keeps the prompt and appends one '\0' byte; at exactly 2001 the window shrinks
                // to 10 days. A 2000-byte file 20 days from expiry prompts and grows to 2001; the
                // next start, still 20 days out, returns null and shows nothing. Lengths above
                // 2001 keep the date, so the prompt appears on every start.
                if (length == 2001)
                {
                    if (ts.TotalDays > 10)
                    {
                        validaDate = null;
                    }
                    else
                    {
                        var sw = File.AppendText(licensePath);
                        sw.Write('\0');
                        sw.Close();
                    }
                }
                else if (length <= 2000)
                {
                    if (ts.TotalDays > 30)
                    {
                        validaDate = null;
                    }
                    else
                    {
                        var sw = File.AppendText(licensePath);
                        sw.Write('\0');
                        sw.Close();
                    }
                }

            }
        }

        private static void TimersTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs the HTTP check off the timer thread. Any status other than 200 OK reruns
            // StartEbt and InitAlgorithm, which restart the service and re-import modules because
            // their flags are already set; this task then blocks until the service answers.
            Task.Run(() =>
            {
                var url = BackgroundServiceManager.GetUrl("/keep-alive");

                var resultCode = HttpWebHelper.GetRequest(url);
                if (resultCode != HttpStatusCode.OK)
                {
                    StartEbt();
                    InitAlgorithm();
                }
            });
        }

        public static void ExecuteScriptFile(List<string> scriptLineList)
        {
            // An empty list writes and starts nothing.
            if (scriptLineList.Count == 0)
            {
                return;
            }

            string tempFile = Common.AllTempDirectory + "copy.bat";
            FileStream fsk = new FileStream(tempFile, FileMode.Create);
            StreamWriter swk = new StreamWriter(fsk);

            // When the batch is started with the arguments goto :Admin, the "%1 %2" line jumps to
            // the :Admin label. Started without them, the mshta line relaunches the same batch
            // through ShellExecute with the runas verb and those arguments, then goto :eof ends
            // the first copy. So the caller's lines, written after the label, run only in the
            // relaunched copy.
            swk.WriteLine("@ echo off");
            swk.WriteLine("%1 %2");
            swk.WriteLine("mshta vbscript:createobject(\"shell.application\").shellexecute(\"%~s0\",\"goto :Admin\",\"\",\"runas\",1)(window.close)&goto :eof");
            swk.WriteLine(":Admin");

            foreach (var item in scriptLineList)
            {
                swk.WriteLine(item);
            }
            swk.Close();
            fsk.Close();

            FileInfo finfo = new FileInfo(tempFile);

            Process process = new Process();
            process.StartInfo.WorkingDirectory = finfo.Directory.FullName;
            process.StartInfo.FileName = finfo.FullName;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.RedirectStandardInput = false;

            process.StartInfo.UseShellExecute = true;
            process.StartInfo.Verb = "runas";
            // Started through the shell with the runas verb and not waited on, so the caller goes
            // on while the script may still be running.
            process.Start();

            swk.Close();
            fsk.Close();
        }

        //初始化psn文档存放地址
        public static void InitPsNDocs()
        {
            // Makes sure the psn-docs folder exists. Each missing help file is then created by
            // running that tool's --help in PsnDirectory with its output redirected into the file.
            string psn_docs_dir = UserEnvironmentFolder + "\\DravoLio-Studio\\psn-docs";
            if (!FileHelper.ExistsDirectory(psn_docs_dir))
            {
                Directory.CreateDirectory(psn_docs_dir);
            }

            string vpc_help_path = UserEnvironmentFolder + "\\DravoLio-Studio\\psn-docs\\vpc_help.txt";
            string bootstrap_help_path = UserEnvironmentFolder + "\\DravoLio-Studio\\psn-docs\\bootstrap_help.txt";
            string runrecord_help_path = UserEnvironmentFolder + "\\DravoLio-Studio\\psn-docs\\runrecord_help.txt";
            string psn_options_path = UserEnvironmentFolder + "\\DravoLio-Studio\\psn-docs\\psn_options.txt";

            if (!FileHelper.FileExists(vpc_help_path))
            {
                string _path = vpc_help_path.Replace("\\", "\\\\");
                CmdHelper.ExecuteCmd("vpc --help > \"" + _path + "\"", DravolioEnvironment.PsnDirectory);
                // The matching Common text is loaded only when the file was just generated; if the
                // file already existed, that field is left as it was.
                Common.VpcHelpText = FileHelper.ReadTextFile(_path);
            }

            if (!FileHelper.FileExists(bootstrap_help_path))
            {
                string _path = bootstrap_help_path.Replace("\\", "\\\\");
                CmdHelper.ExecuteCmd("bootstrap --help > \"" + _path + "\"", DravolioEnvironment.PsnDirectory);
                Common.BootstrapHelpText = FileHelper.ReadTextFile(_path);
            }

            if (!FileHelper.FileExists(runrecord_help_path))
            {
                string _path = runrecord_help_path.Replace("\\", "\\\\");
                CmdHelper.ExecuteCmd("runrecord --help > \"" + _path + "\"", DravolioEnvironment.PsnDirectory);
                Common.RunrecordHelpText = FileHelper.ReadTextFile(_path);
            }

            if (!FileHelper.FileExists(psn_options_path))
            {
                string _path = psn_options_path.Replace("\\", "\\\\");
                CmdHelper.ExecuteCmd("psn_options --help > \"" + _path + "\"", DravolioEnvironment.PsnDirectory);
                Common.PsnOptionText = FileHelper.ReadTextFile(_path);
            }
        }

        public static string GetDefaultWorkingDirecotry()
        {
            var workspaceXmlContent = ProjectHelper.GetInstance().Open(ZipFilePath, "workspace.xml");

            // Falls back to the user's documents folder. If workspace.xml has a component named
            // WorkingDirectory, the value attribute of the first one's property element is
            // returned instead.
            var exeWorkingDirectory = Common.MyDocumentsPath;
            //从workspace.xml 中获取到component ：WorkingDirectory
            IEnumerable<XElement> _component = workspaceXmlContent.Root.Elements("component").Where(component => component.Attribute("name").Value == "WorkingDirectory").Select(component => component);

            //修改默认工作路径
            if (_component.Count() > 0)
            {
                exeWorkingDirectory = _component.FirstOrDefault().Element("property").Attribute("value").Value;
            }

            return exeWorkingDirectory;
        }

        public static void UpdateDefaultWorkingDirecotry(string currentWorkingDirectory)
        {
            // The first WorkingDirectory component gets the new value when one exists, and
            // workspace.xml is saved back into the archive in either case.
            var workspaceXmlContent = ProjectHelper.GetInstance().Open(ZipFilePath, "workspace.xml");

            //从workspace.xml 中获取到component ：WorkingDirectory
            IEnumerable<XElement> _component = workspaceXmlContent.Root.Elements("component").Where(component => component.Attribute("name").Value == "WorkingDirectory").Select(component => component);

            //修改默认工作路径
            if (_component.Count() > 0)
            {
                _component.FirstOrDefault().Element("property").Attribute("value").SetValue(currentWorkingDirectory);
            }

            ProjectHelper.GetInstance().Save(ZipFilePath, "workspace.xml", workspaceXmlContent);
        }

        private static void AlertWindow(string header, string content)
        {
            // Shared one-button alert owned by the main window and styled with the application's
            // custom window and alert styles.
            RadWindow.Alert(new DialogParameters
            {
                Header = header,
                Content = content,
                OkButtonContent = Translation._("确定"),
                Owner = System.Windows.Application.Current.MainWindow,
                WindowStyle = (System.Windows.Style)App.Current.Resources["CustomizedWindowStyle"],
                ContentStyle = (System.Windows.Style)App.Current.Resources["CustomizedRadAlertStyle"]
            });
        }
    }
}
