using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using DravoLio.Managers;
using DravoLio.Utilities.Handlers;
using DravoLio.Utilities.Helpers;
using DravoLio.ViewModels;

namespace DravoLio.Utilities.Commons
{
    public class Common
    {
        /// <summary>
        /// Show hidden files current setting.
        /// </summary>
        private static string _showHiddenFiles;

        /// <summary>
        /// If the wfn module is enabled.
        /// </summary>
        private static bool _wfnEnabled;

        /// <summary>
        /// WFN installation directory.
        /// </summary>
        private static string _wfnInstallDirectory;

        /// <summary>
        /// PSN installation directory.
        /// </summary>
        private static string _psnInstallDirectory;

        /// <summary>
        /// R installation directory.
        /// </summary>
        private static string _rInstallDirectory;

        /// <summary>
        /// File editor font family.
        /// </summary>
        private static string _editorFontFamily;

        /// <summary>
        /// File editor font size.
        /// </summary>
        private static string _editorFontSize;

        /// <summary>
        /// VPC help doc text.
        /// </summary>
        private static string _vpcHelpText;

        /// <summary>
        /// Bootstrap help doc text.
        /// </summary>
        private static string _bootstrapHelpText;
        /// <summary>
        /// Runrecord help doc text.
        /// </summary>
        private static string _runrecordHelpText;
        /// <summary>
        /// psn option help doc text.
        /// </summary>
        private static string _psnOptionText;

        /// <summary>
        /// Device Web Socket Port
        /// </summary>
        private static int _webSocketPort;

        /// <summary>
        /// Device Web Socket Port
        /// </summary>
        private static int _Rdevice_webSocketPort;

        /// <summary>
        /// EBT API Port.
        /// </summary>
        private static int _ebtPort;


        /// <summary>
        /// DravoLio version.
        /// </summary>
        private static string _dravolioVersion;

        /// <summary>
        /// EBT version.
        /// </summary>
        private static string _ebtVersion;

        /// <summary>
        /// Remote Dravolio version.
        /// </summary>
        private static string _remoteDravolioVersion;

        /// <summary>
        /// Remote Ebt version.
        /// </summary>
        private static string _remoteEbtVersion;

        /// <summary>
        /// The fit plot file path
        /// </summary>
        private static string _fitPlotFilePath;

        /// <summary>
        /// The flag of noncompartmental input
        /// </summary>
        private static bool _ncaEnabled;

        /// <summary>
        /// The flag of popkin
        /// </summary>
        private static bool _pkEnabled;

        /// <summary>
        /// The flag of opened project
        /// </summary>
        private static bool _isProject;

        /// <summary>
        /// Path to saved project when the project is opened.
        /// </summary>
        private static string _projectPath;

        /// <summary>
        /// The flag of bioequivalence
        /// </summary>
        private static bool _beEnabled;

        /// <summary>
        /// Gets or sets Working directory of WFN application.
        /// </summary>
        public static string WfnInstallDirectory
        {
            get => _wfnInstallDirectory;
            set => _wfnInstallDirectory = value;
        }

        /// <summary>
        /// Gets or sets Working directory of PSN application.
        /// </summary>
        public static string PsnInstallDirectory
        {
            get => _psnInstallDirectory;
            set => _psnInstallDirectory = value;
        }

        /// <summary>
        /// Gets or sets Working directory of Fit plot.
        /// </summary>
        public static string FitPlotFilePath
        {
            get => _fitPlotFilePath;
            set => _fitPlotFilePath = value;
        }

        /// <summary>
        /// WEB Socket port, the first free port from 9002.
        /// </summary>
        public static int Rdevice_webSocketPort
        {
            get
            {
                // Zero means the port has not been chosen yet, so a port set to 0 is searched for
                // again on the next read.
                if (_Rdevice_webSocketPort == 0)
                {
                    // The field is set before the search as well as after it, so the search always
                    // starts at 9002 and takes the first port for which CmdHelper.PortInUse is
                    // false: with 9002 and 9003 busy, 9004 is chosen and kept.
                    _Rdevice_webSocketPort = 9002;
                    var port = 9002;
                    // The loop has no upper bound, and a port that is free here may be taken by
                    // another process before it is used.
                    while (CmdHelper.PortInUse(port))
                    {
                            port++;
                    }
                    _Rdevice_webSocketPort = port;
                }
                return _Rdevice_webSocketPort;
            }
            set => _Rdevice_webSocketPort = value;
        }

        /// <summary>
        /// EBT API Port.
        /// </summary>
        public static int EbtPort
        {
            get
            {
                // Zero stands for unset, so reading the port falls back to 5001 and stores it, and
                // setting it to 0 restores that default on the next read.
                if (_ebtPort == 0)
                {
                    _ebtPort = 5001;
                }
                return _ebtPort;
            }
            set => _ebtPort = value;
        }

        /// <summary>
        /// Gets or sets Version number of DravoLio application.
        /// </summary>
        public static string DravolioVersion
        {
            get => _dravolioVersion;
            set => _dravolioVersion = value;
        }

        public static string DravolioReleaseLine
        {
            get
            {
                // This reads the file version of the entry assembly, not the version of this
                // assembly that DravolioVersionOnlyNumber uses, so the two can differ.
                return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
            }
        }

        /// <summary>
        /// Gets version number of DravoLio application.
        /// </summary>
        public static string DravolioVersionOnlyNumber
        {
            get
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                if (!string.IsNullOrEmpty(version))
                {
                    var regex = new Regex(@"(\d)+.(\d)+.(\d)+.(\d)+");
                    var match = regex.Match(version);
                    if (match.Success) return match.Value;
                    return string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets Version number of customized EBT.
        /// </summary>
        public static string EbtVersion
        {
            get => _ebtVersion;
            set => _ebtVersion = value;
        }

        /// <summary>
        /// Gets or sets Version number of latest DravoLio application.
        /// </summary>
        public static string RemoteDravolioVersion
        {
            get => _remoteDravolioVersion;
            set => _remoteDravolioVersion = value;
        }

        /// <summary>
        /// Gets or sets Version number of latest EBT.
        /// </summary>
        public static string RemoteEbtVersion
        {
            get => _remoteEbtVersion;
            set => _remoteEbtVersion = value;
        }

        /// <summary>
        /// Gets or sets Working directory of R application.
        /// </summary>
        public static string RInstallDirectory
        {
            get => _rInstallDirectory;
            set => _rInstallDirectory = value;
        }

        
        public static string ShowHiddenFiles
        {
            get => _showHiddenFiles;
            set => _showHiddenFiles = value;
        }

        /// <summary>
        /// Gets temp directory of DravoLio application(AppData/Local/Temp/DravoLio-Studio).
        /// </summary>
        public static string AllTempDirectory
        {
            get
            {
                // The directory is created on first read. Callers of the other Temp paths below
                // get only a string and must create those folders themselves.
                var dir = new DirectoryInfo(AppDataLocalPath + "\\Temp\\DravoLio-Studio\\");
                if (!dir.Exists)
                {
                    dir.Create();
                }
                return dir.FullName;
            }
        }

        /// <summary>
        /// Gets plots temp directory of DravoLio application.
        /// </summary>
        public static string PlotsTempDirectory => AppDataLocalPath + "\\Temp\\DravoLio-Studio\\PlotsTempFiles\\";

        /// <summary>
        /// Gets output temp directory of DravoLio application.
        /// </summary>
        public static string OutputTempDirectory => AppDataLocalPath + "\\Temp\\DravoLio-Studio\\OutputTempFiles\\";

        /// <summary>
        /// Gets module import temp directory of DravoLio application.
        /// </summary>
        public static string ModelImportTempDirectory => AppDataLocalPath + "\\Temp\\DravoLio-Studio\\ModelImportTempFiles\\";

        /// <summary>
        /// Gets data import temp directory of DravoLio application.
        /// </summary>
        public static string DataImportTempDirectory =>
            AppDataLocalPath + "\\Temp\\DravoLio-Studio\\DataImportTempFiles\\";

        /// <summary>
        /// Gets directory of DravoLio application's user code templates.
        /// </summary>
        public static string CodeTemplateDirectory
        {
            get
            {
                // The path is built from the application base directory, so creating the directory
                // needs write access to the install location.
                var dir = AppDomain.CurrentDomain.BaseDirectory + "ebt\\resources\\CodeTemplates";
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                return dir;
            }
        }

        /// <summary>
        /// Gets directory of DravoLio application's sample projects.
        /// </summary>
        public static string SampleProjectDirectory
        {
            get
            {
                var dir = AppDomain.CurrentDomain.BaseDirectory + "ebt\\resources\\sample_projects\\";
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                return dir;
            }
        }

        /// <summary>
        /// Server web url path to install update file info.
        /// </summary>
        public static string RemoteVersionUrl => "http://www.updates.example/website/static/AutoUpdater.xml";

        /// <summary>
        /// Gets directory of DravoLio application's update info files.
        /// </summary>
        public static string UpdateInfoDirectory =>
            AppDataLocalPath + "\\Temp\\DravoLio-Studio\\UpdateInfoFiles\\";

        /// <summary>
        /// Gets or sets VPC help doc text.
        /// </summary>
        public static string VpcHelpText
        {
            get => _vpcHelpText;
            set => _vpcHelpText = value;
        }

        /// <summary>
        /// Gets or sets Bootstrap help doc text.
        /// </summary>
        public static string BootstrapHelpText
        {
            get => _bootstrapHelpText;
            set => _bootstrapHelpText = value;
        }

        /// <summary>
        /// Gets or sets Runrecord help doc text.
        /// </summary>
        public static string RunrecordHelpText
        {
            get => _runrecordHelpText;
            set => _runrecordHelpText = value;
        }

        /// <summary>
        /// Gets or sets PSN options.
        /// </summary>
        public static string PsnOptionText
        {
            get => _psnOptionText;
            set => _psnOptionText = value;
        }

        /// <summary>
        /// Gets update log file path.
        /// </summary>
        public static string UpdateLogsFile_NM => AppDomain.CurrentDomain.BaseDirectory +
                                                  @"\Views\Web\Log\nm.html";

        /// <summary>
        /// Gets update log file path.
        /// </summary>
        public static string UpdateLogsFile_PK => AppDomain.CurrentDomain.BaseDirectory +
                                                  @"\Views\Web\Log\pk.html";

        /// <summary>
        /// Gets update log file path.
        /// </summary>
        public static string UpdateLogsFile_BE => AppDomain.CurrentDomain.BaseDirectory +
                                                  @"\Views\Web\Log\be.html";

        public static string DataImportUrl
        {
            get
            {
                // The proxy URL points at the "/env" endpoint before New_obj asks for a
                // data-importer object, and the URL of that object is returned.
                var proxy = XmlRpcHandler.GetProxyManagerProxy();
                proxy.Url = BackgroundServiceManager.GetUrl("/env");
                try
                {
                    return BackgroundServiceManager.GetUrl(proxy.New_obj("data-importer"));
                }
                catch
                {
                    // Any failure, including a failed remote call, gives null instead of an
                    // exception, so callers must check for null.
                    return null;
                }
            }
        }

        public static bool PkEnabled
        {
            get => _pkEnabled;
            set => _pkEnabled = value;
        }

        public static bool NcaEnabled
        {
            get => _ncaEnabled;
        }

        public static bool BeEnabled
        {
            get => _beEnabled;
            set => _beEnabled = value;
        }

        /// <summary>
        /// Gets plots directory of DravoLio application.
        /// </summary>
        public static string PlotsDirectory
        {
            get
            {
                var dir = EnvironmentConstants.USER_APP_DATA_DIC + "\\DravoLio-Studio\\plots\\";
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                return dir;
            }
        }

        /// <summary>
        /// Gets a flag value whether exit the other module
        /// </summary>
        public static bool ExitModule
        {
            // BeEnabled takes no part in this flag; only the PK and noncompartmental flags set it.
            get => (_pkEnabled || _ncaEnabled);
        }

        /// <summary>
        /// Gets or sets Global history file list
        /// </summary>
        public static ArrayList GlobalHistory { get; set; }

        /// <summary>
        /// Gets or sets selected plot path
        /// </summary>
        public static string SelectedPlotPath { get; set; }

        /// <summary>
        /// flag of clearing workflow
        /// </summary>
        private static bool _isClearWorkflowFlag;

        public static bool IsClearWorkflowFlag
        {
            get => _isClearWorkflowFlag;
            set => _isClearWorkflowFlag = value;
        }

        /// <summary>
        /// Get or set dictionary for GPC model type hash value
        /// </summary>
        private static Dictionary<string, string> _moduleHashDic;

        /// <summary>
        /// The dictionary is built lazily on first read and is not locked, so two threads reading
        /// it first may each build one. Keys are strings, and three of them map to
        /// "NoncompartmentalPKAnalysis", so a reverse lookup by name is not unique.
        /// </summary>
        public static Dictionary<string, string> ModuleHashDic => _moduleHashDic ??
                                                                  (_moduleHashDic =
                                                                      new Dictionary<string, string>()
                                                                      {
                                                                          {"4159716129438469501", "ModelIVBolus1CP"},
                                                                          {"-8572258672737144282", "ModelIVBolus2CP"},
                                                                          {"8633637110533168176", "ModelIVBolus3CP"},
                                                                          {"-6516811430542736357", "ModelIvInfusion1CP"},
                                                                          {
                                                                              "4071552620250778540",
                                                                              "ModelIvInfusionMicro2CP"
                                                                          },
                                                                          {
                                                                              "8952804462697172167",
                                                                              "ModelIvInfusionMacro2CP"
                                                                          },
                                                                          {"-2749327793953122978", "ModelIvInfusion3CP"},
                                                                          {
                                                                              "-2062828978181685530",
                                                                              "ModelOral1CPWithLagTime"
                                                                          },
                                                                          {"8988772469327508948", "ModelOral1CP"},
                                                                          {
                                                                              "3965237145239167440",
                                                                              "ModelOral1CPWithLagTimeK01EqualK10"
                                                                          },
                                                                          {
                                                                              "7247441121941741611",
                                                                              "ModelOral1CPNoLagTimeK01EqualK10"
                                                                          },
                                                                          {
                                                                              "-6932363474372711041",
                                                                              "ModelOral2CPMicroWithLagTime"
                                                                          },
                                                                          {
                                                                              "-1698136806877493717",
                                                                              "ModelOral2CPMicroNoLagTime"
                                                                          },
                                                                          {
                                                                              "3410895260205099213",
                                                                              "ModelOral2CPMacroNoLagTime"
                                                                          },
                                                                          {
                                                                              "8356350098051180963",
                                                                              "ModelOral2CPMacroWithLagTime"
                                                                          },
                                                                          {
                                                                              "-2256451426975163961",
                                                                              "NoncompartmentalPKAnalysis"
                                                                          },
                                                                          {
                                                                              "8759426556715286858",
                                                                              "NoncompartmentalPKAnalysis"
                                                                          },
                                                                          {
                                                                              "7465213517871810232",
                                                                              "NoncompartmentalPKAnalysis"
                                                                          },
                                                                          {
                                                                              "-7254898871119695283",
                                                                              "ABE"
                                                                          },
                                                                          {
                                                                              "7511394060500855282",
                                                                              "BQL"
                                                                          },
                                                                          {
                                                                              "4705280565519751535",
                                                                              "Split"
                                                                          }
                                                                      });

        /// <summary>
        /// Gets temp directory of DravoLio application(AppData/Local/Temp/DravoLio-Studio/GUID),and create its new directory
        /// , such as the multiple instances temp directory,only store the generation files temporarily.
        /// </summary>
        public static string ProjectTempDirectory
        {
            get
            {
                // Each read makes a new UUID and so a new directory. Callers that need the same
                // folder twice must keep the returned path rather than read the property again.
                var dir = new DirectoryInfo(AppDataLocalPath + "\\Temp\\DravoLio-Studio\\" +
                                            LinqToXmlHelper.GetNewUuid());
                if (!dir.Exists)
                {
                    dir.Create();
                }
                return dir.FullName;
            }
        }

        public static string MyDocumentsPath => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public static string ProgramDataPath => Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        public static string DesktopPath => Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

        /// <summary>
        /// Every temp path in this class is built from this folder plus "\Temp\DravoLio-Studio\".
        /// </summary>
        public static string AppDataLocalPath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
    }

    #region Constant.

    internal class Constants
    {
        public static string LOCAL_EBT_VERSION
        {
            get
            {
                // This reads AssemblyConfigurationAttribute from this assembly and returns "" when
                // the attribute is absent.
                var attributes =
                    (AssemblyConfigurationAttribute[])Assembly.GetExecutingAssembly().GetCustomAttributes(
                        typeof(AssemblyConfigurationAttribute), false);
                if (attributes.Length == 0) return "";
                return attributes[0].Configuration;
            }
        }

        /// <summary>
        /// Load layout file path.
        /// </summary>
        public const string LOAD_LAYOUT = "load_layout";

        /// <summary>
        /// WFN test to single WFN path.
        /// </summary>
        public const string WFN_VALIDATION_FILE = @"\wfn73\bin\wfn.bat";

        /// <summary>
        /// PSN test to single psn path.
        /// </summary>
        public const string PSN_VALIDATION_FILE = @"\bin\psn.bat";

        /// <summary>
        /// R test to single R path.
        /// </summary>
        public const string R_VALIDATION_FILE = @"\bin\R.exe";



        /// <summary>
        /// WFN Test to wfn run.
        /// </summary>
        public const string WFN_RUN = @"\wfn73\run";

        /// <summary>
        /// PSN Test to psn bin file.
        /// </summary>
        public const string PSN_BIN = @"\bin;";

        /// <summary>
        /// WFN Test output directory.
        /// </summary>
        public const string WFN_OUTPUT_DIRECTORY = @"\wfn73\run\theopd.nm7\";

        /// <summary>
        /// Test to site bin file.
        /// </summary>
        public const string PSN_SITEBIN = @"\site\bin;";

        /// <summary>
        /// PSN help icon path.
        /// </summary>
        public const string ICON_PATH = @"Views/Images/Header/Help.png";

        /// <summary>
        /// PSN help docs path.
        /// </summary>
        public const string PSN_DOC_DIRECTORY = @"\DravoLio-Studio\psn-docs";

        /// <summary>
        /// PSN vpc help doc path.
        /// </summary>
        public const string PSN_VPC_DOC_PATH = @"\DravoLio-Studio\psn-docs\vpc_help.txt";

        /// <summary>
        /// PSN bootstrap help doc path.
        /// </summary>
        public const string PSN_BOOTSTRAP_DOC_PATH = @"\DravoLio-Studio\psn-docs\bootstrap_help.txt";

        /// <summary>
        /// PSN runrecord help doc path.
        /// </summary>
        public const string PSN_RUNRECORD_DOC_PATH = @"\DravoLio-Studio\psn-docs\runrecord_help.txt";

        /// <summary>
        /// PSN options file path.
        /// </summary>
        public const string PSN_OPTION_PATH = @"\DravoLio-Studio\psn-docs\psn_options.txt";

        #region file suffix

        /// <summary>
        /// DravoLio project file suffix name.
        /// </summary>
        public const string DRAVOLIO_PROJ_SUFFIX = ".masproj";

        /// <summary>
        /// XML data file suffix name.
        /// </summary>
        public const string XML_SUFFIX = ".xml";

        /// <summary>
        /// CSV file suffix name.
        /// </summary>
        public const string CSV_SUFFIX = ".csv";

        /// <summary>
        /// Assets file名
        /// </summary>
        public const string ASSETS_FILENAME = "assets.xml";

        /// <summary>
        /// Manifest file名
        /// </summary>
        public const string MANIFEST_FILENAME = "manifest.xml";

        /// <summary>
        /// Workspace file名
        /// </summary>
        public const string WORKSPACE_FILENAME = "workspace.xml";

        /// <summary>
        /// Global recent file名
        /// </summary>
        public const string RECENT_GLOABL_FILENAME = "global_recent.xml";

        /// <summary>
        /// Global recent project file名
        /// </summary>
        public const string RECENT_GLOABL_PROJ_FILENAME = "global_recent_proj.xml";

        /// <summary>
        /// Plot serialization file suffix name.
        /// </summary>
        public const string PlotSerialization_SUFFIX = ".json";

        /// <summary>
        /// CsvXlsx file suffix name.
        /// </summary>
        public const string CsvXlsxInfo_SUFFIX = ".json";
        /// <summary>
        /// These two values tell the global environment mode from the project environment mode.
        /// </summary>
        public const int GLOABL_ENVIRONMENT_MODE = 0;
        public const int PROJECT_ENVIRONMENT_MODE = 1;
        public const string WFN = "WFN";
        public const string PsN = "PsN";
        public const string R = "R";

        #endregion
    }

    #endregion
}
