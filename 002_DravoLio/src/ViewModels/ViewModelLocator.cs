/*
 * Builds the application's MvvmLight SimpleIoc container and exposes each registered view model
 * through a property. The constructor points CommonServiceLocator at SimpleIoc.Default and
 * registers service interfaces with their implementations next to the view models. All
 * registrations are therefore in place before any getter resolves a type. Each getter asks
 * ServiceLocator.Current for its type, and SimpleIoc returns one shared default instance per type.
 * Static members also build version strings from assembly metadata and an ini file, and
 * LocatorCleanup removes three view model registrations.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using CommonServiceLocator;
using FileHelpers;
using GalaSoft.MvvmLight.Ioc;
using DravoLio.Factorys;
using DravoLio.Factorys.Services;
using DravoLio.Managers;
using DravoLio.Managers.Services;
using DravoLio.Services;
using DravoLio.Services.Logics;
using DravoLio.Utilities.Commons;
using DravoLio.Utilities.Helpers;

using Microsoft.Win32;
using NGettext.Wpf;
using NLog;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Docking;

namespace DravoLio.ViewModels
{
	public class ViewModelLocator
	{
		public ViewModelLocator()
		{
			// Must run before any getter below, because ServiceLocator.Current reads this
			// provider.
			ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

			// Services are registered under their interface, so the container can supply the
			// implementation wherever a constructor asks for that interface.
			SimpleIoc.Default.Register<IMainService, MainService>();
			SimpleIoc.Default.Register<MainViewModel>();

			SimpleIoc.Default.Register<IHeaderService, HeaderService>();
			SimpleIoc.Default.Register<HeaderViewModel>();

			// DockingPanel.
			SimpleIoc.Default.Register<IProjectExplorerService, ProjectExplorerService>();
			SimpleIoc.Default.Register<ProjectExplorerViewModel>();

			SimpleIoc.Default.Register<IExplorerService, ExplorerService>();
			SimpleIoc.Default.Register<ExplorerViewModel>();

			SimpleIoc.Default.Register<IEditorService, EditorService>();
			SimpleIoc.Default.Register<EditorViewModel>();

			SimpleIoc.Default.Register<IInputService, InputService>();
			SimpleIoc.Default.Register<InputViewModel>();

			SimpleIoc.Default.Register<IOutputService, OutputService>();
			SimpleIoc.Default.Register<OutputViewModel>();

			SimpleIoc.Default.Register<IConsoleService, ConsoleService>();
			SimpleIoc.Default.Register<ConsoleViewModel>();

			SimpleIoc.Default.Register<ITerminalService, TerminalService>();
			SimpleIoc.Default.Register<TerminalViewModel>();
            
            SimpleIoc.Default.Register<IPsNRunRecordsService, PsNRunRecordsService>();
		    SimpleIoc.Default.Register<PsNRunRecordsViewModel>();

            SimpleIoc.Default.Register<IAboutService, AboutService>();
		    SimpleIoc.Default.Register<AboutViewModel>();

            SimpleIoc.Default.Register<IWizardService, WizardService>();
		    SimpleIoc.Default.Register<WizardViewModel>();

            SimpleIoc.Default.Register<IHelpService, HelpService>();
		    SimpleIoc.Default.Register<HelpViewModel>();

            SimpleIoc.Default.Register<IFilesService, FilesService>();
		    SimpleIoc.Default.Register<FilesViewModel>();

            SimpleIoc.Default.Register<IGlobalOptionsService, GlobalOptionsService>();
		    SimpleIoc.Default.Register<GlobalOptionsViewModel>();

            SimpleIoc.Default.Register<IDataImportService, DataImportService>();
		    SimpleIoc.Default.Register<DataImportViewModel>();



            // ContentViewModel, and the view models from FooterViewModel to
            // ModuleDataImportListViewModel, are registered without a paired service interface.
            SimpleIoc.Default.Register<ContentViewModel>();

            // Registered on its own, with no view model next to it.
            SimpleIoc.Default.Register<IModuleImportDocumentService,ModuleImportDocumentService>();

            SimpleIoc.Default.Register<IModuleImportService, ModuleImportService>();
            SimpleIoc.Default.Register<ModuleImportViewModel>();

            SimpleIoc.Default.Register<IPlotsService, PlotsService>();
            SimpleIoc.Default.Register<PlotsViewModel>();

            SimpleIoc.Default.Register<ICodeTemplateImportService, CodeTemplateImportService>();
            SimpleIoc.Default.Register<CodeTemplateImportViewModel>();

            SimpleIoc.Default.Register<FooterViewModel>();
            SimpleIoc.Default.Register<ModulesViewModel>();
            SimpleIoc.Default.Register<ChangeOrderViewModel>();
            SimpleIoc.Default.Register<InternalToolsViewModel>();
            SimpleIoc.Default.Register<ModuleDataImportListViewModel>();
            

            SimpleIoc.Default.Register<ISampleProjectService, SampleProjectService>();
            SimpleIoc.Default.Register<SampleProjectViewModel>();
           
            
            // Document infrastructure. DocumentUIDispatcher is registered by its concrete type,
            // and that registration is what the DocumentDispatcher property resolves.
            SimpleIoc.Default.Register<IDocumentFactoryService, DocumentFactory>();
            SimpleIoc.Default.Register<IWorkAreaSizeManagerService, WorkAreaSizeManager>();
            SimpleIoc.Default.Register<IDocumentManagerService, DocumentManager>();
            SimpleIoc.Default.Register<DocumentUIDispatcher>();

            // One import document service for each module kind; this class itself never resolves
            // them.
            SimpleIoc.Default.Register<IModuleImportDocument_NCAService, ModuleImportDocument_NCAService>();
            SimpleIoc.Default.Register<IModuleImportDocument_PKService, ModuleImportDocument_PKService>();
            SimpleIoc.Default.Register<IModuleImportDocument_BEService, ModuleImportDocument_BEService>();
            SimpleIoc.Default.Register<IModuleImportDocument_BQLService, ModuleImportDocument_BQLService>();
            SimpleIoc.Default.Register<IModuleImportDocument_SplitService, ModuleImportDocument_SplitService>();
        }

		/// <summary>
		/// Recomputed on every read, with no caching.
		/// </summary>
		public static string DravoLioVersion
		{
			get { return GetDravoLioVersion(); }
		}

		private static string GetDravoLioVersion()
		{
			string version = string.Empty;

			try
			{
				string editionNumber = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
				string version1 = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				if (editionNumber == "beta" || editionNumber == "stable")
				{
					string[] tempArray = version1.Split('.');
					version1 = tempArray[0] + "." + tempArray[1] + "." + tempArray[2];
				}
				version = version1 + " " + editionNumber;
			}
			catch (Exception ex)
			{
				// Any failure is rethrown, so reading DravoLioVersion throws instead of returning
				// an empty string.
				throw ex;
			}
			return version;
		}

        public static string EbtVersion
        {
            get { return GetEbtVersion(); }
        }

        /// <summary>
        /// Reads ebt\version.ini under the application base directory using the system default
        /// encoding and keeps the text before the first space, so "1.4.2 release" gives "1.4.2". An
        /// empty file gives an empty string, and text with no space is returned whole, line breaks
        /// included.
        /// </summary>
        private static string GetEbtVersion()
        {
            string ebtVersion = string.Empty;

            try
            {
                ebtVersion = System.IO.File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + @"ebt\version.ini", System.Text.Encoding.Default);
                if (!string.IsNullOrEmpty(ebtVersion))
                {
                    ebtVersion = ebtVersion.Split(' ')[0];
                }
            }
            catch (IOException ex)
            {
                // A missing file or a read error reaches the caller of EbtVersion as an
                // IOException.
                throw ex;
            }
            return ebtVersion;
        }


		/// <summary>
		/// Each getter returns the same shared instance on every read, so state set through one
		/// property is seen by every other reader of that type.
		/// </summary>
		public AboutViewModel About
		{
			get { return ServiceLocator.Current.GetInstance<AboutViewModel>(); }
		}

	    public HelpViewModel Help
	    {
	        get { return ServiceLocator.Current.GetInstance<HelpViewModel>(); }
	    }

	    public WizardViewModel Wizard
		{
			get { return ServiceLocator.Current.GetInstance<WizardViewModel>(); }
		}

		public MainViewModel Main
		{
			get { return ServiceLocator.Current.GetInstance<MainViewModel>(); }
		}

        public HeaderViewModel Header
        {
            get { return ServiceLocator.Current.GetInstance<HeaderViewModel>(); }
        }

        public GlobalOptionsViewModel GlobalOptions
        {
            get { return ServiceLocator.Current.GetInstance<GlobalOptionsViewModel>(); }
        }

        public DataImportViewModel DataImport
        {
            get { return ServiceLocator.Current.GetInstance<DataImportViewModel>(); }
        }

        public ContentViewModel Content { get { return ServiceLocator.Current.GetInstance<ContentViewModel>(); } }

		public ExplorerViewModel Explorer
		{
			get { return ServiceLocator.Current.GetInstance<ExplorerViewModel>(); }
		}

		public EditorViewModel Editor
		{
			get { return ServiceLocator.Current.GetInstance<EditorViewModel>(); }
		}

		public InputViewModel Input
		{
			get { return ServiceLocator.Current.GetInstance<InputViewModel>(); }
		}

	    public ConsoleViewModel Console
	    {
	        get { return ServiceLocator.Current.GetInstance<ConsoleViewModel>(); }
	    }

	    public TerminalViewModel Terminal
	    {
	        get { return ServiceLocator.Current.GetInstance<TerminalViewModel>(); }
	    }

	    public OutputViewModel Output
		{
			get { return ServiceLocator.Current.GetInstance<OutputViewModel>(); }
		}

	    public FilesViewModel Files
	    {
	        get { return ServiceLocator.Current.GetInstance<FilesViewModel>(); }
	    }

	    public PlotsViewModel Plots
	    {
	        get { return ServiceLocator.Current.GetInstance<PlotsViewModel>(); }
	    }

	    public FooterViewModel Footer
	    {
	        get { return ServiceLocator.Current.GetInstance<FooterViewModel>(); }
	    }

	    /// <summary>
	    /// Returns the same ModulesViewModel each time, so its arguments and selections carry over
	    /// from one use of the dialog to the next.
	    /// </summary>
	    public ModulesViewModel Modules
	    {
	        get { return ServiceLocator.Current.GetInstance<ModulesViewModel>(); }
	    }
        
	    public ChangeOrderViewModel ChangeOrder
	    {
	        get { return ServiceLocator.Current.GetInstance<ChangeOrderViewModel>(); }
	    }

	    public InternalToolsViewModel InternalTools
	    {
	        get { return ServiceLocator.Current.GetInstance<InternalToolsViewModel>(); }
	    }
        
	    public ProjectExplorerViewModel ProjectExplorer
	    {
	        get { return ServiceLocator.Current.GetInstance<ProjectExplorerViewModel>(); }
	    }

	    public PsNRunRecordsViewModel PsNRunRecords
	    {
	        get { return ServiceLocator.Current.GetInstance<PsNRunRecordsViewModel>(); }
	    }

        public CodeTemplateImportViewModel CodeTemplateImport
        {
            get { return ServiceLocator.Current.GetInstance<CodeTemplateImportViewModel>(); }
        }

        public ModuleDataImportListViewModel ModuleDataImportList
        {
            get { return ServiceLocator.Current.GetInstance<ModuleDataImportListViewModel>(); }
        }

        public ModuleImportViewModel ModuleImport
        {
            get { return ServiceLocator.Current.GetInstance<ModuleImportViewModel>(); }
        }


        public SampleProjectViewModel SampleProject { get { return ServiceLocator.Current.GetInstance<SampleProjectViewModel>(); } }

        /// <summary>
        /// Typed as the dispatcher interface but resolved through the concrete DocumentUIDispatcher
        /// registration.
        /// </summary>
        public IDocumentUIDispatcherService DocumentDispatcher
        {
            get { return ServiceLocator.Current.GetInstance<DocumentUIDispatcher>(); }
        }

		/// <summary>
		/// Removes only the main, header and wizard view model registrations; every other
		/// registration and cached instance stays in the container.
		/// </summary>
		public static void LocatorCleanup()
		{
			SimpleIoc.Default.Unregister<MainViewModel>();
			SimpleIoc.Default.Unregister<HeaderViewModel>();
			SimpleIoc.Default.Unregister<WizardViewModel>();
		}

		public static IServiceLocator GetServiceInstance(IServiceLocator serviceName)
		{
			// Returns whatever the current locator resolves for IServiceLocator.
			return ServiceLocator.Current.GetInstance<IServiceLocator>();
		}
	}
}
